using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using BelneVio;
using AlveNia;
using TopContractsBLBase;
using AlbeRio;
using System.Xml.Serialization;
using BelneVio.Diagnostics;
using AlveNia.SystemTables;

namespace ObreVia
{
    /// <summary>
    /// Reads, filters and saves system tables, entity tables, users, units and currency rates, and
    /// syncs catalogue records into contracts. The filter fields below are instance state: a
    /// ByIntID, ByExtID, ByCurrencyId or catalogue call sets one, and nothing in this class clears
    /// it. Any later read on the same instance is filtered by it too, so use a fresh instance for
    /// each lookup.
    /// </summary>
    public class DataManager
    {

        #region Variables


        public SysTableCommonManager sysTablesManager;
        /// <summary>
        /// Values of 0 or less turn this filter off. A positive value limits EntityFields reads to
        /// groups visible to that contract type.
        /// </summary>
        private long contractTypeIdForFilter;
        private string extIdForFilter;
        /// <summary>
        /// Null turns the ID filter off. Once set, it applies to every later read on this instance,
        /// including user and currency rate reads.
        /// </summary>
        private int? intIdForFilter = null;
        private string accessIdentifier;
        /// <summary>
        /// This is never assigned here, so it stays 0 and the unit filter in GetUserSystemTable
        /// lets every user through.
        /// </summary>
        private long unitIdForFilter;
        private long? currencyIdForFilter = null;

        #endregion Variables

        #region Constructors

        public DataManager()
        {
            sysTablesManager = new SysTableCommonManager();
        }
        #endregion Constructors

        #region Common Systeme Table
        /// <summary>
        /// Get one record from a common system table by its int id  
        /// </summary>
        /// <returns></returns>
        internal List<SysTableEntryBaseDto> GetCommonSystemTableRecordByIntID(int ID, InfoPipe infoPipe,
                    SysTables sysTable, bool includeInactiveEntries = false)
        {
            // This filter stays set after the call returns, so later reads on this instance are
            // also limited to this ID.
            this.intIdForFilter = ID;
            return GetCommonSystemTable(infoPipe, sysTable, includeInactiveEntries);
        }

        /// <summary>
        /// Get one record from a common system table by its external id
        /// </summary>
        /// <returns></returns>
        internal List<SysTableEntryBaseDto> GetCommonSystemTableRecordByExtID(string externalID, InfoPipe infoPipe,
                    SysTables sysTable, bool includeInactiveEntries = false)
        {
            this.extIdForFilter = externalID;
            return GetCommonSystemTable(infoPipe, sysTable, includeInactiveEntries);
        }

        /// <summary>
        /// Get a common system table
        /// </summary>
        /// <returns></returns>
        internal List<SysTableEntryBaseDto> GetCommonSystemTable(InfoPipe infoPipe, string SystemTableName, bool includeInactiveEntries = true)
        {
            // Enum.Parse runs outside the try, so an unknown table name throws instead of
            // returning null.
            SysTables sysTable = (SysTables)Enum.Parse(typeof(SysTables), SystemTableName);
            return GetCommonSystemTable(infoPipe, sysTable, includeInactiveEntries);
        }

        /// <summary>
        /// Returns the entries left after the ID and external ID filters. The result is an empty
        /// list when nothing matches. It is null when the read throws, and null for any table that
        /// is neither common nor Organization.
        /// </summary>
        internal List<SysTableEntryBaseDto> GetCommonSystemTable(InfoPipe infoPipe, SysTables sysTable, bool includeInactiveEntries = false)
        {
            List<SysTableEntryBaseDto> retDto = new List<SysTableEntryBaseDto>();
            try
            {
                List<SysTableEntryBaseOfBase> resultsList = null;
                // Organization is not a common system table; it is read through GetOrganization in
                // the else branch.
                if (BelneVio.Utilities.IsCommonSystemTable(sysTable))
                {
                    resultsList = sysTablesManager.GetSystemTable(sysTable, infoPipe, false, includeInactiveEntries, true);

                    switch (sysTable)
                    {
                        case SysTables.MsgTypes:
                            List<MsgTypeDto> notificationTemplateDtoList = MsgTypeDto.CreateListFromMsgTypes(resultsList.Cast<MsgType>().ToList());
                            retDto.AddRange(notificationTemplateDtoList.Where(itm => intIdForFilter == null ? true : itm.ID == intIdForFilter)
                                                                       .Where(it => extIdForFilter != null ? it.ExternalID == extIdForFilter : true));

                            break;
                        case SysTables.Currencies:
                            List<CurrencyDto> currencyDtoList = CurrencyDto.CreateListFromCurrencys(resultsList.Cast<Currency>().ToList());
                            retDto.AddRange(currencyDtoList.Where(itm => intIdForFilter == null ? true : itm.ID == intIdForFilter)
                                                                       .Where(it => extIdForFilter != null ? it.ExternalID == extIdForFilter : true));
                            break;
                        case SysTables.Roles:
                            List<RoleDto> roleDtoList = RoleDto.CreateListFromRole(resultsList.Cast<Role>().ToList());
                            retDto.AddRange(roleDtoList.Where(itm => intIdForFilter == null ? true : itm.ID == intIdForFilter)
                                                                       .Where(it => extIdForFilter != null ? it.ExternalID == extIdForFilter : true));
                            break;
                        case SysTables.Fields:
                            List<FieldGroupDto> FieldGroupDtoList = FieldGroupDto.CreateListFromFieldGroups(resultsList.Cast<FieldGroup>().ToList());
                            retDto.AddRange(FieldGroupDtoList.Where(itm => intIdForFilter == null ? true : itm.ID == intIdForFilter)
                                                                      .Where(it => extIdForFilter != null ? it.ExternalID == extIdForFilter : true));
                            break;

                        // Tables without their own DTO type are mapped to the base DTO, so their
                        // extra columns are not returned.
                        default: //Create SysTableEntryBaseDto object
                            List<SysTableEntryBaseDto> sysTableEntryBaseDtoList = SysTableEntryBaseDto.CreateListFromSysTableEntryBase(resultsList);
                            retDto.AddRange(sysTableEntryBaseDtoList.Where(itm => intIdForFilter == null ? true : itm.ID == intIdForFilter) //Filtering by INT ID IF it is NOT NULL. Otherwise return all entries of the collection.
                                                                      .Where(it => extIdForFilter != null ? it.ExternalID == extIdForFilter : true)); //Filtering by EXT ID IF it is NOT NULL. Otherwise return all entries of the collection.
                            break;                              
                    }
                    return retDto;
                }
                else
                {
                    if (SysTables.Organization == sysTable)
                    {
                        resultsList = sysTablesManager.GetOrganization(infoPipe, includeInactiveEntries);
                        
                        List<UnitDto> unitDtoList = UnitDto.CreateListFromUnits(resultsList.Cast<Unit>().ToList());
                        retDto.AddRange(unitDtoList.Where(itm => intIdForFilter == null ? true : itm.ID == intIdForFilter)
                                                                  .Where(it => extIdForFilter != null ? it.ExternalID == extIdForFilter : true));
                        return retDto;
                    }
                }
            }
            catch
            {
                return null;
            }
            
            return null;
        }

        /// <summary>
        /// Get one record from the User common systeme table by its int id  
        /// </summary>
        /// <returns></returns>
        internal UserDto GetUserRecordByIntID(int ID, string CultureIdentifier)
        {
            // GetUserByID does not read intIdForFilter. Setting it here only changes later
            // filtered reads on this instance, such as GetUserSystemTable.
            this.intIdForFilter = ID;
            return GetUserByID(ID,CultureIdentifier);
        }

        /// <summary>
        /// Get one record from the User common systeme table by its Access Idetifier
        /// </summary>
        /// <returns></returns>
        internal UserDto GetUserRecordByAccessIdentifier(string accessIdentifier, string CultureIdentifier, bool includeInactiveEntries = false)
        {
            this.accessIdentifier = accessIdentifier;            
            return GetUserByAccessIdentifier(accessIdentifier,CultureIdentifier);
        }

        /// <summary>
        /// Get the Users system table
        /// </summary>
        /// <returns></returns>
        internal List<UserDto> GetUserSystemTable(InfoPipe infoPipe, bool includeInactiveEntries = false)
        {
            List<UserDto> retDto = new List<UserDto>();
            try
            {
                List<SysTableEntryBaseOfBase> resultsList = null;

                // The user list is built without a culture, because null is passed to
                // CreateListFromUsers.
                resultsList = sysTablesManager.GetSystemTable(SysTables.Users, infoPipe, false, includeInactiveEntries, true);

                List<UserDto> userSysTableEntryBaseDtoList = UserDto.CreateListFromUsers(resultsList.Cast<User>().ToList(),null);
                // Three filters run in turn: ID, access identifier, then unit. Each one lets
                // everything through while its field is unset.
                retDto.AddRange(userSysTableEntryBaseDtoList.Where(itm => intIdForFilter == null ? true : itm.ID == intIdForFilter) //Filtering by INT ID IF it is NOT NULL. Otherwise return all entries of the collection.
                                                                  .Where(it => accessIdentifier != null ? it.AccessIdentifier == accessIdentifier : true)
                                                                  .Where(it => unitIdForFilter > 0 ? it.UnitID == unitIdForFilter : true)); //Filtering by unit ID IF it is set. Otherwise return all entries of the collection.
                return retDto;

            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Get the user record by id
        /// </summary>
        /// <returns></returns>
        internal UserDto GetUserByID(long ID,string CultureIdentifier)
        {
            // Any failure from the manager is swallowed and returns null, so callers cannot tell
            // "not found" from an error.
            try
            {
                UserDto resultDto = null;
                resultDto = sysTablesManager.GetUserByID(ID, CultureIdentifier);
                return resultDto;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Get the user record by Access Identifier
        /// </summary>
        /// <returns></returns>
        internal UserDto GetUserByAccessIdentifier(string AccessIdentifier, string CultureIdentifier)
        {
            try
            {
                UserDto resultDto = null;
                resultDto = sysTablesManager.GetUserByAccessIdentifier(AccessIdentifier, CultureIdentifier);
                return resultDto;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Get multiple users by their ids
        /// </summary>
        /// <returns></returns>
        internal List<UserDto> GetMultipleUsersByID(List<long> UserIDs, string CultureIdentifier, bool includeInactiveEntries = false)
        {
            try
            {
                List<UserDto> retDto = null;
                IEnumerable<User> resultsList = null;
                // The includeInactiveEntries argument is not passed on, so the manager decides
                // whether inactive users are included.
                var sysBase = sysTablesManager.GetMultipleUsersByID(UserIDs, CultureIdentifier);
                resultsList = sysBase.Entries;

                retDto = UserDto.CreateListFromUsers(resultsList.Cast<User>().ToList(),null);
                return retDto;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Get multiple users by their access identifiers
        /// </summary>
        /// <returns></returns>
        internal List<UserDto> GetMultipleUsersByAccessIdentifier(List<string> UserAccessIdentifiers, string CultureIdentifier, bool includeInactiveEntries = false)
        {
            try
            {
                List<UserDto> retDto = null;
                IEnumerable<User> resultsList = null;
                var sysBase = sysTablesManager.GetMultipleUsersByAccessIdentifier(UserAccessIdentifiers, CultureIdentifier);
                resultsList = sysBase.Entries;

                retDto = UserDto.CreateListFromUsers(resultsList.Cast<User>().ToList(),null);
                return retDto;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Get users of specified unit
        /// </summary>
        /// <returns></returns>
        internal List<UserDto> GetUsersByUnitID(long UnitID, string CultureIdentifier, bool includeInactiveEntries = false)
        {
            try
            {
                List<UserDto> retDto = null;
                IEnumerable<User> resultsList = null;
                var sysBase = sysTablesManager.GetUsersByUnitID(UnitID, CultureIdentifier);
                resultsList = sysBase.Entries;

                retDto = UserDto.CreateListFromUsers(resultsList.Cast<User>().ToList(),null);
                return retDto;
            }
            catch
            {
                return null;
            }
        }

        internal List<UserDto> GetUsersOfMultipleUnits(List<long> UnitIDs, string CultureIdentifier, bool includeInactiveEntries = false)
        {
            try
            {
                List<UserDto> retDto = null;
                IEnumerable<User> resultsList = null;
                var sysBase = sysTablesManager.GetUsersOfMultipleUnits(UnitIDs, CultureIdentifier);
                resultsList = sysBase.Entries;

                retDto = UserDto.CreateListFromUsers(resultsList.Cast<User>().ToList(), null);
                return retDto;
            }
            catch
            {
                return null;
            }
        }
        #endregion Common Systeme Table

        #region Common Entity Table
        /// <summary>
        /// Get one record from a common entity table by its int id  
        /// </summary>
        /// <returns></returns>
        internal List<SysTableEntryBaseDto> GetEntityTableRecordByIntID(int ID, InfoPipe infoPipe,
                    CommonEntityTables entityTable, bool includeInactiveEntries = false)
        {
            this.intIdForFilter = ID;
            return GetCommonEntityTable(infoPipe, entityTable, includeInactiveEntries);
        }

        /// <summary>
        /// Get one record from a common entity table by its external id
        /// </summary>
        /// <returns></returns>
        internal List<SysTableEntryBaseDto> GetEntityTableRecordByExtID(string externalID, InfoPipe infoPipe,
                    CommonEntityTables entityTable, bool includeInactiveEntries = false)
        {
            this.extIdForFilter = externalID;
            return GetCommonEntityTable(infoPipe, entityTable, includeInactiveEntries);
        }

        /// <summary>
        /// Get the field groups of a catalog by its catalog id  
        /// </summary>
        /// <returns></returns>
        internal List<SysTableEntryBaseDto> GetCatalogFieldGroupByCatalogID(int ID, InfoPipe infoPipe,
                    CommonEntityTables entityTable, bool includeInactiveEntries = false)
        {
            // Only EntityFields reads apply this filter. For other tables it has no effect but
            // stays set on the instance.
            this.contractTypeIdForFilter = ID;
            return GetCommonEntityTable(infoPipe, entityTable, includeInactiveEntries);
        }
        

        /// <summary>
        /// Get a common entity table
        /// </summary>
        /// <returns></returns>
        internal List<SysTableEntryBaseDto> GetCommonEntityTable(InfoPipe infoPipe, 
                    CommonEntityTables entityTable, bool includeInactiveEntries = false)
        {
            List<SysTableEntryBaseDto> retDto = new List<SysTableEntryBaseDto>();
            try
            {
                List<SysTableEntryBaseOfBase> resultsList = null;

                // A top argument of -1 is passed to the manager. Tables other than Entities and
                // EntityFields fall through the switch and return an empty list.
                resultsList = sysTablesManager.GetEntityTable(entityTable.ToString(), infoPipe, false, includeInactiveEntries, true, -1);

                switch (entityTable)
                {
                    case CommonEntityTables.Entities:
                        List<EntitiesDto> EntitiesDtoList = EntitiesDto.CreateListFromSysTableEntryBase(resultsList.Cast<ContractType>().ToList());
                        retDto.AddRange(EntitiesDtoList.Where(itm => intIdForFilter == null ? true : itm.ID == intIdForFilter)
                                                                   .Where(it => extIdForFilter != null ? it.ExternalID == extIdForFilter : true));
                        break;
                    case CommonEntityTables.EntityFields:
                        List<FieldGroupDto> FieldGroupDtoList = FieldGroupDto.CreateListFromFieldGroups(resultsList.Cast<FieldGroup>().ToList());
                        retDto.AddRange(FieldGroupDtoList.Where(itm => intIdForFilter == null ? true : itm.ID == intIdForFilter)
                                                                  .Where(it => extIdForFilter != null ? it.ExternalID == extIdForFilter : true)
                                                                  .Where(it => contractTypeIdForFilter > 0 ? (it.ContractTypeIDsVisible != null && !it.VisibleToAllContractTypes && it.ContractTypeIDsVisible.Contains(contractTypeIdForFilter)) : true)
                                                                  );
                        break;
                }
                return retDto;
            }
            catch
            {
                return null;
            }
        }

        #endregion Common Entity Table
        
        //Common Currency Rate
        #region Common CurrencyRate
        /// <summary>
        /// Get  record from a CurrencyRate common system table by its int id  
        /// </summary>
        /// <returns></returns>
        internal List<CurrencyRateDto> GetCurrencyRateRecordByIntID(int ID, InfoPipe infoPipe,
        bool includeInactiveEntries = false)
        {
            this.intIdForFilter = ID;
            return GetCurrencyRateSystemTable(infoPipe, includeInactiveEntries);
        }

        // Get  record from a CurrencyRate common system table by its CurrencyId
        /// <returns></returns>
        internal List<CurrencyRateDto> GetCurrencyRateRecordByCurrencyId(long currencyId, InfoPipe infoPipe,
        bool includeInactiveEntries = false)
        {
            // The ID and currency filters combine. Both stay set on the instance for later rate
            // reads.
            this.currencyIdForFilter = currencyId;
            return GetCurrencyRateSystemTable(infoPipe, includeInactiveEntries);
        }

        /// <summary>
        /// Get a CurrencyRate system table
        /// </summary>
        /// <returns></returns>
        internal List<CurrencyRateDto> GetCurrencyRateSystemTable(InfoPipe infoPipe, bool includeInactiveEntries = false)
        {
            List<CurrencyRateDto> retDto = new List<CurrencyRateDto>();
            try
            {
                List<SysTableEntryBaseOfBase> resultsList = null;

                resultsList = sysTablesManager.GetSystemTable(SysTables.CurrencyRates, infoPipe, false, includeInactiveEntries, true);


                List<CurrencyRateDto> currencyRateDtoList = CurrencyRateDto.CreateListFromCurrencys(resultsList.Cast<CurrencyRate>().ToList());
                retDto.AddRange(currencyRateDtoList.Where(itm => intIdForFilter == null ? true : itm.ID == intIdForFilter)
                    .Where(it => currencyIdForFilter == null ? true : it.CurrencyID == currencyIdForFilter)
                );

                return retDto;

            }
            catch
            {
                return null;
            }
        }
        #endregion Common CurrencyRate

        /// <summary>
        /// Save changes to a common systeme table
        /// </summary>
        /// <param name="dtoTable"></param>
        /// <param name="infoPipe"></param>
        internal int SaveCommonSystemTable(List<SysTableEntryBaseDto> dtoTable, InfoPipe infoPipe, SysTables sysTable, bool includeInactiveEntries = true)
        {
            // The stored rows are read first. They are used to resolve IDs from external IDs and
            // to find locked entries before the DTOs replace them.
            List<SysTableEntryBaseOfBase> resultsList = sysTablesManager.GetSystemTable(sysTable, infoPipe, false, includeInactiveEntries, false);

            //Update the ID for the entities that don't have an ID but have an ExternalID
            //Set the ID to the dto equivalents of the existing entities
            foreach (var dtoRec in dtoTable.Where(r => r.ID == null && r.ExternalID != null && r.New == false))
            {
                dtoRec.ID = (int?)((from ent in resultsList.OfType<SysTableEntryBaseWithCommonFields>()
                                   where ent.ExternalID == dtoRec.ExternalID
                                   select ent).FirstOrDefault()).ID;
            }

            //Locked Entry cannot be modified. Check for those in the datatable. 
            //IF there is a locked Entry, exclude it from the List of Entries to be saved.
            //Since it is locked, it will remain unchanged in the DB as a Base Record.
            foreach (var baseRes in resultsList.OfType<SysTableEntryBaseWithCommonFields>().Where(ent=>ent.Locked))
            {
                if (!dtoTable.Any(rec => rec.New == false && rec.ID == null))
                {
                    dtoTable.RemoveAll(rec => rec.ID == baseRes.ID);
                }
                else
                {
                    dtoTable.RemoveAll(rec => rec.ExternalID == baseRes.ExternalID);
                }
                
            }
            // Each listed table is rebuilt from its DTOs through its DAL type, using the user's
            // default culture. For a table not listed here, resultsList is still the stored rows
            // read above, so the incoming DTOs are not what gets saved.
            switch (sysTable)
            {
                case SysTables.ContractTypes:   //Contract Types entries need Fields and FieldGroups set for saving while the Dto does not contain those properties
                    resultsList = ContractType.GetListFromDto(dtoTable,infoPipe.User.DefaultCultureIdentifier);
                    break;
                case SysTables.Currencies:
                    List<CurrencyDto> currencyList = new List<CurrencyDto>();
                    currencyList.AddRange(dtoTable.Cast<CurrencyDto>());
                    // A Currency holds MoveToEurDate, which the DTO lacks. Building DAL objects
                    // lets that field be set from the form data.
                    resultsList = Currency.GetListFromDto(currencyList, infoPipe.User.DefaultCultureIdentifier); //Since the CurrencyDto does not contain the MoveToEurDate field, need to use a DBLayer Currency Objects List to Update them with the User Form Data
                    break;
                case SysTables.EventTypes:    //Event Types entries need TypeItems set for saving while the Dto does not contain that property
                    resultsList = EventType.GetListFromDto(dtoTable,infoPipe.User.DefaultCultureIdentifier);
                    break;
                case SysTables.Statuses: //Statuses entries need Contrct Types set for saving while the Dto does not contain that property
                    resultsList = AlveNia.SystemTables.Status.GetListFromDto(dtoTable,infoPipe.User.DefaultCultureIdentifier);
                    break;
                case SysTables.Roles:
                    List<RoleDto> roleList = new List<RoleDto>();
                    roleList.AddRange(dtoTable.Cast<RoleDto>());
                    resultsList = Role.GetListFromDto(roleList,infoPipe.User.DefaultCultureIdentifier);
                    break;
                case SysTables.MsgTypes: //MsgTypes entries need all their extra fields set for saving while the Dto does not contain those property
                    List<MsgTypeDto> msgTypelist = new List<MsgTypeDto>();
                    msgTypelist.AddRange(dtoTable.Cast<MsgTypeDto>());
                    resultsList = MsgType.GetListFromDto(msgTypelist,infoPipe.User.DefaultCultureIdentifier);
                    break;
                case SysTables.Fields: //FieldGroup entries need all their extra fields set for saving while the Dto does not contain those property
                    List<FieldGroupDto> fldGroupCategorylist = new List<FieldGroupDto>();
                    fldGroupCategorylist.AddRange(dtoTable.Cast<FieldGroupDto>());
                    resultsList = FieldGroup.GetListFromDto(fldGroupCategorylist,infoPipe.User.DefaultCultureIdentifier);
                    break;
            }

            // FieldGroup saves go through the cascade delete path, and this method reports 1
            // whatever that call did.
            if (sysTable == SysTables.Fields)
            {
                sysTablesManager.SaveTableCascadeDelete(infoPipe, resultsList);
                return 1;

            }
            return sysTablesManager.SaveTable(infoPipe, resultsList);

        }

        /// <summary>
        /// Save changes to the User common systeme table
        /// </summary>
        /// <param name="dtoTable"></param>
        /// <param name="infoPipe"></param>
        internal int SaveUserSystemTable(List<UserDto> dtoTable, InfoPipe infoPipe,  bool includeInactiveEntries = true)
        {
            // The stored users are read and then replaced by the DTO conversion. Locked entries
            // are not filtered here, unlike the system table and organization saves.
            List<SysTableEntryBaseOfBase> resultsList = sysTablesManager.GetSystemTable(SysTables.Users, infoPipe, false, includeInactiveEntries, false);
            
            
            List<UserDto> roleList = new List<UserDto>();
            roleList.AddRange(dtoTable.Cast<UserDto>());
            resultsList = User.GetListFromDto(roleList);
                
            return sysTablesManager.SaveTable(infoPipe, resultsList);

        }

        /// <summary>
        /// Save changes to the Currency Rates common systeme table
        /// </summary>
        /// <param name="dtoTable"></param>
        /// <param name="infoPipe"></param>
        internal int SaveCurrenyRatesSystemTable(List<CurrencyRateDto> dtoTable, InfoPipe infoPipe)
        {
            // The stored rates are read and then replaced by the DTOs. No ID resolution or lock
            // check is done for rates.
            List<SysTableEntryBaseOfBase> resultsList = sysTablesManager.GetSystemTable(SysTables.CurrencyRates, infoPipe,false,false,false);


            List<CurrencyRateDto> roleList = new List<CurrencyRateDto>();
            roleList.AddRange(dtoTable.Cast<CurrencyRateDto>());
            resultsList = CurrencyRate.GetListFromDto(roleList);

            return sysTablesManager.SaveTable(infoPipe, resultsList);

        }


        internal int SaveOrganization(List<SysTableEntryBaseDto> dtoTable, InfoPipe infoPipe, string cultureID = null, bool includeInactiveEntries = true)
        {
            // Inactive units are always included, whatever includeInactiveEntries says, so locked
            // inactive units are found too. The cultureID argument is not used.
            List<SysTableEntryBaseOfBase> resultsList = sysTablesManager.GetOrganization(infoPipe,true);

            //Update the ID for the entities that don't have an ID but have an ExternalID
            //Set the ID to the dto equivalents of the existing entities
            foreach (var dtoRec in dtoTable.Where(r => r.ID == null && r.ExternalID != null && r.New == false))
            {
                // An ExternalID with no stored unit makes this throw, as in the system table save.
                dtoRec.ID = (int?)((from ent in resultsList.OfType<SysTableEntryBaseWithCommonFields>()
                                    where ent.ExternalID == dtoRec.ExternalID
                                    select ent).FirstOrDefault()).ID;
            }

            //Locked Entry cannot be modified. Check for those in the datatable. 
            //IF there is a locked Entry, exclude it from the List of Entries to be saved.
            //Since it is locked, it will remain unchanged in the DB as a Base Record.
            foreach (var baseRes in resultsList.OfType<SysTableEntryBaseWithCommonFields>().Where(ent => ent.Locked))
            {
                if (!dtoTable.Any(rec => rec.New == false && rec.ID == null))
                {
                    dtoTable.RemoveAll(rec => rec.ID == baseRes.ID);
                }
                else
                {
                    dtoTable.RemoveAll(rec => rec.ExternalID == baseRes.ExternalID);
                }

            }

            List<UnitDto> unitList = new List<UnitDto>();
            unitList.AddRange(dtoTable.Cast<UnitDto>());
            resultsList = Unit.GetListFromDto(unitList);

            return sysTablesManager.SaveTable(infoPipe, resultsList);
        }


        internal int SaveCommonEntityTable(List<SysTableEntryBaseDto> dtoTable, InfoPipe infoPipe, CommonEntityTables entityTable, List<EntitiesDto> entityTableDto = null, bool includeInactiveEntries = true)
        {
            // The ID and lock steps below follow the same rules as SaveCommonSystemTable.
            List<SysTableEntryBaseOfBase> resultsList = sysTablesManager.GetEntityTable(entityTable.ToString(), infoPipe,true, includeInactiveEntries, false, -1);

            //Update the ID for the entities that don't have an ID but have an ExternalID
            //Set the ID to the dto equivalents of the existing entities
            foreach (var dtoRec in dtoTable.Where(r => r.ID == null && r.ExternalID != null && r.New == false))
            {
                dtoRec.ID = (int?)((from ent in resultsList.OfType<SysTableEntryBaseWithCommonFields>()
                                    where ent.ExternalID == dtoRec.ExternalID
                                    select ent).FirstOrDefault()).ID;
            }

            //Locked Entry cannot be modified. Check for those in the datatable. 
            //IF there is a locked Entry, exclude it from the List of Entries to be saved.
            //Since it is locked, it will remain unchanged in the DB as a Base Record.
            foreach (var baseRes in resultsList.OfType<SysTableEntryBaseWithCommonFields>().Where(ent => ent.Locked))
            {
                if (!dtoTable.Any(rec => rec.New == false && rec.ID == null))
                {
                    dtoTable.RemoveAll(rec => rec.ID == baseRes.ID);
                }
                else
                {
                    dtoTable.RemoveAll(rec => rec.ExternalID == baseRes.ExternalID);
                }

            }

            switch (entityTable)
            {
                case CommonEntityTables.Entities:   //Contract Types entries need Fields and FieldGroups set for saving while the Dto does not contain those properties
                    List<SysTableEntryBaseDto> ctTypeList = new List<SysTableEntryBaseDto>();
                    ctTypeList.AddRange(dtoTable.Cast<SysTableEntryBaseDto>());
                    // Contract types are built with a null culture, and ctTypeList above is not
                    // used.
                    resultsList = ContractType.GetListFromDto(dtoTable, null);
                    break;
                case CommonEntityTables.EntityFields:
                    List<FieldGroupDto> fldGroupCategoryList = new List<FieldGroupDto>();
                    fldGroupCategoryList.AddRange(dtoTable.Cast<FieldGroupDto>());
                    resultsList = FieldGroup.GetListFromDto(fldGroupCategoryList, infoPipe.User.DefaultCultureIdentifier);
                    break;
                // EntityRecords keeps the stored rows read above, and they are passed to
                // SaveEntityTable with entityTableDto.
                case CommonEntityTables.EntityRecords:
                    break;
                    
               
            }
            
                return sysTablesManager.SaveEntityTable(infoPipe, resultsList, entityTableDto);

        }

        #region Other Methods

        /// <summary>
        /// Unlisted tables become a plain SysTableEntryBase, so any fields specific to that type
        /// are not carried over.
        /// </summary>
        private SysTableEntryBase CreateNewRecord(SysTables sysTable, SysTableEntryBaseDto recordDto)
        {
            SysTableEntryBase retRecord;
            switch (sysTable)
            {
                case SysTables.MsgTypes:
                    retRecord = new MsgType(recordDto);
                    break;
                case SysTables.Currencies:
                    retRecord = new Currency(recordDto);
                    break;
                case SysTables.Roles:
                    retRecord = new Role(recordDto);
                    break;
                default:
                    retRecord = new SysTableEntryBase(recordDto);
                    break;
            }
            return retRecord;
        }

        #endregion

        internal List<long> GetContractIds(InfoPipe infoPipe, AdvanceSearchPhrase AdvancedSearchPhrase, string SearchInsideFilesText = null)
        {
            ContractFinder findEngine = new ContractFinder();
            // The user must have an ID, because .Value throws when it is null. The total count in
            // the pair is dropped, and only the IDs are returned.
            KeyValuePair<List<long>, int> contractIdsAndCount = findEngine.FindContracts(AdvancedSearchPhrase, infoPipe.User.ID.Value, infoPipe.User.DefaultCultureIdentifier, new AdvancedSearchPagingModel() { SearchInsideFilesText = SearchInsideFilesText });

                return contractIdsAndCount.Key;
        }



        internal CatalogueSyncData ConvertXMLToCatalogueSyncData(string Xml)
        {
            CatalogueSyncData catalogueSyncData = new CatalogueSyncData();
            // Deserializes one CatalogueSyncData. Malformed XML throws from Deserialize, and in
            // that case the readers are not closed.
            XmlSerializer serializer = new XmlSerializer(catalogueSyncData.GetType());
            StringReader rdr = new StringReader(Xml);
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(rdr);
            // A null resolver stops DTDs and external entities in the XML from being fetched.
            reader.XmlResolver = null;
            catalogueSyncData = (CatalogueSyncData)serializer.Deserialize(reader);
            reader.Close();
            rdr.Close();
            return catalogueSyncData;
        }
        internal CatalogueDefinition ConvertXMLToCatalogueDefinition(string Xml)
        {
            CatalogueDefinition catalogueDefinition = new CatalogueDefinition();
            XmlSerializer serializer = new XmlSerializer(catalogueDefinition.GetType());
            StringReader rdr = new StringReader(Xml);
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(rdr);
            reader.XmlResolver = null;
            catalogueDefinition = (CatalogueDefinition)serializer.Deserialize(reader);
            reader.Close();
            rdr.Close();
            return catalogueDefinition;
        }


        /// <summary>
        /// Merges external records into entrList[0].Records. An existing contract is updated when
        /// forced or when the compare says it is out of date. Unmatched records become new
        /// contracts with negative IDs. Contracts never matched stay flagged Deleted, so the save
        /// removes them. entrList must have at least one element.
        /// </summary>
        internal string SyncCatalogue(CatalogueDefinition catalogueDefinition, CatalogueSyncData catalogueSyncData, List<EntityRecordDtos> entrList, InfoPipe infoPipe)
        {
            Logger.WriteGeneralInformation("DataManager - SyncCatalogue()", "catalogueSyncData comes for sync for Catalog ID: {0} and Catalog Name: {1} with ForceUpdate:{2} and RunAsTransaction: {3}", catalogueDefinition.Catalog.id, catalogueDefinition.Catalog.name, catalogueDefinition.ForceUpdateWithNoCompare, catalogueDefinition.RunAsTransaction);
            // The original stored count is captured before records are added or removed, so the
            // final log shows the starting size.
            int addedRecCount = 0, notAddedRecCount = 0, totalDbRecCount = entrList[0].Records.Count;
            string notAddedSyncRecordsDetail = "", retValue = "";
            bool isRecordExist = false;
            Contract ContractForUpdation = null;
            // ToList forces the Select so every stored record is flagged Deleted. Records the sync
            // keeps clear the flag further down; this is how records missing from the external
            // source get removed.
            entrList[0].Records.Select(c => { c.Deleted = true; return c; }).ToList();
            Logger.WriteGeneralVerbose("DataManager - SyncCatalogue()", "In order to Remove the Records which are not Exist in External DB all records are initially set Deleted");
            foreach (Record rec in catalogueSyncData.Records)
            {
                bool forceUpdate = false;
                isRecordExist = true;

                //Get contract record using RecordKeyType Method , it will return list of contracts or single contract entrenemy or empty list
                List<Contract> ContractForUpdationList = GetContractsUsingRecordKeyTypes(catalogueDefinition, entrList, rec);

                //If contract list has more than zero records it means that contracts are on Database
                if (ContractForUpdationList != null && ContractForUpdationList.Count > 0)
                {
                    // When several contracts match, only the first one is compared and updated.
                    forceUpdate = checkComparisionUsingRecordCompareTypes(catalogueDefinition, rec, forceUpdate, ContractForUpdationList);
                    ContractForUpdation = ContractForUpdationList[0];
                    //remove Records which update data is current or more updated , we check this using ForceUpdateWithNoCompare and forceUpdate flags
                    if (!(catalogueDefinition.ForceUpdateWithNoCompare == true || forceUpdate == true))
                    {
                        entrList[0].Records.Remove(ContractForUpdation);
                        notAddedRecCount++;
                        notAddedSyncRecordsDetail = notAddedSyncRecordsDetail + ContractForUpdation.ID.ToString() + ",";
                    }
                }
                else //Record is new or last SystemId is also not found in Db then create a new contract for save data and add in collection for sync
                {
                    isRecordExist = false;
                    if (entrList[0].Records.Count > 0)
                    {
                        // A record with ID 0 in the first slot is used as the template for the new
                        // contract, so its field layout is reused. Otherwise a blank contract of
                        // this catalogue type is created, with status 1 and owned by the current
                        // user.
                        if (entrList[0].Records[0].ID == 0)
                        {
                            ContractForUpdation = entrList[0].Records[0];
                        }
                        else
                        {
                            ContractForUpdation = new Contract(organizationID: infoPipe.AppPrefs.OrganizationIdentifier, accessIdentifier: "", contractTypeID: Convert.ToInt64(catalogueDefinition.Catalog.id), statusID: 1, ownerID: Convert.ToInt64(infoPipe.User.ID), id: 0, userPrefs: null);
                        }
                    }
                    else
                    {
                        ContractForUpdation = new Contract(organizationID: infoPipe.AppPrefs.OrganizationIdentifier, accessIdentifier: "", contractTypeID: Convert.ToInt64(catalogueDefinition.Catalog.id), statusID: 1, ownerID: Convert.ToInt64(infoPipe.User.ID), id: 0, userPrefs: null);
                    }

                }
                //if record do not have forceUpdateWithNoCompare property true or forceUpdate with true value then we need to get new sync data and save it to existing data using recordKeyTypes
                if (isRecordExist == false || ((catalogueDefinition.ForceUpdateWithNoCompare == true && forceUpdate == false) || forceUpdate == true))
                {
                    string fieldIds = "Updated Field IDs: ";

                    ContractForUpdation.Deleted = false;
                    // Only the first field group is written. A field with no matching incoming
                    // item is set to null, not left as it was.
                    foreach (ContractField contractField in ContractForUpdation.ContractFieldGroups[0].ContractFields)
                    {
                        FieldItem fieldItem = rec.Fields.FirstOrDefault(fid => Convert.ToInt64(fid.id) == contractField.EntryId);
                        if (fieldItem != null)
                        {
                            // Strips CDATA markers that arrive inside the value text. For example
                            // "![CDATA[abc]]" becomes "abc".
                            contractField.FieldValue = Convert.ToString(fieldItem.Value).Replace("![CDATA[", "").Replace("]]", "");
                            fieldIds = fieldIds + fieldItem.id.ToString() + " ";
                        }
                        else
                        {
                            contractField.FieldValue = null;
                        }
                    }
                    Logger.WriteGeneralVerbose("DataManager - SyncCatalogue()", "Getting field Item for update according to SyncData and {0}", fieldIds);
                }
                else
                {
                    continue;
                }
                //if record is new then set some properties like New=true and entityTableId 
                if (isRecordExist == false)
                {
                    ContractForUpdation.New = true;
                    ContractForUpdation.ContractUsers = null;
                    long contractId = 0;
                    //Get Contract having min Id in collection then set new id for contract or default contract negative -1 because to avoid Duplicate Keys
                    Contract min = entrList[0].Records.OrderBy(t => t.ID).FirstOrDefault(t => t.ID <= 0);
                    contractId = min != null ? min.ID : Int32.MaxValue;
                    if (contractId < 0)
                    {
                        ContractForUpdation.ID = contractId = contractId - 1;
                    }
                    else if (contractId == 0)
                    {
                        ContractForUpdation.ID = contractId = -1;
                        addedRecCount++;
                    }
                    else
                    {
                        ContractForUpdation.ID = contractId = -1;
                    }
                    // addedRecCount only marks the reused template case for the current record. It
                    // is reset right away, so it is not a count of added records.
                    if (addedRecCount == 0)
                        entrList[0].Records.Add(ContractForUpdation);
                    else
                        addedRecCount = 0;
                }
            }
            Logger.WriteGeneralInformation("DataManager - SyncCatalogue()", "Deleted System IDs:{0} from collection of Catalogue Records which we don't want to send for saving/updation", notAddedSyncRecordsDetail);
            #region save method
            // In transaction mode the whole list is saved in one call, and a failure is logged and
            // returned as a message. Otherwise each record is saved on its own, and the non-empty
            // results are joined one per line.
            if (catalogueDefinition.RunAsTransaction == true)
            {
                try
                {
                    sysTablesManager.EntityRecordSave(entrList, infoPipe);
                    Logger.WriteGeneralInformation("DataManager - SyncCatalogue()", "Executed Sync Data process as RunAsTransaction in Catalog ID {0} and Name {1}", catalogueDefinition.Catalog.id, catalogueDefinition.Catalog.name);
                    retValue = "Sync Successfully Executed";
                }
                catch (Exception ex)
                {
                    Logger.WriteExceptionCritical("DataManager - SyncCatalogue()", ex, "errorMessagesByLanguages in Sync Data process in Catalog ID {0} and Name {1}", catalogueDefinition.Catalog.id, catalogueDefinition.Catalog.name);
                    retValue = "errorMessagesByLanguages" + ex;
                }
            }
            else
            {
                List<string> retList = new List<string>();
                foreach (Contract contr in entrList[0].Records)
                {
                    string ret = sysTablesManager.EntityRecordSave(contr, infoPipe);
                    if (ret != string.Empty)
                    {
                        retList.Add(ret);
                    }
                }
                if (retList.Count > 0)
                {
                    foreach (string ret2 in retList)
                    {
                        retValue = retValue + ret2 + Environment.NewLine;
                    }
                }
                Logger.WriteGeneralInformation("DataManager - SyncCatalogue()", "Executed Sync Data process with out Transaction {0}", retValue);

            }
            // The success summary is skipped when the return text carries the error marker set in
            // the transaction branch.
            if (!retValue.Contains("errorMessagesByLanguages"))
            {
                Logger.WriteGeneralInformation("DataManager - SyncCatalogue()", "Sync Process Executed for Catalog ID = {0} and Total Records Count for Sync = {1} Total Records Count already in DB = {2}  No. of Deleted Records From Actual Collection = {3} No of Records Sent for Save ={4}", catalogueDefinition.Catalog.id, catalogueSyncData.Records.Count, totalDbRecCount, notAddedRecCount, entrList[0].Records.Count);
            }
            return retValue;
            #endregion
        }

        /// <summary>
        /// Returns true when the stored contract looks older than the incoming record.
        /// DateFieldsContainer: any field whose UpdateDate differs from the record's date.
        /// FieldSystemID: any field whose numeric ExternalID is lower, for example 5 against 7.
        /// FieldsContainer: any field value that differs. When ForceUpdateWithNoCompare is set, the
        /// passed flag is returned unchanged.
        /// </summary>
        private bool checkComparisionUsingRecordCompareTypes(CatalogueDefinition catalogueDefinition, Record rec, bool forceUpdate, List<Contract> ContractForUpdation)
        {
            //check compare type if date then compare dates
            if (catalogueDefinition.ForceUpdateWithNoCompare == false)
            {
                if (catalogueDefinition.RecordCompareType == RecordCompareType.DateFieldsContainer)
                {
                    if (ContractForUpdation[0].ContractFieldGroups[0].ContractFields.Any(t => t.UpdateDate != Convert.ToDateTime(rec.UpdateDate)))
                    {
                        forceUpdate = true;
                    }
                }
                else if (catalogueDefinition.RecordCompareType == RecordCompareType.FieldSystemID)
                {
                    if (ContractForUpdation[0].ContractFieldGroups[0].ContractFields.Any(t => Convert.ToInt64(t.ExternalID) < Convert.ToInt64(rec.ExternalID)))
                    {
                        forceUpdate = true;
                    }
                }
                else if (catalogueDefinition.RecordCompareType == RecordCompareType.FieldsContainer)
                {
                    forceUpdate = checkComparisionwithoutRecordCompareTypes(catalogueDefinition, rec, forceUpdate, ContractForUpdation);
                }
            }
            return forceUpdate;
        }

        /// <summary>
        /// Returns null when no contract matches, and the caller then treats the record as new.
        /// FieldsContainer first needs every key field value to appear on some stored contract. It
        /// then returns every contract holding all of those values in their own key fields. The record must
        /// carry every key field, or the .Value lookup throws.
        /// </summary>
        private List<Contract> GetContractsUsingRecordKeyTypes(CatalogueDefinition catalogueDefinition, List<EntityRecordDtos> entrList, Record rec)
        {
            List<Contract> ContractForUpdationList = null;

            if (catalogueDefinition.RecordKeyType == RecordKeyType.FieldsContainer)
            {
                int countOfChkFieldIds = 0;
                string fldValues = string.Empty;
                Dictionary<long, string> keyValues = new Dictionary<long, string>();
                foreach (var ids in catalogueDefinition.RecordKeyFieldIDs)
                {
                    fldValues = rec.Fields.FirstOrDefault(fid => Convert.ToInt64(fid.id) == ids).Value;
                    keyValues[ids] = fldValues;
                    Logger.WriteGeneralVerbose("Catalog Records - GetContractsUsingRecordKeyTypes", "Getting field value from ID {0}", ids);
                    if (entrList[0].Records.Any(a => a.ContractFieldGroups.Any(cf => (cf.ContractFields.Any(x => x.FieldValue == (fldValues) && x.EntryId == ids)))))
                    {
                        countOfChkFieldIds++;
                        Logger.WriteGeneralVerbose("Catalog Records - GetContractsUsingRecordKeyTypes", "field value add in collection");
                    }
                }
                // If even one key value is missing from storage, no list is built and the record
                // counts as new.
                if (countOfChkFieldIds == catalogueDefinition.RecordKeyFieldIDs.Count)
                {
                    ContractForUpdationList = entrList[0].Records.Where(a => keyValues.All(key => a.ContractFieldGroups.Any(cf => cf.ContractFields.Any(x => x.EntryId == key.Key && x.FieldValue == key.Value)))).ToList();
                    Logger.WriteGeneralVerbose("Catalog Records - GetContractsUsingRecordKeyTypes", "Getting contract from Key Type FieldsContainer");
                }

            }
            else if (catalogueDefinition.RecordKeyType == RecordKeyType.FieldSystemID)
            {
                ContractForUpdationList = entrList[0].Records.Where(a => a.ContractFieldGroups.Any(cf => (cf.ContractFields.Any(x => x.ExternalID == rec.ExternalID)))).ToList();
                Logger.WriteGeneralVerbose("Catalog Records - GetContractsUsingRecordKeyTypes", "Getting contract from FieldExternalID");
            }
            return ContractForUpdationList;
        }

        /// <summary>
        /// Returns false only when every incoming field exists on the first stored contract with an
        /// equal value. A field the contract lacks counts as a difference. The incoming forceUpdate
        /// value is ignored.
        /// </summary>
        private bool checkComparisionwithoutRecordCompareTypes(CatalogueDefinition catalogueDefinition, Record rec, bool forceUpdate, List<Contract> ContractForUpdation)
        {
            int countOfFieldIds = rec.Fields.Count();
            int fldCountMatch = 0;
            foreach (var fld in rec.Fields)
            {
                ContractField cfld = ContractForUpdation[0].ContractFieldGroups[0].ContractFields.FirstOrDefault(t => t.EntryId == Convert.ToInt64(fld.id));
                if (cfld != null)
                {
                    if (cfld.FieldValue == fld.Value)
                    {
                        fldCountMatch++;
                    }
                }
            }
            if (countOfFieldIds == fldCountMatch)
            {
                return forceUpdate = false;
            }
            return forceUpdate = true;
        }

        internal bool CheckFieldGroupExistance(string ExternalId)
        {
            return sysTablesManager.CheckFieldGroupExistance(ExternalId);
        }
    }
}
