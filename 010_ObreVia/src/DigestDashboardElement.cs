/*
 * Plain data holder for one dashboard element's texts, long counter and URL.
 */
namespace ObreVia
{
	public class DigestDashboardElement
	{
		public string ElementTitle;
		public string ElementDescription;
		public long ElementCounter;
		public string ContractsListForURL;
	}
}
