/*
 * Collects SearchPhrase items in order; the constructor and Clear each install a new empty list,
 * so list references taken earlier keep their phrases.
 */
using System.Collections.Generic;

namespace BelneVio
{
	using System.Collections.Generic;

	#region Search

	public class Search
	{
		public List<SearchPhrase> SearchPhrases { get; set; }

        public Search ()
        {
			Clear();
		}

		public void Clear()
		{
			SearchPhrases = new List<SearchPhrase>();
		}

		public void AddPhrase(SearchPhrase phrase)
		{
			SearchPhrases.Add(phrase);
		}
	}
	#endregion
}
