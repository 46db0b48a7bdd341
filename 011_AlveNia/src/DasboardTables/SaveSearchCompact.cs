/*
 * Reduces full SaveSearch objects to compact copies for overview listings. It copies only the id,
 * name, description, owner and shared flag.
 */
using System.Collections.Generic;
using BelneVio;

namespace AlveNia.DasboardTables
{
    /// <summary>
    /// class used for overview of SaveSearches
    /// </summary>
    public class SaveSearchCompact
    {
        public long? ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public long UserId { get; set; }
        public bool Shared { get; set; }

        public SaveSearchCompact() { }
        public SaveSearchCompact(SaveSearch saveSearch)
        {
            ID = saveSearch.ID;
            Name = saveSearch.Name;
            Description = saveSearch.Description;
            UserId = saveSearch.UserId;
            Shared = saveSearch.Shared;
        }
        /// <summary>
        /// returns the list of SaveSearchCompact
        /// </summary>
        public static List<SaveSearchCompact> GetCompactSaveSearches(List<SaveSearch> list)
        {
            var Res = new List<SaveSearchCompact>();

            // A null list throws NullReferenceException here. Otherwise each input item yields one
            // compact entry, in the same order.
            foreach (var item in list)
            {
                Res.Add(new SaveSearchCompact(item));
            }

            return Res;
        }
    }
}
