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
            foreach (SystemTables.Status entry in statuses.Entries.Where(s => s.Deleted && !s.New))
                context.StatusesCategoryMaps.RemoveRange(context.StatusesCategoryMaps.Where(map => map.StatusID == entry.ID));
            return saveEntries(context, statuses.Entries, context.Statuses, context.StatusesLNGs, s => s.StatusesLNGs, (efStatus, e) =>
            {
                SystemTables.Status entry = (SystemTables.Status)e;
                efStatus.DateCreated = efStatus.DateCreated ?? DateTime.Now;
                efStatus.IsMappedToAll = entry.IsMappedToAll;
                if (entry.Categories != null)
                {
                    context.StatusesCategoryMaps.RemoveRange(efStatus.StatusesCategoryMaps.Where(map => !entry.Categories.Contains(map.CategoryID)).ToList());
                    foreach (long categoryID in entry.Categories.Where(id => !efStatus.StatusesCategoryMaps.Any(map => map.CategoryID == id)))
                        efStatus.StatusesCategoryMaps.Add(new CyleFen.StatusesCategoryMap() { CategoryID = categoryID, OrganizationIdentifier = OrganizationIdentifier });
                }
            });
        }

        /// <summary>
        /// Adds the new item types and categories, updates the others (flags, parent, selector
        /// field, visibility of the sections, texts in every language given) and removes the
        /// deleted ones. Returns the number of rows written.
        /// </summary>
        public int Save(SystemTables.ContractTypes contractTypes)
        {
            TopContractsV01Entities context = GetContext();
            return saveEntries(context, contractTypes.Entries, context.ContractTypes, context.ContractTypesLNGs, t => t.ContractTypesLNGs, (efContractType, e) =>
            {
                SystemTables.ContractType entry = (SystemTables.ContractType)e;
                efContractType.DateCreated = efContractType.DateCreated ?? DateTime.Now;
                efContractType.ParentContractTypeID = entry.ParentContractTypeID;
                efContractType.SelectorFieldID = entry.SelectorField > 0 ? entry.SelectorField : null;
                efContractType.HasChildOfAllCategory = entry.HasChildOfAllCategory;
                efContractType.UpdateDate = DateTime.Now;
                foreach (var property in typeof(SystemTables.ContractType).GetProperties().Where(p => p.Name.StartsWith("IsVisible")))
                    typeof(CyleFen.ContractType).GetProperty(property.Name).SetValue(efContractType, property.GetValue(entry, null), null);
            });
        }
    }
}
