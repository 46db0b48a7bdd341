/*
 * Queries contracts through an entity context and splits them into catalog records (contract type
 * IsCatalog true) and ordinary contracts (IsCatalog null or false). Each method accepts either an
 * existing TopContractsV01Entities, which it reuses, or any other value, which it passes to
 * Utilities.getTestEnvName to build a new context. That lets a caller share one context across
 * several calls. The catalog search composes LINQ filters on a base query, runs it once, and then
 * loads each match as a full Contract. The selector search runs a first query for catalog fields
 * containing the text, then a second query per hit for fields whose value equals that hit's
 * contract ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyleFen;
using BelneVio;
using BelneVio.Diagnostics;
using System.Data.Entity;
using Newtonsoft.Json;

namespace AlveNia
{
    public partial class Contracts
    {
        /// <summary>
        /// Returns ordinary contracts as ID and name pairs, sorted by name; the null test makes
        /// contracts whose type has no IsCatalog flag count as ordinary.
        /// </summary>
        public static List <ContractsListItem> GetContractNamesAndIDs(object contextOrConnectionString = null)
        {
            List<ContractsListItem> sqlContractList = new List<ContractsListItem>();
            TopContractsV01Entities context;

            if (contextOrConnectionString is TopContractsV01Entities)
            {
                context = (TopContractsV01Entities)contextOrConnectionString;
            }
            else
            {
                // Any argument that is not a context, null included, is handed to getTestEnvName
                // as is to build a new context.
                context = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            }

            // OrderBy is applied to the query before AddRange enumerates it, so the sorting is
            // part of the database query.
            sqlContractList.AddRange((from ct in context.Contracts
                                     where ct.ContractType.IsCatalog == null || ct.ContractType.IsCatalog == false
                                     select new ContractsListItem
                                     {
                                         ContractID = ct.ContractID,
                                         ContractName = ct.Name
                                     }
                                     ).OrderBy(ct => ct.ContractName));

            return sqlContractList;
        }

        public static object InfoPipe
        {
            get;
            set;
        }

        /// <summary>
        /// Each non-null field value narrows the query further, so a catalog record matches only if
        /// it satisfies every criterion. With no criteria, or only null values, it returns every
        /// catalog record that has a field in the chosen field group.
        /// </summary>
        public List<Contract> AdvancedFindCatalogsAnd(CatalogRecordsSearchPhrase catalogRecordsSearchPhrase, object contextOrConnectionString = null)
        {
            ContractSectionPaging sqlRecordsSectionPaging;
            var contractIDs = new List<long>();

            var contractResortList = new List<Contract>();

            TopContractsV01Entities context;

            if (contextOrConnectionString is TopContractsV01Entities)
            {
                context = (TopContractsV01Entities)contextOrConnectionString;
            }
            else
            {
                context = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            }

            var contractListBase =
                    from c in context.Contracts
                    where c.ContractType.IsCatalog == true                                                                                          // NOTE: ContractFields.Any() generates "EXISTS ( SELECT * FROM ... )" in SQL
                        && c.ContractFields.Any(fg => fg.FieldGroupID == catalogRecordsSearchPhrase.CatalogFieldGroupID)// !IMPORTANT: this ensures that at least one line in contract belongs to FieldGorup
                    select c;

            // !IMPORTANT - search.Lines has been already filtered to be only from a single chosen FieldGroup
            if (catalogRecordsSearchPhrase.CatalogFields != null)
            {
                foreach (var line in catalogRecordsSearchPhrase.CatalogFields)
                {
                    if (line.FieldValue != null)
                    {
                        // fieldID and valToMatch are declared inside the loop so each Where lambda
                        // captures its own copy; the query only runs at ToList, so variables
                        // shared across iterations would make every filter use the last line's
                        // values.
                        int fieldID = 0;  // scoping, should work for lambda as it is discussed in Jon Skeet's answer to http://stackoverflow.com/questions/3470319/selecting-an-object-member-with-linq-using-lambda-expression
                        fieldID = (int)line.FieldID;
                        // Matching is a trimmed, lower-cased substring test on both sides, so a
                        // search for " Red " becomes "red" and matches a stored "Dark RED".
                        var valToMatch = line.FieldValue.Trim().ToLower();
                        contractListBase = contractListBase.Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && fld.FieldValue != null && fld.FieldValue.Trim().ToLower().Contains(valToMatch)));
                    }
                }
            }

            // The composed query is sent to the database only here, once, after all filters are
            // attached.
            var contractList = contractListBase.ToList();

            contractIDs = contractList.Select(cntrct => cntrct.ContractID).ToList();

            foreach (long contractID in contractIDs)
            {
                sqlRecordsSectionPaging = new BelneVio.ContractSectionPaging().SetDontPage();
                // The original contextOrConnectionString is forwarded, so each loaded Contract
                // uses the same context or connection argument as the search; only the Basics
                // section is requested.
                var cntract = new Contract(contractID, sqlRecordsSectionPaging, null, BelneVio.ContractSections.Basics, null, contextOrConnectionString);
                contractResortList.Add(cntract);
            }

            return contractResortList;
        }

        // Get Contracts By Selector Field Value
        public List<long> GetContractsBySelectorFieldName(string searchSelectorFieldText, object contextOrConnectionString = null, long categoryID = 0)
        {
            // "None" is kept in the log message when nothing is found; on the first ID it becomes
            // empty, so finding contracts 12 and 40 logs "12;40;".
            string sqlCntractIds = "None";
            List<long> contractIdList = new List<long>();
            IQueryable<CyleFen.ContractField> selectConfGroupBySelectorField = null;
            IQueryable<CyleFen.ContractField> selectConfGroupBySelectorFieldCategoryID = null;

            TopContractsV01Entities context;

            if (contextOrConnectionString is TopContractsV01Entities)
            {
                context = (TopContractsV01Entities)contextOrConnectionString;
            }
            else
            {
                context = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            }

            /* Get the selector fields of the contract types */
            List<long?> selectorFields = context.ContractTypes.Where(ct => ct.SelectorFieldID != null).Select(t => t.SelectorFieldID).ToList();

            // Deferred query: catalog contract fields whose field is some contract type's selector
            // field and whose value contains the search text; it executes in the foreach below.
            selectConfGroupBySelectorField = from t in context.ContractFields
                                             where selectorFields.Contains((long?)t.FieldID)
                                            && t.Contract.ContractType.IsCatalog == true
                                            && t.FieldValue.Contains(searchSelectorFieldText)
                                             select t;

            // With no selector fields defined on any type, the query is never enumerated and an
            // empty list is returned.
            if (selectorFields.Count > 0)
            {
                foreach (CyleFen.ContractField cntractField in selectConfGroupBySelectorField)
                {
                    // The catalog record's ID as a string is the value that referencing fields
                    // store, so catalog contract 57 leads to fields whose FieldValue is "57" and
                    // whose CatalogFieldID is a selector field.
                    string fieldValue = Convert.ToString(cntractField.ContractID);
                    selectConfGroupBySelectorFieldCategoryID = null;

                    #region ContractField by Categpry
                    // A positive categoryID keeps only contracts whose type's parent type is that
                    // category; zero or a negative value applies no category filter.
                    if (categoryID > 0)
                    {
                        selectConfGroupBySelectorFieldCategoryID = from t in context.ContractFields
                                                                   where t.CatalogFieldID != null
                                                                  && selectorFields.Contains(t.CatalogFieldID)
                                                                  && t.FieldValue == fieldValue
                                                                  && t.Contract.ContractType.ParentContractTypeID == categoryID
                                                                   select t;

                    }
                    else
                    {
                        selectConfGroupBySelectorFieldCategoryID = from t in context.ContractFields
                                                                   where t.CatalogFieldID != null
                                                                  && selectorFields.Contains(t.CatalogFieldID)
                                                                  && t.FieldValue == fieldValue
                                                                   select t;
                    }
                    #endregion

                    foreach (CyleFen.ContractField contractField in selectConfGroupBySelectorFieldCategoryID)
                    {
                        // Reads the owning contract through the navigation property; the IDs
                        // gathered are those of the referencing contracts, not of the catalog
                        // records.
                        CyleFen.Contract cntract = contractField.Contract;
                        // Check contractIdList already exists
                        if (!IsContractIdExist(contractIdList, cntract.ContractID))
                        {
                            contractIdList.Add(cntract.ContractID);
                            if (sqlCntractIds == "None")
                            {
                                sqlCntractIds = string.Empty;
                            }
                            sqlCntractIds = sqlCntractIds + cntract.ContractID + ";";
                        }
                    }
                }

                Logger.WriteGeneralVerbose("Contracts - GetContractsBySelectorFieldName()", "Searched following contract Ids {0} found that having selector field name {1}"
                          , sqlCntractIds, searchSelectorFieldText);
            }
            else
            {
                Logger.WriteGeneralVerbose("Contracts - GetContractsBySelectorFieldName()", "No Catalog record found that having selector field!!");
            }

            return contractIdList;
        }

        /// <summary>
        /// Returns true only when the ID is already in the list; an empty list always gives false.
        /// </summary>
        private bool IsContractIdExist(List<long> contractIds, long newContractId)
        {
            bool found = false;
            if (contractIds.Count > 0 && contractIds.Contains(newContractId))
            {
                found = true;
            }
            return found;
        }

        public static long ExistingContractsCount(object contextOrConnectionString = null)
        {
            TopContractsV01Entities context;

            if (contextOrConnectionString is TopContractsV01Entities)
            {
                context = (TopContractsV01Entities)contextOrConnectionString;
            }
            else
            {
                context = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            }

            // Uses the same IsCatalog test as GetContractNamesAndIDs, so on the same data the
            // count equals the length of that list.
            return (from ct in context.Contracts where ct.ContractType.IsCatalog == null || ct.ContractType.IsCatalog == false select ct).Count();
        }

    } //Contracts
} //Namespace
