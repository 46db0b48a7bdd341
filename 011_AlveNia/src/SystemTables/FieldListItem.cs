/*
 * Represents one item of a field's value list and moves it between DTOs, CyleFen entities and
 * lookups by ID or external ID. GetListFromDto fills in missing language lists before building
 * items from DTOs. The internal constructor flattens an entity and its per-language texts. Each
 * static lookup either reuses a TopContractsV01Entities context it is given or builds a new one
 * from Utilities.getTestEnvName of the argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using BelneVio;
using CyleFen;

namespace AlveNia.SystemTables
{
    public class FieldListItem : SysTableEntryBase
    {
        public long FieldID { get; set; }

        /// <summary>
        /// Mutates the incoming DTOs: any with null Languages receive the culture IDs of the
        /// entries Languages.Get returns, so each item built afterwards has a language list.
        /// </summary>
        public static new List<SysTableEntryBaseOfBase> GetListFromDto(List<FieldListItemDto> list, string cultureIdentifier = null, object contextOrConnectionString = null)
        {
            List<SysTableEntryBaseOfBase> nList = new List<SysTableEntryBaseOfBase>();

            if (list != null)
                foreach (FieldListItemDto item in list)
                {
                    if (item.Languages == null)
                    {
                        // This runs again for every DTO that lacks languages, not once per call.
                        var languages = Languages.Get(cultureIdentifier, contextOrConnectionString);
                        item.Languages = new List<string>();
                        item.Languages.AddRange(languages.Entries.Select(entry => entry.CultureId));
                    }
                    FieldListItem nitem = new FieldListItem(item);
                    nList.Add(nitem);
                }

            return nList;
        }

        public FieldListItem() { }
        public FieldListItem(SysTableEntryBaseDto sysTableEntryDto) : base(sysTableEntryDto)
        {
            // Any other DTO type leaves FieldID at 0.
            if (sysTableEntryDto is FieldListItemDto)
            {
                FieldID = (sysTableEntryDto as FieldListItemDto).FieldID;
            }
        }

        internal FieldListItem(CyleFen.FieldListItem efFieldListItem)
        {
            FieldID = efFieldListItem.FieldID;

            DisplayOrder = efFieldListItem.DisplayOrder;
            ExternalID = efFieldListItem.ExternalID;
            ID = efFieldListItem.FieldListItemID;
            Inactive = efFieldListItem.Inactive;
            Locked = efFieldListItem.Locked;

            // Keys are the trimmed culture IDs, so two texts whose IDs differ only by padding make
            // ToDictionary throw. Texts of locked languages are ordered first. For an inactive
            // item with DescShort "Red", the short text becomes "*Red".
            EntryTexts = efFieldListItem.FieldListItemsLNGs.OrderByDescending(lngent => lngent.Language.Locked).ToDictionary(k => k.CultureId.Trim(), e => new SysTableEntryText() { DescLong = e.DescLong, DescShort = (efFieldListItem.Inactive ? "*" : "") + e.DescShort });
        }

        /// <summary>
        /// Checks whether any list item of any field has exactly this external ID.
        /// </summary>
        public static bool CheckFieldListItemExistance(string ExternalId, object contextOrConnectionString = null)
        {
            var context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            return context.FieldListItems.Any(fld => fld.ExternalID == ExternalId);
        }
        public static bool CheckFieldListItemExistance(Int64 FieldListItemId, object contextOrConnectionString = null)
        {
            var context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            return context.FieldListItems.Any(fld => fld.FieldListItemID == FieldListItemId);
        }
        /// <summary>
        /// Limits the search to the list items of the field found by its external ID.
        /// </summary>
        public static bool CheckFieldListItemExistance(string FieldExternalID, string FieldListItemExternalId, object contextOrConnectionString = null)
        {
            var context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            var ef = Field.GetEfFieldByExternalID(FieldExternalID, context);

            return ef.FieldListItems.Any(fld => fld.ExternalID == FieldListItemExternalId);
        }

        /// <summary>
        /// Same check, limited to the list items of the field found by its ID.
        /// </summary>
        public static bool CheckFieldListItemExistance(Int64 FieldId, Int64 FieldListItemId, object contextOrConnectionString = null)
        {
            var context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            var ef = Field.GetEfFieldByID(FieldId, context);

            return ef.FieldListItems.Any(fld => fld.FieldListItemID == FieldListItemId);
        }




        /// <summary>
        /// Single throws when no item, or more than one item, has this ID.
        /// </summary>
        public static CyleFen.FieldListItem GetEfFieldListItemByID(Int64 Id, object contextOrConnectionString = null)
        {
            var context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            return context.FieldListItems.Single(fld => fld.FieldListItemID == Id);
        }


        /// <summary>
        /// Returns 0 when no item has the trimmed external ID. Any and Single run as two separate
        /// queries, and Single throws if several items share that ID.
        /// </summary>
        public static Int64 GetFieldListItemIDByExternalID(string ExternalID, object contextOrConnectionString = null)
        {
            var context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));


            if (context.FieldListItems.Any(ct => ct.ExternalID == ExternalID.Trim()))
            {
                return context.FieldListItems.Single(ct => ct.ExternalID == ExternalID.Trim()).FieldListItemID;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Uses the same two-query pattern and returns string.Empty when no item has this ID.
        /// </summary>
        public static string GetFieldListItemExternalID(Int64 FieldListItemID, object contextOrConnectionString = null)
        {
            var context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            if (context.FieldListItems.Any(et => et.FieldListItemID == FieldListItemID))
            {
                return context.FieldListItems.Single(et => et.FieldListItemID == FieldListItemID).ExternalID;
            }

            return string.Empty;
        }
    }
}
