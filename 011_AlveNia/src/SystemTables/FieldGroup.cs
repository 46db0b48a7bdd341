/*
 * Models a field group: a named set of fields with rules on which roles may view or edit it and
 * which contract types may view it. An instance is built either from a DTO (through GetListFromDto
 * or the DTO constructor) or from a database entity, which the static lookups load and pass to the
 * entity constructor. Both constructors call initLists first, which clears the visibility lists
 * and loads GroupFields for the current ID. The static methods each use the passed
 * TopContractsV01Entities context, or create a new one from Utilities.getTestEnvName when given
 * anything else, such as a connection string or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;
using AlveNia.RepositoryUtility;




namespace AlveNia.SystemTables
{
    /// <summary>
    /// represents a set of logical fields grouped together by one or more cateogry or name (ex. General, Parties, Expirations, Charges, Billings, Accounts, Activities (Distribution), X's, Jobs, Plant's, Bond Reps, Other Parties...
    /// </summary>
    public class FieldGroup : SysTableEntryBase
    {
        //base class properties: ID, DescShort, DescLong, DisplayOrder, EntryTexts

        public bool VisibleToAllRoles { get; set; } //set this properties to true if all users roles are allowed to view this group.

        /// <summary>
        /// Filled only when VisibleToAllRoles is false, from the DTO lists or from map rows with
        /// AllowView set; initLists replaces it with an empty list.
        /// </summary>
        public List<long> RoleIDsVisible = new List<long>(); //this list holds the roles IDs which are permitted to view this group. NOTE: no need to set this property if VisibleToAllRoles == true
        public List<long> RoleIDsEditable = new List<long>(); //this list holds the roles IDs which are permitted to edit this group. This will result in a update restrictions when performing this. NOTE: no need to set this property if VisibleToAllRoles == true

        public bool VisibleToAllContractTypes { get; set; } //set this properties to true if all contract types are allowed to view this group.
        public List<long> ContractTypeIDsVisible = new List<long>(); //this list holds the contra type IDs which are permitted to view this group. NOTE: no need to set this property if VisibleToAllContractTypes == true
        
        public bool SingleRecord { get; set; } //set this property to true if the groups support displaying only the single contract information, and NOT the related information on the other conract type which disregards potential visibility octions thata are defined for the group...

        public Fields GroupFields { get; set; }



        public bool DisplayIndependent { get; set; }

        public FieldGroup()
            : base()
        {
        }

        /// <summary>
        /// Returns an empty list for a null input. Each DTO without Languages gets every culture ID
        /// from Languages.Get written into it, so the caller's DTOs are changed. Results are typed
        /// as the base class, so callers must cast to FieldGroup.
        /// </summary>
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<FieldGroupDto> list, String cultureIdentifier = null, Object contextOrConnectionString = null)
        {
            List<SysTableEntryBaseOfBase> items = new List<SysTableEntryBaseOfBase>();
            if (list != null)
            {
                Languages languages;
                FieldGroup item;
                foreach (FieldGroupDto dto in list)
                {
                    if (dto.Languages == null)
                    {
                        // Runs once for each DTO that lacks languages, not once per call.
                        languages = Languages.Get(cultureIdentifier, contextOrConnectionString);
                        dto.Languages = new List<String>();
                        dto.Languages.AddRange(languages.Entries.Select(entry => entry.CultureId).ToList()); ;
                    }
                    item = new FieldGroup(dto, contextOrConnectionString);
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Set to -1 by the entity constructor when the database value is null.
        /// </summary>
        public long MaxPageSize { get; internal set; }

        /// <summary>
        /// Must run after the ID is set. With an ID, GroupFields is loaded from the database
        /// through the same context. Without one, it is an empty Fields object.
        /// </summary>
        private void initLists(Object contextOrConnectionString = null)
        {

            this.RoleIDsVisible = new List<long>();
            this.RoleIDsEditable = new List<long>();
            this.ContractTypeIDsVisible = new List<long>();

            if (base.ID != null)
            {
                this.GroupFields = Fields.Get((Int32)base.ID, false, true, true, null, contextOrConnectionString); //to get the fields that we want only
            }
            else
            {
                this.GroupFields = new Fields();
            }
        }

        /// <summary>
        /// base(item) sets the ID before initLists runs, so GroupFields is loaded from the database
        /// first. For a FieldGroupDto, that loaded list is then replaced by the DTO's own fields.
        /// For any other DTO type, only the base values and the loaded fields remain.
        /// </summary>
        public FieldGroup(SysTableEntryBaseDto item, Object contextOrConnectionString = null)
            : base(item)
        {
            initLists(contextOrConnectionString);

            if (item is FieldGroupDto)
            {
                var local = (item
                             as FieldGroupDto);
                this.VisibleToAllRoles = local.VisibleToAllRoles;
                // When all roles may view, both the view and the edit lists stay empty, so the
                // edit list is not used to restrict editing in that case.
                if (!this.VisibleToAllRoles)
                {

                    this.RoleIDsVisible.AddRange(local.RoleIDsVisible); //use roles filtered by security
                    this.RoleIDsEditable.AddRange(local.RoleIDsEditable); //use roles filtered by security

                }

                //for contract types
                this.VisibleToAllContractTypes = local.VisibleToAllContractTypes;
                // When all contract types may view, ContractTypeIDsVisible stays empty. Callers
                // must check the flag before the list, as GetFieldGroupsByCategoryIDMaps does.
                if (!this.VisibleToAllContractTypes)
                {

                    //Seettings list of allowed contracts
                    this.ContractTypeIDsVisible.AddRange(local.ContractTypeIDsVisible);  //set by security

                }
                this.SingleRecord = local.SingleRecord;

                //Processing fields groups
                List<SysTableEntryBaseOfBase> fieldsList = Field.GetListFromDto(local.GroupFields, CultureRepositoryUtility.CurrentCultureID, contextOrConnectionString);


                // A new list replaces whatever initLists loaded. Cast<Field> throws
                // InvalidCastException if any converted entry is not a Field.
                this.GroupFields.Entries = new List<Field>();
                this.GroupFields.Entries.AddRange(fieldsList.ToList().Cast< Field>());
                this.DisplayIndependent = local.DisplayIndependent;
                this.MaxPageSize = local.MaxPageSize;

            }
        }

        public FieldGroup(CyleFen.FieldGroup efFieldGroup, Object contextOrConnectionString=null)
        {
            // This context is passed to initLists, so the field lookup uses the same database
            // context as the lookup that produced efFieldGroup.
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities)?(TopContractsV01Entities)contextOrConnectionString:new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // The ID must be assigned before initLists. Otherwise initLists sees a null ID and
            // leaves GroupFields empty.
            base.ID = efFieldGroup.FieldGroupID;
            this.initLists(context);
            base.DisplayOrder = efFieldGroup.DisplayOrder;
            base.ExternalID = efFieldGroup.ExternalID;
            base.Inactive = efFieldGroup.Inactive;
            base.Locked = efFieldGroup.Locked;

            // A null database value counts as false. For example, null gives false and true gives
            // true.
            this.DisplayIndependent = efFieldGroup.DisplayIndependent.HasValue && Convert.ToBoolean(efFieldGroup.DisplayIndependent);
            this.SingleRecord = efFieldGroup.SingleRecord.HasValue && Convert.ToBoolean(efFieldGroup.SingleRecord);
            // Rows are ordered with locked languages first before the dictionary is built. Culture
            // IDs are trimmed to form keys, so two rows whose IDs differ only by spaces would make
            // ToDictionary throw.
            base.EntryTexts = efFieldGroup.FieldGroupsLNGs.OrderByDescending(lngent => lngent.Language.Locked).ToDictionary(k => k.CultureId.Trim(), e => new SysTableEntryText() { DescLong = e.DescLong, DescShort = e.DescShort });
            // A null value becomes -1. For example, 50 stays 50.
            this.MaxPageSize = efFieldGroup.MaxPageSize.HasValue ? Convert.ToInt64(efFieldGroup.MaxPageSize) : -1;
            
             base.OrganizationIdentifier = efFieldGroup.OrganizationIdentifier;


            #region visibility

            

            // A visibility value of 1 means all. Only the value 2 causes the map rows to be read
            // below. Any other value leaves the flag false and the lists empty, so no role or type
            // is listed.
            this.VisibleToAllRoles = efFieldGroup.RolesVisibility == 1;

            this.VisibleToAllContractTypes = efFieldGroup.ContractTypeVisibility == 1;

             // Each role map row is checked for view and edit separately. A row with only
             // AllowEdit set adds the role to the edit list but not to the view list.
             if (efFieldGroup.RolesVisibility == 2)
            {
                if (efFieldGroup.FieldGroupsRolesMAPs != null)
                {
                    foreach (FieldGroupsRolesMAP mp in efFieldGroup.FieldGroupsRolesMAPs)
                    {
                        if (mp.AllowView == true)
                        {
                            this.RoleIDsVisible.Add(mp.RoleID);
                        }
                        if (mp.AllowEdit == true)
                        {
                            this.RoleIDsEditable.Add(mp.RoleID);
                        }
                    }
                }
            }

            // Every mapped contract type is added, without any per-row permission check.
            if (efFieldGroup.ContractTypeVisibility == 2)
            {
                if (efFieldGroup.FieldGroupsContractTypesMAPs != null)
                {
                    foreach (FieldGroupsContractTypesMAP fct in efFieldGroup.FieldGroupsContractTypesMAPs)
                    {
                        this.ContractTypeIDsVisible.Add(fct.ContractTypeID);
                    }
                }
            }
            #endregion
        }


        /// <summary>
        /// Returns false when the group does not exist. Unlike the constructor, this does not
        /// require RolesVisibility to be 2. For any value other than 1, a map row for the role with
        /// AllowView set grants view.
        /// </summary>
        public static bool AllowRoleToView(Int32 GroupID, Int32 RoleID, Object contextOrConnectionString = null)
        {
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
           
            // SingleOrDefault throws if more than one row has this ID.
            CyleFen.FieldGroup fg = context.FieldGroups.Where(cond => cond.FieldGroupID == GroupID).SingleOrDefault();
            if (fg == null)
                return false;

            // As in the constructor, the role's map row must have AllowView set.
            if (fg.RolesVisibility == 1) // ALLOW ALL ROLES
                return true;

            if (fg.FieldGroupsRolesMAPs == null)
                return false;

            if (fg.FieldGroupsRolesMAPs.Any(mp => mp.RoleID == RoleID && mp.AllowView == true))
                return true;

            return false;
        }

        public static FieldGroup GetFieldGroupByID(long FieldGroupID, Object contextOrConnectionString = null)
        {
            FieldGroup FieldGroup = null;

            // Checks existence with Any and then loads the row, which takes two queries. Returns
            // null when no group has this ID.
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            if (context.FieldGroups.Any(fg => fg.FieldGroupID == FieldGroupID))
            {
                CyleFen.FieldGroup fg = context.FieldGroups.Where(cond => cond.FieldGroupID == FieldGroupID).SingleOrDefault();
                // The same context is passed on, so the field lookup in initLists reuses it.
                FieldGroup = new FieldGroup(fg, context);

            }
            return FieldGroup;

        }

        /// <summary>
        /// Returns an empty list when the contract does not exist. Otherwise it returns the groups
        /// mapped to the contract's type, read through the type's contract-type map rows.
        /// </summary>
        public static List<FieldGroup> GetGroupsExistingInContract(Int64 ContractId, Object contextOrConnectionString = null)
        {

            List<FieldGroup> Groups = new List<FieldGroup>();

            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            
            if (context.Contracts.Any(c => c.ContractID == ContractId))
            {
                // No context is passed to the constructor, so each group is built with a new
                // context created from a null argument.
                Groups = context.Contracts.Where(c => c.ContractID == ContractId).SingleOrDefault().ContractType.FieldGroupsContractTypesMAPs.Select(fct => new FieldGroup(fct.FieldGroup)).ToList();
            }

            return Groups;
        }

        /// <summary>
        /// A null argument returns every group. True or false returns only groups whose
        /// SingleRecord equals it and whose ContractTypeVisibility is 1. For example, false gives
        /// the multi-record groups that are visible to all contract types.
        /// </summary>
        public static List<FieldGroup> GetGroupsMappedToAllTypes(bool? IncludeSingleRecordGroupsOnly = null, Object contextOrConnectionString = null)
        {

          
               
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            
            List<FieldGroup> lstFieldGroups = new List<FieldGroup>();

            foreach (CyleFen.FieldGroup Efgrp in context.FieldGroups.Where(fg => IncludeSingleRecordGroupsOnly == null ? true : (fg.SingleRecord == IncludeSingleRecordGroupsOnly && fg.ContractTypeVisibility == 1)).ToList())
            {
                lstFieldGroups.Add(new FieldGroup(Efgrp, context));
            }


            return lstFieldGroups;
        }

        public static CyleFen.FieldGroup GetEfFieldGroupByID(long FieldGroupID, Object contextOrConnectionString = null)
        {
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            
            // Single throws when no row, or more than one row, has this ID, rather than returning
            // null.
            return context.FieldGroups.Single(ct => ct.FieldGroupID == FieldGroupID);
        }

        public static CyleFen.FieldGroup GetEfFieldGroupByExternalID(string FieldGroupExternalID, Object contextOrConnectionString = null)
        {
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            
            // Matches ExternalID exactly. It throws when there is no match or when more than one
            // group shares the external ID.
            return context.FieldGroups.Single(ct => ct.ExternalID == FieldGroupExternalID);
        }

        public static Boolean CheckFieldGroupExistance(long FieldGroupId, Object contextOrConnectionString = null)
        {
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            
            return context.FieldGroups.Any(ct => ct.FieldGroupID == FieldGroupId);
        }

        public static long GetLastFieldGroupCreated(Object contextOrConnectionString = null)
        {
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            
            // Treats the highest FieldGroupID as the most recently created group.
            return context.FieldGroups.Max(u => u.FieldGroupID);
        }

        /// <summary>
        /// A null or non-positive categoryID fails the comparison and returns an empty list.
        /// Otherwise the contract types of the category are loaded, and each group is kept if it is
        /// visible to all types or lists at least one of them. For example, if the category has
        /// types {4,7}, a group listing {7,9} is kept and a group listing only {9} is dropped.
        /// </summary>
        public static List<FieldGroup> GetFieldGroupsByCategoryIDMaps(List<FieldGroup> fieldGroups, long? categoryID)
        {

          
            List<FieldGroup> filteredList = new List<FieldGroup>();
            if (categoryID > 0)
            {
                ContractTypes contractTypes = ContractTypes.Get(categoryID.Value, true, true, true, null, null);
                // ID.Value throws if any loaded contract type has a null ID.
                List<long> contractTypesList = contractTypes.Entries.Select(ct => ct.ID.Value).ToList();

                filteredList.AddRange(fieldGroups.Where(fg => fg.VisibleToAllContractTypes || fg.ContractTypeIDsVisible.Any(cv => contractTypesList.Contains(cv))).ToList());
            }
            return filteredList;
        }




    }
}
