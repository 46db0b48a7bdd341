/*
 * Answers whether a field exists inside a field group by checking the current culture's
 * field-group list from FieldGroupsOfItemsService, which comes from the cache or the repository on
 * each call.
 */
using System.Linq;
using AlveNia.Models.ContractFieldGroupModels;

namespace AlbeRio
{
    public class AppCachedDataManager
    {
        public static bool ContractFieldExists(long FieldGroupID, long FieldID)
        {
            bool Result = false;
            var FieldGroups = new FieldGroupsOfItemsService().GetFieldGroupModels();

            if (FieldGroups != null && FieldGroups.Count() > 0)
            {
                // Single below throws if two groups share this EntryId; checking Any first stops
                // it throwing when no group matches.
                if (FieldGroups.Any(fg => fg.EntryId == FieldGroupID))
                {
                    var Fields = FieldGroups.Single(fg => fg.EntryId == FieldGroupID).Fields;

                    if (Fields.Any(fld => fld.EntryId == FieldID))
                    {
                        Result = true;
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Here FieldID is matched against a field's AssociatedToFieldID and CatalogFieldID against
        /// its EntryId; for example, (1, 5, 9) is true when group 1 has a field with EntryId 9 that
        /// is associated to field 5.
        /// </summary>
        public static bool ContractFieldExists(long FieldGroupID, long FieldID, long CatalogFieldID)
        {
            bool Result = false;
            var FieldGroups = new FieldGroupsOfItemsService().GetFieldGroupModels();
            
            if (FieldGroups != null && FieldGroups.Count() > 0)
            {
                if (FieldGroups.Any(fg => fg.EntryId == FieldGroupID))
                {
                    var Fields = FieldGroups.Single(fg => fg.EntryId == FieldGroupID).Fields;

                    if (Fields.Any(fld => fld.EntryId == CatalogFieldID && fld.AssociatedToFieldID == FieldID))
                    {
                        Result = true;
                    }
                }
            }

            return Result;
        }
    }
}
