/*
 * Loads field groups from the entity context under four different filters, wraps each row in a
 * FieldGroup and returns them in a FieldGroups collection. Every method follows the same order. It
 * resolves a context, queries and materializes the matching rows, and applies FilterData for
 * activity, ordering and language. It then fills each remaining group's GroupFields through
 * Fields.Get with that same context. Filtering runs before the per-group field loads, so groups
 * that FilterData drops cost no extra query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyleFen;
using System.Data.Entity;
using System.Linq.Expressions;

namespace AlveNia.SystemTables
{
    public class FieldGroups : BelneVio.SysTableFull<FieldGroup>
    {
        /// <summary>
        /// Returns groups whose ContractTypeVisibility is 1, or that are mapped to at least one
        /// contract type that has a parent contract type.
        /// </summary>
        public static FieldGroups Get(bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, Object contextOrConnectionString = null)
        {
            FieldGroups result = new FieldGroups();
            result.Entries = new List<FieldGroup>();
            // A TopContractsV01Entities passed in by the caller is reused as is; any other value,
            // including null, goes to Utilities.getTestEnvName to build a new context.
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // ToList runs the query before Select, so the FieldGroup constructor executes in
            // memory instead of being translated to SQL by Entity Framework.
            result.Entries.AddRange(
            context.FieldGroups.Where(fgrp => fgrp.ContractTypeVisibility == 1 || fgrp.FieldGroupsContractTypesMAPs.Any(cTypeMap => cTypeMap.ContractType.ParentContractTypeID != null)).ToList().Select(ctp => new FieldGroup(ctp, context)));
            result.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);

            foreach (FieldGroup fgroup in result.Entries)
                fgroup.GroupFields = Fields.Get((int)fgroup.ID.Value, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier, context);

            return result;
        }

        /// <summary>
        /// Works like the first overload, but a mapped contract type must have categoryID as its
        /// parent. For example, categoryID 5 keeps a group mapped to a type whose
        /// ParentContractTypeID is 5, plus any group with visibility 1.
        /// </summary>
        public static FieldGroups Get(long categoryID, bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, Object contextOrConnectionString = null)
        {
            FieldGroups result = new FieldGroups();
            result.Entries = new List<FieldGroup>();
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            result.Entries.AddRange(
            context.FieldGroups.Where(fgrp => fgrp.ContractTypeVisibility == 1 || fgrp.FieldGroupsContractTypesMAPs.Any(cTypeMap => cTypeMap.ContractType.ParentContractTypeID == categoryID)).ToList().Select(ctp => new FieldGroup(ctp, context)));
            result.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);

            foreach (FieldGroup fgroup in result.Entries)
                fgroup.GroupFields = Fields.Get((int)fgroup.ID.Value, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier, context);

            return result;
        }

        /// <summary>
        /// Keeps only groups mapped to a contract type whose IsCatalog is exactly true; a null or
        /// false value does not match, and ContractTypeVisibility is not checked here.
        /// </summary>
        public static FieldGroups GetFieldGroupsOfCatalogs(bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, Object contextOrConnectionString = null)
        {
            FieldGroups result = new FieldGroups();
            result.Entries = new List<FieldGroup>();
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            result.Entries.AddRange(
            context.FieldGroups.Where(fgrp => fgrp.FieldGroupsContractTypesMAPs.Any(cTypeMap => cTypeMap.ContractType.IsCatalog == (Boolean?)true)).ToList().Select(ctp => new FieldGroup(ctp, context)));

            result.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);

            foreach (FieldGroup fgroup in result.Entries)
                fgroup.GroupFields = Fields.Get((int)fgroup.ID.Value, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier, context);

            return result;
        }

        /// <summary>
        /// Keeps groups that contain at least one field whose FieldType equals 10. The navigation
        /// property only selects the groups; each group's GroupFields list is loaded separately
        /// through Fields.Get after FilterData.
        /// </summary>
        public static FieldGroups GetGroupsHavingListFields(bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, Object contextOrConnectionString = null)
        {
            FieldGroups result = new FieldGroups();
            result.Entries = new List<FieldGroup>();
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            result.Entries.AddRange(
            context.FieldGroups.Where(fgrp => fgrp.Fields.Any(fld => fld.FieldType == 10)).ToList().Select(ctp => new FieldGroup(ctp, context)));

            result.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);

            foreach (FieldGroup fgroup in result.Entries)
                fgroup.GroupFields = Fields.Get((int)fgroup.ID.Value, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier, context);

            return result;
        }
    }
}
