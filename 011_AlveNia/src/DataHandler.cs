using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;

namespace AlveNia
{
    /// <summary>
    /// Writes edited system tables back to the database of one organization, and reads the
    /// records of catalogs.
    /// </summary>
    public partial class DataHandler
    {
        private readonly Guid OrganizationIdentifier;
        private readonly object contextOrConnectionString;

        public DataHandler(Guid OrganizationIdentifier, object contextOrConnectionString = null)
        {
            this.OrganizationIdentifier = OrganizationIdentifier;
            this.contextOrConnectionString = contextOrConnectionString;
        }

        private TopContractsV01Entities GetContext()
        {
            return contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
        }

        /// <summary>
        /// The fields of a catalog record (a contract), with their values in the given culture.
        /// </summary>
        public static List<ContractField> GetEntityRecordsByContractID(long ContractID, string CultureIdentifier, object contextOrConnectionString = null)
        {
            Contract record = new Contract(ContractID, new ContractSectionPaging().SetDontPage(), null, ContractSections.Fields, CultureIdentifier, contextOrConnectionString);
            return record.ContractFieldGroups.SelectMany(group => group.ContractFields).ToList();
        }

        /// <summary>
        /// Adds the new statuses, updates the others (flags, texts in every language given,
        /// categories) and removes the deleted ones. Returns the number of rows written.
        /// </summary>
        public int Save(SystemTables.Statuses statuses)
        {
            TopContractsV01Entities context = GetContext();
            foreach (SystemTables.Status entry in statuses.Entries)
            {
                CyleFen.Status efStatus;
                if (entry.New)
                {
                    if (entry.Deleted)
                        continue;
                    efStatus = new CyleFen.Status() { DateCreated = DateTime.Now };
                    context.Statuses.Add(efStatus);
                }
                else
                {
                    efStatus = context.Statuses.SingleOrDefault(s => s.StatusID == entry.ID);
                    if (efStatus == null)
                        throw new ExceptionDataAdminSaveData("No status with ID " + entry.ID);
                    if (entry.Deleted)
                    {
                        efStatus.DeleteLanguageEntries(efStatus, context.StatusesLNGs, efStatus.StatusesLNGs);
                        context.StatusesCategoryMaps.RemoveRange(efStatus.StatusesCategoryMaps);
                        context.Statuses.Remove(efStatus);
                        continue;
                    }
                }

                efStatus.InitCommonFields(efStatus, entry, efStatus.StatusesLNGs, OrganizationIdentifier);
                efStatus.IsMappedToAll = entry.IsMappedToAll;
                if (entry.Categories != null)
                {
                    context.StatusesCategoryMaps.RemoveRange(efStatus.StatusesCategoryMaps.Where(map => !entry.Categories.Contains(map.CategoryID)).ToList());
                    foreach (long categoryID in entry.Categories.Where(id => !efStatus.StatusesCategoryMaps.Any(map => map.CategoryID == id)))
                        efStatus.StatusesCategoryMaps.Add(new CyleFen.StatusesCategoryMap() { CategoryID = categoryID, OrganizationIdentifier = OrganizationIdentifier });
                }
            }
            return context.SaveChanges();
        }

        /// <summary>
        /// Adds the new item types and categories, updates the others (flags, parent, selector
        /// field, visibility of the sections, texts in every language given) and removes the
        /// deleted ones. Returns the number of rows written.
        /// </summary>
        public int Save(SystemTables.ContractTypes contractTypes)
        {
            TopContractsV01Entities context = GetContext();
            foreach (SystemTables.ContractType entry in contractTypes.Entries)
            {
                CyleFen.ContractType efContractType;
                if (entry.New)
                {
                    if (entry.Deleted)
                        continue;
                    efContractType = new CyleFen.ContractType() { DateCreated = DateTime.Now };
                    context.ContractTypes.Add(efContractType);
                }
                else
                {
                    efContractType = context.ContractTypes.SingleOrDefault(ct => ct.ContractTypeID == entry.ID);
                    if (efContractType == null)
                        throw new ExceptionDataAdminSaveData("No contract type with ID " + entry.ID);
                    if (entry.Deleted)
                    {
                        efContractType.DeleteLanguageEntries(efContractType, context.ContractTypesLNGs, efContractType.ContractTypesLNGs);
                        context.ContractTypes.Remove(efContractType);
                        continue;
                    }
                }

                efContractType.InitCommonFields(efContractType, entry, efContractType.ContractTypesLNGs, OrganizationIdentifier);
                efContractType.ParentContractTypeID = entry.ParentContractTypeID;
                efContractType.SelectorFieldID = entry.SelectorField;
                efContractType.HasChildOfAllCategory = entry.HasChildOfAllCategory;
                efContractType.UpdateDate = DateTime.Now;
                foreach (var property in typeof(SystemTables.ContractType).GetProperties().Where(p => p.Name.StartsWith("IsVisible")))
                    typeof(CyleFen.ContractType).GetProperty(property.Name).SetValue(efContractType, property.GetValue(entry, null), null);
            }
            return context.SaveChanges();
        }
    }
}
