/*
 * Plain data holder for one alert's texts, contract name and ID, and two URLs.
 */
namespace ObreVia
{
	public class DigestAlert
	{
		public string AlertTitle;
		public string AlertBody;
		public string ShowContractURL;
		public string DismissAlertURL;
		public string ContractName;
		public string ContractID;
	}
}
