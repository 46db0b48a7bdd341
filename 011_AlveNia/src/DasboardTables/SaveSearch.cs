/*
 * The main part of the saved-search entry: its name, description, owning user and shared flag on
 * top of the common system-table fields, plus a serializable copy of those four fields.
 * SaveSearchDtos lets its base constructor copy the common fields, then copies the four itself.
 * CreateListFromSearchResult maps a list one to one, keeping its order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;

namespace AlveNia.DasboardTables
{
    /// <summary>
    /// A search a user saved under a name, possibly shared with other users.
    /// </summary>
    public partial class SaveSearch : SysTableEntryBaseWithCommonFields
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public long UserId { get; set; }
        public bool Shared { get; set; }

        public SaveSearch()
        {
        }
    }

    /// <summary>
    /// Copies a saved search.
    /// </summary>
    [Serializable]
    public class SaveSearchDtos : SysTableEntryBaseWithCommonFieldsDto
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public long UserId { get; set; }
        public bool Shared { get; set; }

        public SaveSearchDtos()
        { }

        public SaveSearchDtos(SaveSearch saveSearch)
            : base(saveSearch)
        {
            Name = saveSearch.Name;
            Description = saveSearch.Description;
            UserId = saveSearch.UserId;
            Shared = saveSearch.Shared;
        }

        public static List<SaveSearchDtos> CreateListFromSearchResult(List<SaveSearch> list)
        {
            // An empty list gives an empty list; a null list makes Select throw.
            return list.Select(s => new SaveSearchDtos(s)).ToList();
        }
    }
}
