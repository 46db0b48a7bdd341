/*
 * Manages saving of preference records and of the two entity tables: catalogs (ContractType rows)
 * and catalog field groups (FieldGroup rows with their Field and list-item children).
 * SaveEntityTable needs an InfoPipe with a system-admin user and an entity table type, given
 * either in this call or loaded into entityTableData by an earlier one. It merges the incoming
 * entries into that cached table by ID and writes the whole collection through DataHandler. For
 * field groups it then copies the real field IDs from the database into the catalog DTOs and saves
 * those catalogs into contractTypesTableData. After either kind of save it refreshes application
 * caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TopContractsBLBase;
using AlveNia;
using BelneVio;
using BelneVio.Diagnostics;
using AlveNia.SystemTables;
using System.Text.RegularExpressions;
using CyviTo.Licence;

namespace AlbeRio
{
    public sealed partial class SysTableCommonManager
    {
        #region Public Methods

        /// <summary>
        /// Updates the cached UserInfo with the culture and contact fields from userPrefs and
        /// returns the value of UserInfo.Save(). UserInfo is loaded by userPrefs.ID only when it is
        /// still null; an instance already held is updated as it is. Other fields of userPrefs are
        /// not copied.
        /// </summary>
        public int SaveUserPrefs(User userPrefs)
        {
            // Get the user
            if (UserInfo == null)
            {
                // The ID is cast to int, and the two null arguments go to User.GetUserById as they
                // stand.
                UserInfo = User.GetUserById((int)userPrefs.ID, null, null);
            }

            //Set culture if it does not have
            if (!InfoPipe.AppLicense.AllowMultipleLanguages)
            {
                // Under a licence without multiple languages the user's own choice is ignored and
                // the application default culture is always stored.
                UserInfo.DefaultCultureIdentifier = InfoPipe.AppPrefs.DefaultCulture;
            }
            else
            {
                UserInfo.DefaultCultureIdentifier = userPrefs.DefaultCultureIdentifier;
            }

            // Update the contact info
            UserInfo.eMail1 = userPrefs.eMail1;
            UserInfo.eMail2 = userPrefs.eMail2;
            UserInfo.FirstName = userPrefs.FirstName;
            UserInfo.MiddleName = userPrefs.MiddleName;
            UserInfo.LastName = userPrefs.LastName;
            UserInfo.Phone1 = userPrefs.Phone1;
            UserInfo.Phone2 = userPrefs.Phone2;
            UserInfo.Title = userPrefs.Title;

            // The record is stamped with the organization identifier before Save, the same step
            // SaveEntityTable applies to its entries.
            addOrganizationIdentifierToRecords(UserInfo);

            // Save the user info
            return UserInfo.Save();
        }

        /// <summary>
        /// Saves the organization name, default culture and default currency. When the licence
        /// allows only one language and the default culture changes, it also rewrites every user's
        /// culture to match. The InfoPipe must be assigned first, because the licence check below
        /// reads it through this.InfoPipe.
        /// </summary>
        public void SaveAppPrefs(InfoPipe infoPipe, AppPrefsDto appPrefsDto)
        {
            this.InfoPipe = infoPipe;

            Logger.WriteGeneralInformation("SysTableCommonManager - SaveAppPrefs", "User {0}(#{1}) has requested to save AppPrefs. ", infoPipe.User.FullName, infoPipe.User.ID);
            //-- check whether default culture is changed
            bool defaultCultureChaged = false;
            // The comparison has to run before the new culture is written on the following lines.
            // Afterwards both values would be equal and the user update would never run.
            if (AppPrefs.DefaultCulture != appPrefsDto.DefaultCulture)
            {
                defaultCultureChaged = true;
            }

            AppPrefs.OrganizationName = appPrefsDto.OrganizationName;
            AppPrefs.DefaultCulture = appPrefsDto.DefaultCulture;
            AppPrefs.DefaultCurrencyId = appPrefsDto.DefaultCurrencyId;
            AppPrefs.Save();

            // Under a multi-language licence users keep their own cultures, so a changed default
            // is not pushed to them.
            if (!InfoPipe.AppLicense.AllowMultipleLanguages)
            {	
                if (defaultCultureChaged)
                {
                    // All user rows are loaded with system-admin rights and each is cast to User.
                    // The whole list is then saved through SaveTable with the new culture.
                    List<SysTableEntryBaseOfBase> listUser = this.GetSystemTableAsSysAdmin(SysTables.Users, InfoPipe, true, true);
                    foreach (AlveNia.SystemTables.User user in listUser)
                    {
                        user.DefaultCultureIdentifier = appPrefsDto.DefaultCulture;
                    }
                    SaveTable(infoPipe, listUser);		
                }
            }
        }

        /// <summary>
        /// Asks DataHandler whether a mapping of ItemID is in use, choosing the check by the
        /// MappingType string. ContractTypeID is used only for "FieldGroupContractTypeMapping".
        /// </summary>
        public bool CheckFieldsMappingWithContract(long ItemID, string MappingType, long ContractTypeID)
        {
            bool exist = false;

            // The match is exact and case-sensitive. A value other than the three listed falls
            // through with no check.
            switch (MappingType)
            {
                case "FieldMapping":
                    exist = DataHandler.CheckFieldMappingWithContract(ItemID);
                    break;

                case "FieldGroupMapping":
                    exist = DataHandler.CheckFieldGroupMappingWithContract(ItemID);
                    break;

                case "FieldGroupContractTypeMapping":
                    exist = DataHandler.CheckFieldGroupContractTypeMapping(ItemID, ContractTypeID);
                    break;
            }

            // False both when no mapping exists and when MappingType is not one of the known
            // strings.
            return exist;
        }

        /// <summary>
        /// Saves catalogs (EntityTables.Entities) or catalog field groups
        /// (EntityTables.EntityFields) and returns the record count that the DataHandler entity
        /// save reports. For field groups, that count comes only from the catalog save that runs
        /// when entityTableDto is supplied. Without it the method returns 0 and the catalog
        /// services are not refreshed.
        /// </summary>
        public int SaveEntityTable(InfoPipe InfoPipe,
                                    List<SysTableEntryBaseOfBase> EntriesToSave, List<EntitiesDto> entityTableDto = null, EntityTables? entityTableType = null)
        {
            Logger.WriteGeneralVerbose("SysTableCommonManager - SaveEntityTable",
                    "Process for saving catalogs/catalog-fields started...");

            // The field is assigned before the null checks, so a null InfoPipe is still stored on
            // the instance.
            this.InfoPipe = InfoPipe;

            // Each guard below passes its exception type to Utils.LogWarningAndThrowException.
            // They are checked in order: channel, user, admin rights, then entries.
            if (InfoPipe == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveEntityTable",
                        "InfoPipe is null",
                        typeof(ExceptionSecurityAdminIdentifyChannel), "Saving table");
            }

            if (InfoPipe.User == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveEntityTable",
                        "InfoPipe UserID is null",
                        typeof(ExceptionSecurityAdminIdentifyUser), "Saving table");
            }

            // Only system administrators may save entity tables. Callers that are not admins are
            // stopped here, before any data is touched.
            if (!InfoPipe.User.SysAdmin)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveEntityTable",
                        "No Sys Admin",
                        typeof(ExceptionSecurityAdminSaveUserNotSysAdmin), "System table: " + this.SystemTableType);
            }

            // Check entries
            if (EntriesToSave == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveEntityTable",
                        "EntriesToSave are missing",
                        typeof(ExceptionDataAdminSaveData));
            }

            // Check that it is correct call,
            // In this call or a prior call, you must have entityTableType
            if (!entityTableType.HasValue && entityTableData == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveEntityTable",
                    "Entity table type unknown",
                    typeof(ExceptionDataAdminSaveData));
            }

            // Get the proper entity table, if necessary.
            if (entityTableType.HasValue)
            {
                // The table is reloaded when the requested type differs from the loaded one or
                // when nothing is loaded yet. A repeated call with the same type reuses the cached
                // entityTableData, so earlier unsaved changes in it are kept.
                if (this.EntityTableType != entityTableType || this.entityTableData == null
                    || this.EntityTableType != entityTableType)
                {
                    this.GetEntityTable(entityTableType.Value, InfoPipe, true, true);
                }
            }

            // Clean the data for unnecessary information
            if (EntriesToSave.Any(ent => ent.New && ent.Deleted))
            {
                // An entry that is both new and deleted was never stored, so it is dropped instead
                // of being sent to the database.
                EntriesToSave.RemoveAll(ent => ent.New && ent.Deleted);
            }

            // Verify the equality of entries + languages (during the insertions process)
            addLanguagesToNewRecords(EntriesToSave);

            // Entries get their organization identifier here, before DataHandler is built with the
            // same identifier from AppPrefs.
            addOrganizationIdentifierToRecords(EntriesToSave);

            // The handler is scoped to the organization identifier taken from the application
            // preferences.
            DataHandler dh = new DataHandler(this.InfoPipe.AppPrefs.OrganizationIdentifier);

            Logger.WriteGeneralInformation("SysTableCommonManager - SaveEntityTable",
                    "User {0}(#{1}) has requested to save {2}. ",
                    InfoPipe.User.FullName, InfoPipe.User.ID,
                    EntityTableType.ToString());

            int newRecordsCreated = 0;
            int index = -1;
            int recordsAffected = 0;

            // The switch uses the EntityTableType property, which GetEntityTable sets or an
            // earlier call left set. Any other table type does nothing here and returns 0.
            switch (EntityTableType)
            {
                case EntityTables.Entities:
                    // Each entry is merged by ID. An entry with an ID that is already in the table
                    // replaces that row; anything else is appended and counted as new. Example:
                    // the table holds IDs 1 and 2, and the entries have ID 2 and no ID. Row 2 is
                    // replaced, the ID-less entry is appended, and newRecordsCreated ends at 1. An
                    // entry without an ID can match an ID-less row, but the HasValue test still
                    // sends it to Add.
                    foreach (ContractType entry in EntriesToSave.Cast<ContractType>())
                    {
                        // Request to save an existing catalog (or an existing catalog)
                        // with new or existing catalog fields

                        // Replace it in the table, if it exists to modify it
                        if ((index = ((ContractTypes)entityTableData).Entries
                                .FindIndex(delegate (ContractType ee)
                                    {
                                        return ee.ID == entry.ID;
                                    })) >= 0
                            && entry.ID.HasValue)
                        {
                            // Replace it
                            ((ContractTypes)entityTableData).Entries[index] = entry;
                            // Replaced rows skip the counter below, so only appended entries count
                            // as new.
                            continue;
                        }
                        else
                        // Add it if it doesn't
                        {
                            ((ContractTypes)entityTableData).Entries.Add(entry);
                        }

                        // Count the added record
                        newRecordsCreated++;
                    }

                    // Are there any deleted catalog?
                    foreach (ContractType ct in ((ContractTypes)entityTableData).Entries.Where(ct => ct.Deleted))
                    {
                        // The whole merged table is scanned, not just the incoming entries. Any
                        // catalog already marked deleted in the cache also has its records
                        // removed.
                        Logger.WriteGeneralVerbose("SysTableCommonManager - SaveEntityTable",
                                                    "Deleting Catalog with ID={0}",
                                                    ct.ID);
                        // Get all the catalog-records
                        List<long> crTemp = Contract.getContractsbyContractTypeID(Convert.ToInt64(ct.ID));

                        // Every record of the deleted catalog is deleted one by one through
                        // ContractManager before the catalog row itself is saved below.
                        foreach(long cr in crTemp)
                        {
                            Logger.WriteGeneralVerbose("SysTableCommonManager - SaveEntityTable",
                                                        "Deleting Catalog-Record with ID={0}",
                                                 cr);

                            ContractManager.DeleteCatalogRecord(cr, InfoPipe);
                        }
                    }

                    // Update in the DB
                    recordsAffected = dh.SaveEntities(((ContractTypes)entityTableData));

                    Logger.WriteGeneralVerbose("SysTableCommonManager - SaveEntityTable",
                                "Saving changes. {0} new records were created, and total of {1} records were affected in the DB.",
                                newRecordsCreated, recordsAffected);

                    // Update cache
                    ApplicationCachedData.reInitCacheData();
                    // Deleting a catalog invalidates more than catalog data, so in that case all
                    // cache ticks are bumped.
                    if (EntriesToSave.Any(ent => ent.Deleted))
                    {
                        ApplicationCachedData.UpdateAllCacheTicks();
                    }
                    // Catalog ticks are bumped when the database reported changes, or when new
                    // entries were sent even if the count came back zero.
                    if (recordsAffected > 0 || EntriesToSave.Any(ent => ent.New))
                    {
                        ApplicationCachedData.UpdateCatalogCacheTicks();
                    }
                    break;

                case EntityTables.EntityFields:
                    // Field groups use the same ID merge and new-record counting as the catalogs
                    // above.
                    foreach (FieldGroup entry in EntriesToSave.Cast<FieldGroup>())
                    {
                        // Request to save an existing catalog (or an existing catalog)
                        // with new or existing catalog fields

                        // Replace it in the table, if it exists to modify it
                        if ((index = ((FieldGroups)entityTableData).Entries
                                .FindIndex(delegate (FieldGroup ee)
                                    {
                                        return ee.ID == entry.ID;
                                    })) >= 0
                            && entry.ID.HasValue)
                        {
                            // Replace it
                            ((FieldGroups)entityTableData).Entries[index] = entry;
                            continue;
                        }
                        else
                        {
                            // Add it if it doesn't
                            ((FieldGroups)entityTableData).Entries.Add(entry);
                        }

                        // Count the added record
                        newRecordsCreated++;
                    }

                    // Validate that every catalog with fields has a selector field.
                    if (entityTableDto != null)
                    {
                        foreach (var entry in entityTableDto)
                        {
                            // For each catalog DTO, the field group mapped to that catalog is
                            // looked up in the merged table. The selector check applies only when
                            // that group has at least one field.
                            if (((FieldGroups)entityTableData).Entries
                                .SingleOrDefault(fg => fg.ID == DataHandler.GetFieldGroupIDMappedToCatalog(entry.ID.Value)).GroupFields.Entries.Count > 0)
                            {
                                // Both the empty cross-reference constant and 0 mean no selector.
                                // The exception fires before any field is written, so nothing is
                                // saved.
                                if (entry.SelectorField == Constants.CatalogsConstants.EmptyXrefFieldID || entry.SelectorField == 0L)
                                {
                                    // The catalog name in the message is its only text when there
                                    // is one. Otherwise it is the text at the position of the
                                    // caller's culture in the entry's Languages list.
                                    throw new ExceptionDataAdminSaveCatalogWithoutSelectorField(string.Format("Cannot save catalogue named \"{0}\" without any selector field.",
                                entry.EntryTexts.Count == 1 ? entry.EntryTexts.First().DescShort : entry.EntryTexts[entry.Languages.IndexOf(InfoPipe.CultureIdentifier)].DescShort));
                                }
                            }
                        }
                    }

                    // Save the fields. Remove deleted entries first.
                    foreach (FieldGroup fldGrp in ((FieldGroups)entityTableData).Entries)
                    {
                        // Clean the Entity Fields before saving any information

                        // CatalogFields (New+Deleted=delete)
                        if (fldGrp.GroupFields.Entries.Any(ent => ent.New && ent.Deleted))
                        {
                            // Fields that are new and deleted are dropped, the same rule as for
                            // top-level entries.
                            fldGrp.GroupFields.Entries.RemoveAll(ent => ent.New && ent.Deleted);
                        }

                        // Update Entries Text
                        addLanguagesToNewRecords(fldGrp.GroupFields.Entries.Cast<SysTableEntryBaseOfBase>().ToList());
                        
                        // Inside each field, list items that are both new and deleted are dropped
                        // too. Fields without a list are skipped.
                        foreach (Field fl in fldGrp.GroupFields.Entries)
                        {
                            // Fields list in the CatalogField  (New+Deleted=delete)
                            if (fl.FieldListItems != null)
                            {
                                if (fl.FieldListItems.Entries.Any(ent => ent.New && ent.Deleted))
                                {
                                    fl.FieldListItems.Entries.RemoveAll(ent => ent.New && ent.Deleted);
                                }
                            }
                        }

                        // ToList takes a snapshot of the deleted fields first. Each one is then
                        // removed from the collection of default entity fields.
                        foreach (Field fld in fldGrp.GroupFields.Entries.Where(fldDel => fldDel.Deleted).ToList())
                        {
                            Logger.WriteGeneralVerbose("SysTableCommonManager - SaveEntityTable", "Removing default Entity Field #{0}", fld.ID);
                            ContractTypesFieldsToCreateDefault.RemoveDefaultEntityFieldByFieldID(Convert.ToInt64(fld.ID));
                        }
                    }
                    
                    // Update in the DB
                    // The stored procedures will take care of the translation of
                    // temporal IDs into positive IDs for Entity Fields and Entity Field Lists
                    // new with no ID.
                    Dictionary<int, long> fldIdMap = new Dictionary<int, long>();

                    // fldIdMap is filled by the save with pairs of temporary int field ID and the
                    // real long ID from the database. The audit flag comes from the licence, and
                    // the acting user's ID is passed as int.
                    int fieldsAffected = dh.SaveFields(
                                                    (FieldGroups)entityTableData, this.InfoPipe.AppLicense.AllowChangeAuditing,
                                                    (int)InfoPipe.User.ID, true, ref fldIdMap);

                    Logger.WriteGeneralVerbose("SysTableCommonManager - SaveEntityTable", "Saved Fields of catalog in DB. {0} new fields were found, and {1} rows were affected.",
                        newRecordsCreated, fieldsAffected);

                    // Create entity records in all the catalogs that the records need.
                    dh.AddEntityRecordsForNewEntityFields();

                    // Save the new records in the to-be-created-on-demand default entity fields collection of the catalog
                    // And replace temporal IDs with real IDs in every member that requires so
                    if (entityTableDto != null)
                    {
                        // Temporary field IDs in the DTOs are swapped for real ones. Example: if
                        // fldIdMap holds -1 → 57, then a default entity field with FieldID -1 and
                        // a SelectorField of -1 both become 57. This must happen before the DTOs
                        // are converted and saved, or the catalogs would point at IDs that do not
                        // exist.
                        foreach( EntitiesDto ds in entityTableDto)
                        {
                            foreach(KeyValuePair<int, long> kvp in fldIdMap)
                            {
                                foreach(ContractTypesFieldsToCreateDefaultDto cfd in ds.DefaultEntityFields)
                                {
                                    if(cfd.FieldID == kvp.Key)
                                    {
                                        cfd.FieldID = kvp.Value;
                                    }
                                }

                                if(ds.SelectorField == kvp.Key)
                                {
                                    ds.SelectorField = kvp.Value;
                                }
                            }
                        }

                        // The remapped DTOs are turned into ContractType objects. They then get
                        // the same language and organization preparation as the entries saved at
                        // the top of this method.
                        List<SysTableEntryBaseDto> entriesToSave = entityTableDto.Cast<SysTableEntryBaseDto>().ToList();

                        // Get the entities as a data object, to access the collection of default entity fields
                        List<SysTableEntryBaseOfBase> entitiesAsObjects = ContractType.GetListFromDto(entriesToSave);                        
                        
                        // Verify the equality of entries + languages (during the insertions process)
                        addLanguagesToNewRecords(entitiesAsObjects);
                        addOrganizationIdentifierToRecords(entitiesAsObjects);

                        // These catalogs are merged into contractTypesTableData, not into
                        // entityTableData. Unlike the merge above, nothing is counted.
                        foreach (ContractType entry in entitiesAsObjects.Cast<ContractType>())
                        {
                            // Request to save an existing catalog (or an existing catalog)
                            // with new or existing catalog fields

                            // Replace it in the table, if it exists to modify it
                            if ((index = ((ContractTypes)contractTypesTableData).Entries
                                 .FindIndex(delegate (ContractType ee)
                                     {
                                         return ee.ID == entry.ID;
                                     })) >= 0)
                            {
                                // Replace it
                                if (entry.ID.HasValue)
                                {
                                    ((ContractTypes)contractTypesTableData).Entries[index] = entry;
                                    // An ID-less entry that matches an ID-less row falls through
                                    // to Add rather than replacing it.
                                    continue;
                                }
                            }

                            // Add as new
                            ((ContractTypes)contractTypesTableData).Entries.Add(entry);
                        }

                        // Save the collection
                        recordsAffected = dh.SaveEntities((ContractTypes)contractTypesTableData);
                    }

                    // Runs with contractTypesTableData even when no DTOs were supplied.
                    dh.CreateFieldsCopiedFromCatalogTypeField(((ContractTypes)contractTypesTableData));

                    // Also, remove all divider controls between fields, unnecessary at this point
                    Field.RemoveEntityFieldsDividerIfAny();

                    // Update cache
                    ApplicationCachedData.reInitCacheData();

                    break;
            }

            // Update cache
            if (recordsAffected > 0)
            {
                // This refresh runs only when recordsAffected is positive. In the field-group case
                // that means only when the catalog save from the DTOs changed rows.
                CatalogService cataService = new CatalogService();
                cataService.RefreshAllCache();

                FieldGroupsOfCatalogsService fieldGroupService = new FieldGroupsOfCatalogsService();
                CultureService cultureService = new CultureService();
                fieldGroupService.RefreshCache(cultureService.CurrentCultureID);
                new CatalogItemTypeService().RefreshCache(cultureService.CurrentCultureID);
            }

            // This is the catalog save count only; the field save count is logged but not added.
            return recordsAffected;
        }

        /// <summary>
        /// This method transforms the formula of link-type fields to contain
        /// field names that might change in the future and not IDs (which are
        /// immutable). Modification is done on the object passed as parameter
        /// by reference.
        /// </summary>
        /// <param name="fieldGroups">Catalog field groups structure that contains the
        /// set of fields for each catalog field group.</param>
        public void TransformCalcFieldFormula(ref FieldGroups fieldGroups, string CultureIdentifier)
        {
            // Null groups and groups without a GroupFields collection are skipped. Only fields of
            // the two calculated types have their formulas rewritten.
            foreach (FieldGroup fg in fieldGroups.Entries)
            {
                if (fg != null && fg.GroupFields != null)
                {
                    foreach (Field fld in fg.GroupFields.Entries.Where(fld => fld.FieldType == (short)FieldTypes.CalculatedRealNumber
                                                                            || fld.FieldType == (short)FieldTypes.CalculatedDate))
                    {
                        // Transform the formula only if it has content
                        string tempFormula = fld.Formula;

                        // Lazily matches from a "{" up to the nearest "}}}", which takes in one
                        // reference with its prefix, such as "{Parent{Group{Field.5}}}".
                        Regex regexExp = new Regex(Regex.Escape("{") + "(.*?)" + Regex.Escape("}}}"));

                        if (!string.IsNullOrEmpty(tempFormula))
                        {
                            string formulaTransformed = tempFormula;

                            MatchCollection matches = regexExp.Matches(tempFormula);

                            foreach (Match m in matches)
                            {
                                string occurrence = m.ToString();
                                
                                string newOccurrence = string.Empty;
                                string fieldDescriptor = string.Empty;
                                string tempFieldId = string.Empty;

                                // The prefix is stripped to leave the ID text. Every match has to
                                // carry one of these four prefixes followed by a numeric ID,
                                // because an empty or non-numeric remainder makes long.Parse throw
                                // FormatException.
                                if (occurrence.Contains("{{{Field."))
                                {
                                    tempFieldId = occurrence.Replace("{{{Field.", string.Empty);
                                }
                                else if (occurrence.Contains("{{Group{Field."))
                                {
                                    tempFieldId = occurrence.Replace("{{Group{Field.", string.Empty);
                                }
                                else if (occurrence.Contains("{Parent{Group{Field."))
                                {
                                    tempFieldId = occurrence.Replace("{Parent{Group{Field.", string.Empty);
                                }
                                else if (occurrence.Contains("{Children{Group{Field."))
                                {
                                    tempFieldId = occurrence.Replace("{Children{Group{Field.", string.Empty);
                                }


                                // After the closing braces are removed, the text is either "id" or
                                // "a.b"; in the second case the part after the dot is used.
                                tempFieldId = tempFieldId.Replace("}}}", string.Empty);

                                long fldId = 0;

                                // field id format fieldID.structureID
                                if (tempFieldId.Contains('.'))
                                {
                                    // Example: "3.12" splits into "3" and "12", and 12 is the
                                    // field ID that gets looked up.
                                    string[] tempIds = tempFieldId.Split('.');

                                    fldId = long.Parse(tempIds[1]);
                                }
                                else
                                {
                                    fldId = long.Parse(tempFieldId);
                                }
                                
                                // Positive IDs are looked up by name in the given culture. Zero or
                                // negative IDs keep an empty descriptor, so "{{{Field.-3}}}"
                                // becomes "{g.-3.}".
                                if (fldId > 0)
                                {
                                    // Register in the new occurrence the field id, and not in a temporal way, where
                                    // the ids will begin counting in -1 again
                                    fieldDescriptor = new ContractField().getNameOfField(fldId, CultureIdentifier);
                                }

                                // The prefixes map as follows: {{{Field. → {g., {{Group{Field. →
                                // {t., {Parent{Group{Field. → {p., and {Children{Group{Field. →
                                // {c.. The closing braces become "." plus the field name plus "}".
                                // Example: "{{{Field.12}}}" with name "Amount" becomes
                                // "{g.12.Amount}".
                                if (occurrence.Contains("{{{Field."))
                                {
                                    newOccurrence = occurrence.Replace("{{{Field.", "{g.").Replace("}}}", "." + fieldDescriptor + "}");
                                }
                            
                                else if (occurrence.Contains("{{Group{Field."))
                                {
                                    newOccurrence = occurrence.Replace("{{Group{Field.", "{t.").Replace("}}}", "." + fieldDescriptor + "}");
                                }
                                else if (occurrence.Contains("{Parent{Group{Field."))
                                {
                                    newOccurrence = occurrence.Replace("{Parent{Group{Field.", "{p.").Replace("}}}", "." + fieldDescriptor + "}");
                                }
                                else if (occurrence.Contains("{Children{Group{Field."))
                                {
                                    newOccurrence = occurrence.Replace("{Children{Group{Field.", "{c.").Replace("}}}", "." + fieldDescriptor + "}");
                                }

                                // String.Replace rewrites every identical copy of the reference at
                                // once. Later matches of the same text then find nothing left to
                                // replace.
                                formulaTransformed = formulaTransformed.Replace(occurrence, newOccurrence);
                            }
                            // Re-set the new formula field value
                            fld.Formula = formulaTransformed;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Passes the field ID and culture straight through to DataHandler and returns its list
        /// unchanged.
        /// </summary>
        public static List<EntityRecordValues> GetSelectorFieldValues(long FieldId, string cultureId)
        {
            return DataHandler.GetSelectorFieldValues(FieldId, cultureId);
        }
        #endregion Public Methods
    }
}
