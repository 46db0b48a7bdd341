using System.Collections.Generic;

namespace AlveNia
{
    /// <summary>
    /// One contract found by a search, with its score and the properties that matched.
    /// </summary>
    public class SearchItemMatch
    {
        public long ID { get; set; }
        public string Title { get; set; }
        public int MatchScore { get; set; }
        public List<SearchPropertyMatch> PropertyMatches { get; set; }

        public SearchItemMatch()
        {
            PropertyMatches = new List<SearchPropertyMatch>();
        }
    }

    /// <summary>
    /// One property of a found contract that matched the search phrase.
    /// </summary>
    public class SearchPropertyMatch
    {
        public string GroupName { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
        public int MatchScore { get; set; }
    }
}
