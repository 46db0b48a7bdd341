/*
 * Builds contract-type entries for a system table from DTOs, and reads contract-type rows from the
 * Entity Framework model. The DTO constructor first lets the base class copy the shared fields. It
 * then adds entity-field data when the DTO is an EntitiesDto, and visibility flags and category
 * settings when it is a ContractTypeDto. The two static GetListFromDto overloads fill in any
 * missing language lists on the DTOs before converting each one. The static entity accessors reuse
 * a passed context or build a new one, then query the ContractTypes set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.Entity;
using System.Data;
using System.Linq.Expressions;

using CyleFen;
using BelneVio;
using AlveNia.RepositoryUtility;

namespace AlveNia.SystemTables
{
    public class ContractType : SysTableEntryBase
    {
        // constructors
        public ContractType()
        {
        }
        /// <summary>
        /// Gives both list fields empty lists, so a DTO of neither recognised type still yields an
        /// entry whose lists are not null.
        /// </summary>
        private void initLists()
        {
            this.DefaultEntityFields = new List<ContractTypesFieldsToCreateDefault>();
            this.CategoryChildMaps = new List<CategoryChildMap>();
        }
        /// <summary>
        /// The base constructor runs before this body, so the base fields are already set when
        /// initLists and the type checks run.
        /// </summary>
        public ContractType(SysTableEntryBaseDto sysTableEntryDto)
                : base(sysTableEntryDto)
        {
            initLists();

            // The two checks are separate ifs, not an if/else, so a DTO that is of both types gets
            // both sets of fields. A DTO of neither type keeps only the base fields and the empty
            // lists.
            if (sysTableEntryDto is EntitiesDto)
            {
                this.SelectorField = (sysTableEntryDto as EntitiesDto).SelectorField;
                // Replaces the empty list from initLists with a converted list, so the entry does
                // not hold the DTO's own list objects.
                this.DefaultEntityFields = ContractTypesFieldsToCreateDefault.GetListFromDto(((EntitiesDto)sysTableEntryDto).DefaultEntityFields);
            }
            if (sysTableEntryDto is ContractTypeDto)
            {
                this.ParentContractTypeID = (sysTableEntryDto as ContractTypeDto).ParentContractTypeID;
                this.IsVisibleViewSummary = (sysTableEntryDto as ContractTypeDto).IsVisibleViewSummary;
                this.IsVisibleEditSummary = (sysTableEntryDto as ContractTypeDto).IsVisibleEditSummary;
                this.IsVisibleEditAlert = (sysTableEntryDto as ContractTypeDto).IsVisibleEditAlert;
                this.IsVisibleEditApplication = (sysTableEntryDto as ContractTypeDto).IsVisibleEditApplication;
                this.IsVisibleEditAuthorization = (sysTableEntryDto as ContractTypeDto).IsVisibleEditAuthorization;
                this.IsVisibleEditDocument = (sysTableEntryDto as ContractTypeDto).IsVisibleEditDocument;
                this.IsVisibleEditEvent = (sysTableEntryDto as ContractTypeDto).IsVisibleEditEvent;
                this.IsVisibleEditGallery = (sysTableEntryDto as ContractTypeDto).IsVisibleEditGallery;
                this.IsVisibleEditProperty = (sysTableEntryDto as ContractTypeDto).IsVisibleEditProperty;
                this.IsVisibleEditSpecialField = (sysTableEntryDto as ContractTypeDto).IsVisibleEditSpecialField;
                this.IsVisibleSummaryAlert = (sysTableEntryDto as ContractTypeDto).IsVisibleSummaryAlert;
                this.IsVisibleSummaryApplication = (sysTableEntryDto as ContractTypeDto).IsVisibleSummaryApplication;
                this.IsVisibleSummaryAuthorization = (sysTableEntryDto as ContractTypeDto).IsVisibleSummaryAuthorization;
                this.IsVisibleSummaryDocument = (sysTableEntryDto as ContractTypeDto).IsVisibleSummaryDocument;
                this.IsVisibleSummaryEvent = (sysTableEntryDto as ContractTypeDto).IsVisibleSummaryEvent;
                this.IsVisibleSummaryGallery = (sysTableEntryDto as ContractTypeDto).IsVisibleSummaryGallery;
                this.IsVisibleSummaryProperty = (sysTableEntryDto as ContractTypeDto).IsVisibleSummaryProperty;
                this.IsVisibleSummarySpecialField = (sysTableEntryDto as ContractTypeDto).IsVisibleSummarySpecialField;
                this.IsVisibleViewAlert = (sysTableEntryDto as ContractTypeDto).IsVisibleViewAlert;
                this.IsVisibleViewApplication = (sysTableEntryDto as ContractTypeDto).IsVisibleViewApplication;
                this.IsVisibleViewAuthorization = (sysTableEntryDto as ContractTypeDto).IsVisibleViewAuthorization;
                this.IsVisibleViewDocument = (sysTableEntryDto as ContractTypeDto).IsVisibleViewDocument;
                this.IsVisibleViewEvent = (sysTableEntryDto as ContractTypeDto).IsVisibleViewEvent;
                this.IsVisibleViewGallery = (sysTableEntryDto as ContractTypeDto).IsVisibleViewGallery;
                this.IsVisibleViewProperty = (sysTableEntryDto as ContractTypeDto).IsVisibleViewProperty;
                this.IsVisibleViewSpecialField = (sysTableEntryDto as ContractTypeDto).IsVisibleViewSpecialField;
                this.HasChildOfAllCategory = (sysTableEntryDto as ContractTypeDto).HasChildOfAllCategory;
                this.IsAutoDeleteCategoryChild = (sysTableEntryDto as ContractTypeDto).IsAutoDeleteCategoryChild;
                // Copies the reference, so the entry and the DTO share one list and later changes
                // through either are seen by both. A null list on the DTO replaces the empty list
                // with null.
                this.CategoryChildMaps = ((ContractTypeDto)sysTableEntryDto).CategoryChildMaps;
            }
        }
        // DTO handling methods
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<SysTableEntryBaseDto> list, string cultureIdentifier = null, object contextOrConnectionString = null)
        {
            // A null input list gives an empty result rather than null. Each DTO is converted in
            // input order, so result positions match input positions.
            List<SysTableEntryBaseOfBase> result = new List<SysTableEntryBaseOfBase>();
            if (list != null)
            {

                foreach (var item in list)
                {
                    // initialize languages if not present
                    if (item.Languages == null)
                    {
                        // get language list for this entry
                        Languages langs = Languages.Get(cultureIdentifier, contextOrConnectionString);
                        // The language list is written back onto the caller's DTO, so the input
                        // items are changed as a side effect. Languages.Get runs once for each
                        // item that lacks languages, not once per call.
                        item.Languages = new List<string>();
                        item.Languages.AddRange(langs.Entries.Select(entry => entry.CultureId));
                    }

                    // The item is passed as a SysTableEntryBaseDto, and the constructor's runtime
                    // type checks decide which extra fields are copied.
                    ContractType entry = new ContractType(item);
                    result.Add(entry);
                }
            }
            return result;
        }
        /// <summary>
        /// A List&lt;ContractTypeDto&gt; binds to this overload rather than the first one, because
        /// List&lt;T&gt; is not covariant. Missing languages are looked up with
        /// CultureRepositoryUtility.CurrentCultureID, since this overload takes no culture
        /// parameter.
        /// </summary>
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<ContractTypeDto> list, object contextOrConnectionString = null)
        {
            List<SysTableEntryBaseOfBase> result = new List<SysTableEntryBaseOfBase>();
            if (list != null)
            {

                foreach (var item in list)
                {
                    // initialize languages if not present
                    if (item.Languages == null)
                    {
                        // get language list for this entry
                        Languages langs = Languages.Get(CultureRepositoryUtility.CurrentCultureID, contextOrConnectionString);
                        item.Languages = new List<string>();
                        item.Languages.AddRange(langs.Entries.Select(entry => entry.CultureId));
                    }

                    ContractType entry = new ContractType(item);
                    result.Add(entry);
                }
            }
            return result;
        }
        // predefined entry properties
        public long? ParentContractTypeID { get; set; }
        /// <summary>
        /// These IsVisible values are ints copied unchanged from a ContractTypeDto; this class
        /// applies no range check to them.
        /// </summary>
        public int IsVisibleViewSummary { get; set; }
        public int IsVisibleEditSummary { get; set; }
        public int IsVisibleViewProperty { get; set; }
        public int IsVisibleEditProperty { get; set; }
        public int IsVisibleSummaryProperty { get; set; }
        public int IsVisibleViewEvent { get; set; }
        public int IsVisibleEditEvent { get; set; }
        public int IsVisibleSummaryEvent { get; set; }
        public int IsVisibleViewAlert { get; set; }
        public int IsVisibleEditAlert { get; set; }
        public int IsVisibleSummaryAlert { get; set; }
        public int IsVisibleViewAuthorization { get; set; }
        public int IsVisibleEditAuthorization { get; set; }
        public int IsVisibleSummaryAuthorization { get; set; }
        public int IsVisibleViewDocument { get; set; }
        public int IsVisibleEditDocument { get; set; }
        public int IsVisibleSummaryDocument { get; set; }
        public int IsVisibleViewSpecialField { get; set; }
        public int IsVisibleEditSpecialField { get; set; }
        public int IsVisibleSummarySpecialField { get; set; }
        public int IsVisibleViewGallery { get; set; }
        public int IsVisibleEditGallery { get; set; }
        public int IsVisibleSummaryGallery { get; set; }
        public int IsVisibleViewApplication { get; set; }
        public int IsVisibleEditApplication { get; set; }
        public int IsVisibleSummaryApplication { get; set; }
        /// <summary>
        /// Nullable, and copied as-is, so a null on the DTO stays null here.
        /// </summary>
        public bool? HasChildOfAllCategory { get; set; }
        public bool? IsAutoDeleteCategoryChild { get; set; }
        public long? SelectorField { get; set; }
        public Fields EntityFields { get; set; }
        /// <summary>
        /// Filled only when the source DTO is an EntitiesDto; otherwise it stays the empty list
        /// from initLists.
        /// </summary>
        public List<ContractTypesFieldsToCreateDefault> DefaultEntityFields;

        public List<CategoryChildMap> CategoryChildMaps;

        // Entity access
        public static CyleFen.ContractType GetEfContractTypeByID(Int64 ContractTypeID, object contextOrConnectionString = null)
        {

            // A passed TopContractsV01Entities is reused, so the query runs in the caller's
            // context and sees its tracked changes. Anything else, including null, goes to
            // Utilities.getTestEnvName, and a new context is built from that result.
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Single throws InvalidOperationException when no row or more than one row has this
            // ID. The return value is the EF entity CyleFen.ContractType, not this class.
            return context.ContractTypes.Single(ct => ct.ContractTypeID == ContractTypeID);
        }
        public static CyleFen.ContractType GetEfCatalogByExtID(string ExternalId, object contextOrConnectionString = null)
        {
            // Uses the same context rule as GetEfContractTypeByID.
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Matches on ExternalID across all rows. Single throws if the ID is absent or shared
            // by two rows.
            return context.ContractTypes.Single(ct => ct.ExternalID == ExternalId);
        }
        public static long GetLastContractTypeCreated(object contextOrConnectionString = null)
        {

            // Uses the same context rule as GetEfContractTypeByID.
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // A null IsCatalog counts as not a catalog. For rows with ID 3 (null), 5 (false) and 7
            // (true), the result is 5. Max on a non-nullable long throws InvalidOperationException
            // when no rows match.
            return context.ContractTypes.Where(pct => pct.IsCatalog == null || pct.IsCatalog == false).Max(u => u.ContractTypeID);
        }
        public static long GetLastCatalogCreated(object contextOrConnectionString = null)
        {

            // Uses the same context rule as GetEfContractTypeByID.
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Only rows whose IsCatalog is exactly true count, so with the rows above the result
            // is 7. An empty match throws, as in GetLastContractTypeCreated.
            return context.ContractTypes.Where(pct => pct.IsCatalog == true).Max(u => u.ContractTypeID);
        }


    }
}
