/*
 * Loads contract type rows through an entity context and turns them into a ContractTypes system
 * table. Each public static method picks a different slice: non-catalog types, the direct children
 * of one parent, all catalog types, one catalog by ID, or catalogs by external ID. Every method
 * follows the same sequence: create an empty table, reuse the caller's TopContractsV01Entities or
 * build a new one, materialize the matching rows with ToList, project each row into a ContractType
 * with its per-language texts, then pass the list to FilterData. The catalog methods also attach
 * field definitions and default fields through Fields.Get and
 * ContractTypesFieldsToCreateDefault.Get on the same context. No state is kept between calls, and
 * each call returns a fresh table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;
using CalcEngine;

namespace AlveNia.SystemTables
{
    /// <summary>
    /// Holds the result of one query as a list of ContractType entries. Every static method below
    /// sets Entries to a new list before filling it, so a table they return never has a null
    /// Entries, even when nothing matched. The entries are detached ContractType objects copied
    /// field by field from the entities, not the entities themselves.
    /// </summary>
    public class ContractTypes : SysTableFull<ContractType>
    {
        /// <summary>
        /// Gets a Data Access Layer entity ContractType with all fields populated, excluding catalogs. All texts are returned for all languages.
        /// </summary>
        /// <returns>System table ContractType</returns>
        /// <exception cref="ApplicationException"></exception>
        public static ContractTypes Get(bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
        {
            //Instantiate the return object
            ContractTypes sysTableReturnObject = new ContractTypes { Entries = new List<ContractType>() };

            // A TopContractsV01Entities passed in is reused as is, so the queries run on the
            // caller's context and its connection settings. Any other value, null included, is
            // handed to Utilities.getTestEnvName, and a new context is built from what it returns.
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            //Fill hte return object with data
            sysTableReturnObject.Entries.AddRange((from ctp in context.ContractTypes.Where(pct => pct.IsCatalog == null || pct.IsCatalog == false).ToList()
                                                   select new ContractType
                                                   {
                                                       // The Where runs in the database and keeps rows
                                                       // whose IsCatalog is null or false, so a null flag
                                                       // counts as non-catalog. ToList then materializes
                                                       // those rows, so this projection, the ToDictionary
                                                       // call and every navigation property read below run
                                                       // in memory, row by row. This overload is the only
                                                       // one in the class that copies ParentContractTypeID
                                                       // into the entries. Catalog-only members such as
                                                       // SelectorField, EntityFields and
                                                       // DefaultEntityFields are not set here.
                                                       ParentContractTypeID = ctp.ParentContractTypeID,
                                                       DisplayOrder = ctp.DisplayOrder,
                                                       ExternalID = ctp.ExternalID,
                                                       IsVisibleEditSummary = ctp.IsVisibleEditSummary,
                                                       IsVisibleViewSummary = ctp.IsVisibleViewSummary,
                                                       IsVisibleEditAlert = ctp.IsVisibleEditAlert,
                                                       IsVisibleEditApplication = ctp.IsVisibleEditApplication,
                                                       IsVisibleEditAuthorization = ctp.IsVisibleEditAuthorization,
                                                       IsVisibleEditDocument = ctp.IsVisibleEditDocument,
                                                       IsVisibleEditEvent = ctp.IsVisibleEditEvent,
                                                       IsVisibleEditGallery = ctp.IsVisibleEditGallery,
                                                       IsVisibleEditProperty = ctp.IsVisibleEditProperty,
                                                       IsVisibleEditSpecialField = ctp.IsVisibleEditSpecialField,
                                                       IsVisibleSummaryAlert = ctp.IsVisibleSummaryAlert,
                                                       IsVisibleSummaryApplication = ctp.IsVisibleSummaryApplication,
                                                       IsVisibleSummaryAuthorization = ctp.IsVisibleSummaryAuthorization,
                                                       IsVisibleSummaryDocument = ctp.IsVisibleSummaryDocument,
                                                       IsVisibleSummaryEvent = ctp.IsVisibleSummaryEvent,
                                                       IsVisibleSummaryGallery = ctp.IsVisibleSummaryGallery,
                                                       IsVisibleSummaryProperty = ctp.IsVisibleSummaryProperty,
                                                       IsVisibleSummarySpecialField = ctp.IsVisibleSummarySpecialField,
                                                       IsVisibleViewAlert = ctp.IsVisibleViewAlert,
                                                       IsVisibleViewApplication = ctp.IsVisibleViewApplication,
                                                       IsVisibleViewAuthorization = ctp.IsVisibleViewAuthorization,
                                                       IsVisibleViewDocument = ctp.IsVisibleViewDocument,
                                                       IsVisibleViewEvent = ctp.IsVisibleViewEvent,
                                                       IsVisibleViewGallery = ctp.IsVisibleViewGallery,
                                                       IsVisibleViewProperty = ctp.IsVisibleViewProperty,
                                                       IsVisibleViewSpecialField = ctp.IsVisibleViewSpecialField,
                                                       ID = ctp.ContractTypeID,
                                                       OrganizationIdentifier = ctp.OrganizationIdentifier,
                                                       Inactive = ctp.Inactive,
                                                       Locked = ctp.Locked,

                                                       HasChildOfAllCategory = ctp.HasChildOfAllCategory, IsAutoDeleteCategoryChild = ctp.IsAutoDeleteCategoryChild,
                                                       EntryTexts = (from ctplng in ctp.ContractTypesLNGs
                                                                     orderby ctplng.Language.Locked descending
                                                                     select ctplng).ToDictionary(k => k.CultureId.Trim(),
                                                                     e => new SysTableEntryText
                                                                     {
                                                                         DescLong = e.DescLong,
                                                                         DescShort = e.DescShort,
                                                                         NameInPlural = e.NameInPlural
                                                                     })
                                                   }
                        ));

            //Filter data to honour the IncludeInactiveEntries parameter
            sysTableReturnObject.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);

            // Returns the table even when no non-catalog rows exist. In that case Entries is an
            // empty list, but FilterData has still been called on it with the caller's flags.
            return sysTableReturnObject;
        }

        /// <summary>
        /// Gets a Data Access Layer entity ContractType with all fields populated with all child category types of a root ContracTypeID. All texts are returned for all languages.
        /// </summary>
        /// <returns>System table ContractType</returns>
        /// <exception cref="ApplicationException"></exception>
        public static ContractTypes Get(long rootEntityTypeID, bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
        {
            //Instantiate the return object
            ContractTypes sysTableReturnObject = new ContractTypes { Entries = new List<ContractType>() };

            // Resolved by the same rule as in the first overload. When the caller passes no
            // context, each call builds its own, so entries from two separate calls do not come
            // from one shared context.
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            //Fill hte return object with data
            sysTableReturnObject.Entries.AddRange((from ctp in context.ContractTypes.Where(pct => pct.ParentContractTypeID == rootEntityTypeID).ToList()
                                                   select new ContractType
                                            {
                                                // Only direct children of rootEntityTypeID are
                                                // selected, one level deep. There is no IsCatalog
                                                // test, so catalog and non-catalog children both
                                                // appear. ParentContractTypeID is not assigned in
                                                // this projection. EntryTexts is built the same way
                                                // in every method: language rows are sorted by
                                                // Language.Locked descending, then keyed by trimmed
                                                // CultureId. For example, "de-DE" on a locked
                                                // language and "en-US " on an unlocked one are added
                                                // as "de-DE" and then "en-US". Two rows that trim to
                                                // the same key make ToDictionary throw an
                                                // ArgumentException, which ends the call.
                                                DisplayOrder = ctp.DisplayOrder,
                                                ExternalID = ctp.ExternalID,
                                                IsVisibleEditSummary = ctp.IsVisibleEditSummary,
                                                IsVisibleViewSummary = ctp.IsVisibleViewSummary,
                                                IsVisibleEditAlert = ctp.IsVisibleEditAlert,
                                                IsVisibleEditApplication = ctp.IsVisibleEditApplication,
                                                IsVisibleEditAuthorization = ctp.IsVisibleEditAuthorization,
                                                IsVisibleEditDocument = ctp.IsVisibleEditDocument,
                                                IsVisibleEditEvent = ctp.IsVisibleEditEvent,
                                                IsVisibleEditGallery = ctp.IsVisibleEditGallery,
                                                IsVisibleEditProperty = ctp.IsVisibleEditProperty,
                                                IsVisibleEditSpecialField = ctp.IsVisibleEditSpecialField,
                                                IsVisibleSummaryAlert = ctp.IsVisibleSummaryAlert,
                                                IsVisibleSummaryApplication = ctp.IsVisibleSummaryApplication,
                                                IsVisibleSummaryAuthorization = ctp.IsVisibleSummaryAuthorization,
                                                IsVisibleSummaryDocument = ctp.IsVisibleSummaryDocument,
                                                IsVisibleSummaryEvent = ctp.IsVisibleSummaryEvent,
                                                IsVisibleSummaryGallery = ctp.IsVisibleSummaryGallery,
                                                IsVisibleSummaryProperty = ctp.IsVisibleSummaryProperty,
                                                IsVisibleSummarySpecialField = ctp.IsVisibleSummarySpecialField,
                                                IsVisibleViewAlert = ctp.IsVisibleViewAlert,
                                                IsVisibleViewApplication = ctp.IsVisibleViewApplication,
                                                IsVisibleViewAuthorization = ctp.IsVisibleViewAuthorization,
                                                IsVisibleViewDocument = ctp.IsVisibleViewDocument,
                                                IsVisibleViewEvent = ctp.IsVisibleViewEvent,
                                                IsVisibleViewGallery = ctp.IsVisibleViewGallery,
                                                IsVisibleViewProperty = ctp.IsVisibleViewProperty,
                                                IsVisibleViewSpecialField = ctp.IsVisibleViewSpecialField,

                                                ID = ctp.ContractTypeID,
                                                OrganizationIdentifier = ctp.OrganizationIdentifier,
                                                Inactive = ctp.Inactive,
                                                Locked = ctp.Locked,

                                                HasChildOfAllCategory = ctp.HasChildOfAllCategory,
                                                IsAutoDeleteCategoryChild = ctp.IsAutoDeleteCategoryChild,

                                                EntryTexts = (from ctplng in ctp.ContractTypesLNGs orderby ctplng.Language.Locked descending select ctplng).ToDictionary(k => k.CultureId.Trim(), e => new SysTableEntryText { DescLong=e.DescLong, DescShort=e.DescShort, NameInPlural=e.NameInPlural })
                                            }
                        ));

            //Filter data to honour the IncludeInactiveEntries parameter
            sysTableReturnObject.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);

            // Empty when no row names rootEntityTypeID as its parent, for example when the ID
            // belongs to a type without children or matches no type at all. FilterData has still
            // been applied to that empty list.
            return sysTableReturnObject;
        }

        /// <summary>
        /// Gets a Data Access Layer entity ContractType with all fields populated for all catalog types, including their fields and default fields. All texts are returned for all languages.
        /// </summary>
        /// <returns>System table ContractType</returns>
        /// <exception cref="ApplicationException"></exception>
        public static ContractTypes GetWithoutParentContractTypeID(bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
        {
            //Instantiate the return object
            ContractTypes sysTableReturnObject = new ContractTypes { Entries = new List<ContractType>() };

            // Same context rule as the other methods. This context is also passed to Fields.Get
            // and ContractTypesFieldsToCreateDefault.Get in the projection below, so every nested
            // read for a catalog runs against it.
            CyleFen.TopContractsV01Entities context = contextOrConnectionString is CyleFen.TopContractsV01Entities ? (CyleFen.TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // A separate existence query runs before the load. When no catalog row exists at all,
            // both the projection and FilterData are skipped, and the empty table goes back to the
            // caller. A null IsCatalog fails this test, so only rows explicitly flagged true count
            // as catalogs here and in the Where below.
            if (context.ContractTypes.Any(pct => pct.IsCatalog != null && pct.IsCatalog == true))
            {

                //Fill hte return object with data
                sysTableReturnObject.Entries.AddRange((from ctp in context.ContractTypes.Where(pct => pct.IsCatalog != null && pct.IsCatalog == true).ToList()
                                                       select new ContractType
                                                       {
                                                           // Besides the mapping shared with the other methods,
                                                           // catalog entries carry SelectorField, EntityFields
                                                           // and DefaultEntityFields. EntityFields takes the
                                                           // FieldGroupID of the first row yielded by
                                                           // FieldGroupsContractTypesMAPs and loads that group
                                                           // through Fields.Get with the caller's filter flags.
                                                           // Any further mapped groups are not read. If a
                                                           // catalog has no mapping row, First throws an
                                                           // InvalidOperationException, which aborts the whole
                                                           // call rather than skipping that catalog.
                                                           // ParentContractTypeID is not assigned for catalog
                                                           // entries.
                                                           DisplayOrder = ctp.DisplayOrder,
                                                           ExternalID = ctp.ExternalID,
                                                           IsVisibleEditSummary = ctp.IsVisibleEditSummary,
                                                           IsVisibleViewSummary = ctp.IsVisibleViewSummary,
                                                           IsVisibleEditAlert = ctp.IsVisibleEditAlert,
                                                           IsVisibleEditApplication = ctp.IsVisibleEditApplication,
                                                           IsVisibleEditAuthorization = ctp.IsVisibleEditAuthorization,
                                                           IsVisibleEditDocument = ctp.IsVisibleEditDocument,
                                                           IsVisibleEditEvent = ctp.IsVisibleEditEvent,
                                                           IsVisibleEditGallery = ctp.IsVisibleEditGallery,
                                                           IsVisibleEditProperty = ctp.IsVisibleEditProperty,
                                                           IsVisibleEditSpecialField = ctp.IsVisibleEditSpecialField,
                                                           IsVisibleSummaryAlert = ctp.IsVisibleSummaryAlert,
                                                           IsVisibleSummaryApplication = ctp.IsVisibleSummaryApplication,
                                                           IsVisibleSummaryAuthorization = ctp.IsVisibleSummaryAuthorization,
                                                           IsVisibleSummaryDocument = ctp.IsVisibleSummaryDocument,
                                                           IsVisibleSummaryEvent = ctp.IsVisibleSummaryEvent,
                                                           IsVisibleSummaryGallery = ctp.IsVisibleSummaryGallery,
                                                           IsVisibleSummaryProperty = ctp.IsVisibleSummaryProperty,
                                                           IsVisibleSummarySpecialField = ctp.IsVisibleSummarySpecialField,
                                                           IsVisibleViewAlert = ctp.IsVisibleViewAlert,
                                                           IsVisibleViewApplication = ctp.IsVisibleViewApplication,
                                                           IsVisibleViewAuthorization = ctp.IsVisibleViewAuthorization,
                                                           IsVisibleViewDocument = ctp.IsVisibleViewDocument,
                                                           IsVisibleViewEvent = ctp.IsVisibleViewEvent,
                                                           IsVisibleViewGallery = ctp.IsVisibleViewGallery,
                                                           IsVisibleViewProperty = ctp.IsVisibleViewProperty,
                                                           IsVisibleViewSpecialField = ctp.IsVisibleViewSpecialField,

                                                           ID = ctp.ContractTypeID,
                                                           OrganizationIdentifier = ctp.OrganizationIdentifier,
                                                           Inactive = ctp.Inactive,
                                                           Locked = ctp.Locked,

                                                           HasChildOfAllCategory = ctp.HasChildOfAllCategory,
                                                           IsAutoDeleteCategoryChild = ctp.IsAutoDeleteCategoryChild,
                                                           EntryTexts = (from ctplng in ctp.ContractTypesLNGs orderby ctplng.Language.Locked descending select ctplng).ToDictionary(k => k.CultureId.Trim(), e => new SysTableEntryText { DescLong = e.DescLong, DescShort = e.DescShort, NameInPlural = e.NameInPlural }),
                                                           SelectorField = ctp.SelectorFieldID,
                                                           EntityFields = Fields.Get((from fgnpmap in ctp.FieldGroupsContractTypesMAPs select fgnpmap).First().FieldGroupID, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier, context),
                                                           DefaultEntityFields = ContractTypesFieldsToCreateDefault.Get(ctp.ContractTypeID, context)
                                                       }
                                      )
                    );

                //Filter data to honour the IncludeInactiveEntries parameter
                sysTableReturnObject.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);
            }
            // Empty when the database holds no catalog type at all. Otherwise it holds one entry
            // per catalog row, as left by FilterData after applying the caller's inactive,
            // ordering and language flags.
            return sysTableReturnObject;
        }

        /// <summary>
        /// Gets a Data Access Layer entity ContractType with all fields populated for the catalog type with the given ID. All texts are returned for all languages.
        /// </summary>
        /// <returns>System table ContractType</returns>
        /// <exception cref="ApplicationException"></exception>
        public static ContractTypes GetforEntityRecords(long ID, bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
        {
            //Instantiate the return object
            ContractTypes sysTableReturnObject = new ContractTypes { Entries = new List<ContractType>() };

            // Resolved as in the other methods. The same context serves the nested Fields.Get and
            // ContractTypesFieldsToCreateDefault.Get calls, so the caller's context also covers
            // the field and default-field reads.
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // This test checks whether any catalog exists at all, not whether the requested ID
            // exists. If catalogs are present but none has ContractTypeID equal to ID, the Where
            // below returns nothing, and FilterData still runs on the empty list. If there are no
            // catalogs, FilterData is skipped. A non-catalog type with the given ID is never
            // returned.
            if (context.ContractTypes.Any(pct => pct.IsCatalog != null && pct.IsCatalog == true))
            {
                //Fill hte return object with data
                sysTableReturnObject.Entries.AddRange((from ctp in context.ContractTypes.Where(pct => pct.IsCatalog != null && pct.IsCatalog == true && pct.ContractTypeID == ID).ToList()
                                                       select new ContractType
                                                       {
                                                           // Same catalog mapping as
                                                           // GetWithoutParentContractTypeID. The caller's
                                                           // filter flags go to Fields.Get, and the field group
                                                           // map is read with First, so a catalog without a map
                                                           // row throws here too. The Where narrows the load to
                                                           // rows whose ContractTypeID equals ID and whose
                                                           // IsCatalog is true. Only those rows are projected,
                                                           // so the nested field reads run just for them and
                                                           // not for every catalog.
                                                           DisplayOrder = ctp.DisplayOrder,
                                                           ExternalID = ctp.ExternalID,
                                                           IsVisibleEditSummary = ctp.IsVisibleEditSummary,
                                                           IsVisibleViewSummary = ctp.IsVisibleViewSummary,
                                                           IsVisibleEditAlert = ctp.IsVisibleEditAlert,
                                                           IsVisibleEditApplication = ctp.IsVisibleEditApplication,
                                                           IsVisibleEditAuthorization = ctp.IsVisibleEditAuthorization,
                                                           IsVisibleEditDocument = ctp.IsVisibleEditDocument,
                                                           IsVisibleEditEvent = ctp.IsVisibleEditEvent,
                                                           IsVisibleEditGallery = ctp.IsVisibleEditGallery,
                                                           IsVisibleEditProperty = ctp.IsVisibleEditProperty,
                                                           IsVisibleEditSpecialField = ctp.IsVisibleEditSpecialField,
                                                           IsVisibleSummaryAlert = ctp.IsVisibleSummaryAlert,
                                                           IsVisibleSummaryApplication = ctp.IsVisibleSummaryApplication,
                                                           IsVisibleSummaryAuthorization = ctp.IsVisibleSummaryAuthorization,
                                                           IsVisibleSummaryDocument = ctp.IsVisibleSummaryDocument,
                                                           IsVisibleSummaryEvent = ctp.IsVisibleSummaryEvent,
                                                           IsVisibleSummaryGallery = ctp.IsVisibleSummaryGallery,
                                                           IsVisibleSummaryProperty = ctp.IsVisibleSummaryProperty,
                                                           IsVisibleSummarySpecialField = ctp.IsVisibleSummarySpecialField,
                                                           IsVisibleViewAlert = ctp.IsVisibleViewAlert,
                                                           IsVisibleViewApplication = ctp.IsVisibleViewApplication,
                                                           IsVisibleViewAuthorization = ctp.IsVisibleViewAuthorization,
                                                           IsVisibleViewDocument = ctp.IsVisibleViewDocument,
                                                           IsVisibleViewEvent = ctp.IsVisibleViewEvent,
                                                           IsVisibleViewGallery = ctp.IsVisibleViewGallery,
                                                           IsVisibleViewProperty = ctp.IsVisibleViewProperty,
                                                           IsVisibleViewSpecialField = ctp.IsVisibleViewSpecialField,

                                                           ID = ctp.ContractTypeID,
                                                           OrganizationIdentifier = ctp.OrganizationIdentifier,
                                                           Inactive = ctp.Inactive,
                                                           Locked = ctp.Locked,

                                                           HasChildOfAllCategory = ctp.HasChildOfAllCategory,
                                                           IsAutoDeleteCategoryChild = ctp.IsAutoDeleteCategoryChild,
                                                           EntryTexts = (from ctplng in ctp.ContractTypesLNGs orderby ctplng.Language.Locked descending select ctplng).ToDictionary(k => k.CultureId.Trim(), e => new SysTableEntryText { DescLong = e.DescLong, DescShort = e.DescShort, NameInPlural = e.NameInPlural }),
                                                           SelectorField = ctp.SelectorFieldID,
                                                           EntityFields = Fields.Get((from fgnpmap in ctp.FieldGroupsContractTypesMAPs select fgnpmap).First().FieldGroupID, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier, context),
                                                           DefaultEntityFields = ContractTypesFieldsToCreateDefault.Get(ctp.ContractTypeID, context)
                                                       }
                     )
                    );

                //Filter data to honour the IncludeInactiveEntries parameter
                sysTableReturnObject.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);
            }
            // The table holds the requested catalog when it exists and is flagged as a catalog.
            // Otherwise Entries is empty, whether or not FilterData ran.
            return sysTableReturnObject;
        }

        /// <summary>
        /// Looks up catalog types by their ExternalID string instead of the numeric ContractTypeID.
        /// The method takes no filter parameters and fixes them itself, so callers cannot exclude
        /// inactive entries or limit languages. Every catalog row whose ExternalID equals CatalogID
        /// is returned, so the table can hold more than one entry if several catalogs share the
        /// same external ID.
        /// </summary>
        public static ContractTypes GetCatalogByExternalID(string CatalogID, object contextOrConnectionString = null)
        {
            //Instantiate the return object
            ContractTypes sysTableReturnObject = new ContractTypes { Entries = new List<ContractType>() };

            // As in the other methods, passing an existing context lets the caller run this lookup
            // and the nested field reads on the same context as its own queries. Any other value
            // leads to a new context built from Utilities.getTestEnvName.
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // The existence check also filters on CatalogID, so FilterData is skipped whenever no
            // catalog carries that external ID. This differs from GetforEntityRecords, whose
            // pre-check ignores the requested ID. The same three conditions are repeated in the
            // Where below, so the check and the load agree on which rows match.
            if (context.ContractTypes.Any(pct => pct.IsCatalog != null && pct.IsCatalog == true && pct.ExternalID == CatalogID))
            {
                //Fill hte return object with data
                sysTableReturnObject.Entries.AddRange((from ctp in context.ContractTypes.Where(pct => pct.IsCatalog != null && pct.IsCatalog == true && pct.ExternalID == CatalogID).ToList()
                                                       select new ContractType
                                                       {
                                                           // Same mapping as the other catalog methods, with
                                                           // one difference: Fields.Get receives true, true,
                                                           // true and null instead of caller flags. This
                                                           // matches the fixed FilterData call below, so the
                                                           // field lists are loaded with inactive fields, in
                                                           // display order and with all languages. The field
                                                           // group map is still read with First, so a matching
                                                           // catalog without a map row throws an
                                                           // InvalidOperationException.
                                                           DisplayOrder = ctp.DisplayOrder,
                                                           ExternalID = ctp.ExternalID,
                                                           IsVisibleEditSummary = ctp.IsVisibleEditSummary,
                                                           IsVisibleViewSummary = ctp.IsVisibleViewSummary,
                                                           IsVisibleEditAlert = ctp.IsVisibleEditAlert,
                                                           IsVisibleEditApplication = ctp.IsVisibleEditApplication,
                                                           IsVisibleEditAuthorization = ctp.IsVisibleEditAuthorization,
                                                           IsVisibleEditDocument = ctp.IsVisibleEditDocument,
                                                           IsVisibleEditEvent = ctp.IsVisibleEditEvent,
                                                           IsVisibleEditGallery = ctp.IsVisibleEditGallery,
                                                           IsVisibleEditProperty = ctp.IsVisibleEditProperty,
                                                           IsVisibleEditSpecialField = ctp.IsVisibleEditSpecialField,
                                                           IsVisibleSummaryAlert = ctp.IsVisibleSummaryAlert,
                                                           IsVisibleSummaryApplication = ctp.IsVisibleSummaryApplication,
                                                           IsVisibleSummaryAuthorization = ctp.IsVisibleSummaryAuthorization,
                                                           IsVisibleSummaryDocument = ctp.IsVisibleSummaryDocument,
                                                           IsVisibleSummaryEvent = ctp.IsVisibleSummaryEvent,
                                                           IsVisibleSummaryGallery = ctp.IsVisibleSummaryGallery,
                                                           IsVisibleSummaryProperty = ctp.IsVisibleSummaryProperty,
                                                           IsVisibleSummarySpecialField = ctp.IsVisibleSummarySpecialField,
                                                           IsVisibleViewAlert = ctp.IsVisibleViewAlert,
                                                           IsVisibleViewApplication = ctp.IsVisibleViewApplication,
                                                           IsVisibleViewAuthorization = ctp.IsVisibleViewAuthorization,
                                                           IsVisibleViewDocument = ctp.IsVisibleViewDocument,
                                                           IsVisibleViewEvent = ctp.IsVisibleViewEvent,
                                                           IsVisibleViewGallery = ctp.IsVisibleViewGallery,
                                                           IsVisibleViewProperty = ctp.IsVisibleViewProperty,
                                                           IsVisibleViewSpecialField = ctp.IsVisibleViewSpecialField,

                                                           ID = ctp.ContractTypeID,
                                                           OrganizationIdentifier = ctp.OrganizationIdentifier,
                                                           Inactive = ctp.Inactive,
                                                           Locked = ctp.Locked,

                                                           HasChildOfAllCategory = ctp.HasChildOfAllCategory,
                                                           IsAutoDeleteCategoryChild = ctp.IsAutoDeleteCategoryChild,
                                                           EntryTexts = (from ctplng in ctp.ContractTypesLNGs orderby ctplng.Language.Locked descending select ctplng).ToDictionary(k => k.CultureId.Trim(), e => new SysTableEntryText { DescLong = e.DescLong, DescShort = e.DescShort, NameInPlural = e.NameInPlural }),
                                                           SelectorField = ctp.SelectorFieldID,
                                                           EntityFields = Fields.Get((from fgnpmap in ctp.FieldGroupsContractTypesMAPs select fgnpmap).First().FieldGroupID, true, true, true, null, context),
                                                           DefaultEntityFields = ContractTypesFieldsToCreateDefault.Get(ctp.ContractTypeID, context)
                                                       }
                     )
                    );

                //Inactive entries and all languages ar retrieved anyway
                sysTableReturnObject.FilterData(true, true, true, null);
            }
            // Empty when no catalog has the requested external ID, and in that case FilterData has
            // not run. Otherwise it holds every matching catalog with its fields and default
            // fields.
            return sysTableReturnObject;
        }
    }
}
