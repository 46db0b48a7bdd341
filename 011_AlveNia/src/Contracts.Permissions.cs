/*
 * Finds contracts whose list-type fields hold a matching list item, checks whether a contract's ID
 * is stored as a selector value, and answers role-based view and edit questions for a user on a
 * contract. Each method takes an optional context argument: an existing TopContractsV01Entities is
 * reused, and any other value, including null, is passed through Utilities.getTestEnvName to build
 * a new context. The permission checks share one path: load the contract, find the user's
 * ContractUsers entry, then read flags on that entry's Role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using BelneVio.Diagnostics;
using CyleFen;

namespace AlveNia
{
    public partial class Contracts
    {
        public System.Collections.Generic.List<Int64> GetContractsByListItemName(string searchListFieldText, string CultureIdentifier, object contextOrConnectionString = null, long categoryID = 0)
        {
            var cntrctLst = "None";
            var lstrctIds = new List<Int64>();
            // Reuses a passed-in context; anything else builds a fresh one, so calls made without
            // a context do not share tracked entities.
            var cntxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Collects the IDs of every field whose FieldType is 10. Only contract fields on these
            // fields are searched below.
            var lstFieldListIds = cntxt.Fields.Where(fld => fld.FieldType == 10).Select(fl => fl.FieldID).ToList();


            // A list item matches on DescShort in any culture, or on DescLong only within the
            // given culture, whose stored value is trimmed first.
            var FieldIds = cntxt.FieldListItemsLNGs.Where(lItm => (lItm.DescShort == searchListFieldText || (lItm.DescLong == searchListFieldText && lItm.CultureId.Trim() == CultureIdentifier)))
                    .Distinct().Select(t => t.FieldListItemID).ToList();


            IQueryable<CyleFen.ContractField> lstContractFields = null;
              // A positive categoryID limits the search to contracts whose type has that parent
              // type. Zero or a negative value instead leaves out catalog contract types, counting
              // a null IsCatalog as not a catalog.
              if (categoryID > 0)
            {
                 lstContractFields = cntxt.ContractFields.Where(cf => lstFieldListIds.Contains(cf.FieldID) && cf.Contract.ContractType.ParentContractTypeID == categoryID);
            }
            else
            {
                lstContractFields = cntxt.ContractFields.Where(cf => lstFieldListIds.Contains(cf.FieldID) && (cf.Contract.ContractType.IsCatalog == null || cf.Contract.ContractType.IsCatalog == false));
            }


            if (FieldIds.Count > 0)
            {
                // The query is built above but runs only here, so nothing is read from the
                // database when no list item matched.
                foreach (CyleFen.ContractField cfrecord in lstContractFields)
                {

                    long selectorItemValue = 0;
                    // A FieldValue that is not numeric parses to 0, and the check below skips 0,
                    // so such rows never match.
                    Int64.TryParse(cfrecord.FieldValue, out selectorItemValue);

                    if ((selectorItemValue != 0) && (FieldIds.Contains(selectorItemValue)) && (!IsContractIdExist(lstrctIds, cfrecord.ContractID)))
                    {
                        lstrctIds.Add(cfrecord.ContractID);

                        // The log text starts as "None" so an empty search reads clearly. The
                        // first hit clears it, and hits on contracts 5 and 9 give "5;9;".
                        if (cntrctLst == "None")
                        {
                            cntrctLst = string.Empty;
                        }
                        cntrctLst = cntrctLst + cfrecord.ContractID + ";";

                    }
                }
                Logger.WriteGeneralVerbose("Contracts - GetContractsByListItemName()", "Searched following contract Ids {0} found that having list field name {1}", cntrctLst, searchListFieldText);
            }
            else
            {
                Logger.WriteGeneralVerbose("Contracts - GetContractsByListItemName()", "No record found that having list item!!");

            }
            return lstrctIds;
        }

        public static bool CheckIfRecordExistsInContract(Contract contract, long SelectorFieldID, object contextOrConnectionString = null)
        {
            var recordExists = false;
            // Only the first field group is searched, and First throws if the contract has no
            // groups. Without a matching field the method returns false.
            var drivingField = contract.ContractFieldGroups.First().ContractFields.Any(cf => cf.CatalogFieldID == SelectorFieldID);
            if ((drivingField))
            {
                // Single throws if the first group holds more than one field with this catalog
                // field ID.
                var selectorField = contract.ContractFieldGroups.First().ContractFields.Single(cf => cf.CatalogFieldID == SelectorFieldID);

                string contractId = contract.ID.ToString();

                var cntxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));




                // Compares the stored text value with the contract ID as a string, so values
                // stored in another numeric format do not match.
                if (cntxt.ContractFields.Any(fld => fld.CatalogFieldID == (long?)SelectorFieldID && fld.FieldValue == contractId))
                {
                    recordExists = true;
                }
                else
                {
                    recordExists = false;
                }
            }
            return recordExists;


        }

        public static bool UserCanViewContract(long contractID, long userID, object contextOrConnectionString = null)
        {

            var cntxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            var contract =
                cntxt.Contracts.FirstOrDefault(c => c.ContractID == contractID);

            // An unknown contract and a user not attached to the contract both give false, not an
            // error.
            if (contract == null) return false;

            var contractuser = contract.ContractUsers.FirstOrDefault(
                u => u.UserID == userID);

            if (contractuser == null) return false;

            var role = contractuser.Role;

            // Each flag is compared with true, so a null flag counts as no permission. Any one
            // view flag is enough.
            if (role.ViewProperties == true) return true;
            if (role.ViewActivities == true) return true;
            if (role.ViewTodos == true) return true;
            if (role.ViewAuth == true) return true;
            if (role.ViewDocs == true) return true;
            if (role.ViewApps == true) return true;
            if (role.ViewGallery == true) return true;

            return false;
        }

        public static bool UserCanEditContract(long contractID, long userID, object contextOrConnectionString = null)
      {
            var cntxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            var contract =
                cntxt.Contracts.FirstOrDefault(c => c.ContractID == contractID);

            if (contract == null) return false;

            var contractuser = contract.ContractUsers.FirstOrDefault(
                u => u.UserID == userID);

            if (contractuser == null) return false;

            var role = contractuser.Role;

            if (role.EditProperties == true) return true;
            if (role.EditActivities == true) return true;
            if (role.AddActivities == true) return true;
            if (role.DeleteActivities == true) return true;
            if (role.EditTodos == true) return true;
            if (role.AddTodos == true) return true;
            if (role.DeleteTodos == true) return true;
            if (role.EditAuth == true) return true;
            if (role.EditDocs == true) return true;
            if (role.AddDocs == true) return true;
            if (role.DeleteDocs == true) return true;
            if (role.EditGallery == true) return true;
            if (role.DeleteGallery == true) return true;
            if (role.AddGallery == true) return true;
            if (role.EditApps == true) return true;

            return false;
         }

        public static bool? UserCanViewDocsInContract(long contractID, long userID, object contextOrConnectionString = null)
          {
            var cntxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            var contract =
                cntxt.Contracts.FirstOrDefault(c => c.ContractID == contractID);

            // A missing contract or user gives false, a role with any document flag gives true,
            // and a role without one gives null. Callers can therefore tell "not on the contract"
            // from "on it without document rights".
            if (contract == null) return false;

            var contractuser = contract.ContractUsers.FirstOrDefault(
                u => u.UserID == userID);

            if (contractuser == null) return false;

            var role = contractuser.Role;

            // Edit, add or delete rights on documents imply viewing them, even when ViewDocs is
            // not set.
            if ((role.EditDocs == true) || (role.AddDocs == true) || (role.DeleteDocs == true))
                return true;

            if (role.ViewDocs == true) return true;

            return null;
          }
    }
}
