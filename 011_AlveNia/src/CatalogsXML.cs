/*
 * Moves a catalogue between the database and an XML-serializable form, in both directions. On
 * export, PrepareCatalogXMLData reads a stored catalogue by ID and fills a CatalogsXML with its
 * texts, selector field, first field group, default fields and, on request, its records through
 * GetCatalogRecordsInfo, writing external IDs beside internal ones. On import, the Get...ToSave
 * methods take a deserialized CatalogsXML and build DTO lists for the data layer: first the
 * catalogue entry, then its field group, selector, default fields and records. Each import step
 * after GetCatalogsToSave finds the catalogue again by its external ID, so it needs that catalogue
 * stored first. The classes at the end fix the XML element and attribute names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyleFen;
using System.Xml.Serialization;
using AlveNia.SystemTables;
using AlveNia;
using BelneVio;
using System.Data.SqlClient;

namespace AlveNia
{
    /// <summary>
    /// Root of the catalogue XML; XmlSerializer writes its public properties and fields, naming
    /// their elements after the members since these members carry no XML attributes.
    /// </summary>
    [Serializable]
    public class CatalogsXML
    {
        /// <summary>
        /// Fields the catalogue creates by default, each with its external ID so the importing side
        /// can resolve its own field ID.
        /// </summary>
        public List<CatalogFieldToCopy> DefaultEntityFields { get; set; }

        /// <summary>
        /// Filled on export only when PrepareCatalogXMLData is asked to include data; otherwise it
        /// stays the empty list made by the constructor.
        /// </summary>
        public List<CatalogRecordInfo> CatalogRecords { get; set; }

        /// <summary>
        /// Initialized here so Catalog is not null on a new instance, even when export finds no
        /// catalogue.
        /// </summary>
        public CatalogueInfo Catalog = new CatalogueInfo();

        /// <summary>
        /// Initialized for the same reason as Catalog; export replaces it with the catalogue's
        /// first field group.
        /// </summary>
        public FieldGroupInfo CatalogFieldGroup = new FieldGroupInfo();

        public CatalogsXML()
        {
            // Both lists start empty so the export path can call Add without null checks.
            DefaultEntityFields = new List<CatalogFieldToCopy>();
            CatalogRecords = new List<CatalogRecordInfo>();
        }
        /// <summary>
        /// PrepareCatalogXMLData method returns the catalog based in the Catalog ID recevied as Arguments.
        /// </summary>
        /// <param name="CatalogID">Pass the Catalog ID</param>
        /// <param name="IncludeData">Pass true if the records are required else false.</param>
        /// <param name="CultureID">Pass the Culture ID.</param>
        /// <returns>Returns an object which contains catalog information </returns>
        public static CatalogsXML PrepareCatalogXMLData(long CatalogID, bool IncludeData, string CultureID)
        {
            // A null result means no catalogue has this ID; the method then returns a CatalogsXML
            // holding only its default members.
            CyleFen.ContractType efCatalog = AlveNia.SystemTables.ContractType.GetEfContractTypeByID(CatalogID);
            CatalogsXML transformedXMLData = new CatalogsXML();
            if (efCatalog != null)
            {
                CatalogueInfo varCatalogInfo = new CatalogueInfo();
                varCatalogInfo.ID = efCatalog.ContractTypeID;
                varCatalogInfo.ExternalID = efCatalog.ExternalID;

                //Code for selector field ext ID starts
                if (efCatalog.SelectorFieldID.HasValue)
                {
                    // The selector field is exported by external ID as well as by internal ID,
                    // because import resolves it through the external ID in
                    // GetCatalogWithDefaultFields.
                    CyleFen.Field selectorField = AlveNia.SystemTables.Field.GetEfFieldByID(efCatalog.SelectorFieldID.Value);
                    if (selectorField != null)
                        varCatalogInfo.SelectorFieldExternalID = selectorField.ExternalID;
                }
                //Code for selector field ext ID ends

                varCatalogInfo.DisplayOrder = efCatalog.DisplayOrder == null ? (long?)null : (long?)efCatalog.DisplayOrder;
                varCatalogInfo.Inactive = efCatalog.Inactive;

                // The source's internal selector ID is kept too;
                // GetCatalogsDTOForSavingCatalogFields compares it with the IDs of the exported
                // group fields to find the selector.
                varCatalogInfo.SelectorFieldID = efCatalog.SelectorFieldID;

                // One CatalogTexts per language row; the culture ID is trimmed, and empty
                // descriptions become null so XmlSerializer leaves those elements out.
                foreach (var ctLNG in efCatalog.ContractTypesLNGs)
                {
                    CatalogTexts catalogText = new CatalogTexts();
                    catalogText.CultureID = ctLNG.CultureId.Trim();
                    catalogText.DescShort = !string.IsNullOrEmpty(ctLNG.DescShort) ? ctLNG.DescShort : null;
                    catalogText.DescLong = !string.IsNullOrEmpty(ctLNG.DescLong) ? ctLNG.DescLong : null;
                    varCatalogInfo.EntryTexts.Add(catalogText);
                }
                transformedXMLData.Catalog = varCatalogInfo;

                // First() throws InvalidOperationException when the catalogue has no field-group
                // map, so export needs at least one map; only the first group is exported.
                transformedXMLData.CatalogFieldGroup = FieldGroupsXML.GetFieldGroupInfo(efCatalog.FieldGroupsContractTypesMAPs.First().FieldGroup);

                if (efCatalog.ContractTypesFieldsToCreateDefaults != null)
                {
                    foreach (CyleFen.ContractTypesFieldsToCreateDefault defFields in efCatalog.ContractTypesFieldsToCreateDefaults)
                    {
                        // Each default field keeps its internal ID, external ID, editability and
                        // column number; GetCatalogWithDefaultFields ignores the internal ID and
                        // looks the field up by FieldExternalID.
                        CatalogFieldToCopy field = new CatalogFieldToCopy();
                        field.FieldID = defFields.FieldID;
                        field.FieldExternalID = defFields.Field.ExternalID;
                        field.IsEditable = defFields.Editable;
                        field.ColumnNumber = defFields.ColumnNumber;
                        transformedXMLData.DefaultEntityFields.Add(field);
                    }
                }

                // CultureID chooses the language used for list item names and currency names in
                // the records.
                if (IncludeData)
                {
                    transformedXMLData.CatalogRecords = GetCatalogRecordsInfo(efCatalog, CultureID);
                }
            }
            return transformedXMLData;
        }

        /// <summary>
        /// GetCatalogRecordsInfo method returns all records in a particular catalog
        /// </summary>
        /// <param name="efCatalog">Pass the catalog</param>
        /// <param name="CultureID">Pass the Culture ID.</param>
        /// <returns>Returns all records in a catalog.</returns>
        public static List<CatalogRecordInfo> GetCatalogRecordsInfo(CyleFen.ContractType efCatalog, string CultureID)
        {
            // Returned empty when the catalogue has no record collection or no records.
            List<CatalogRecordInfo> catalogRecords = new List<CatalogRecordInfo>();
            if (efCatalog.Contracts != null)
            {
                // Each stored record becomes one CatalogRecordInfo holding one CatalogRecordField
                // per stored field value.
                foreach (CyleFen.Contract loaded in efCatalog.Contracts.ToList())
                {
                    CatalogRecordInfo crInfo = new CatalogRecordInfo();
                    if (loaded.ContractFields != null)
                    {
                        foreach (CyleFen.ContractField contractField in loaded.ContractFields)
                        {
                            CatalogRecordField field = new CatalogRecordField();
                            field.FieldID = contractField.FieldID;
                            field.FieldExternalID = contractField.Field.ExternalID;
                            field.FieldType = contractField.Field.FieldType;
                            // For field types 1 and 2 an empty value becomes null and is left out
                            // of the XML; every other type keeps its value as stored, empty string
                            // included.
                            if ((field.FieldType == 1) || (field.FieldType == 2))
                                field.FieldValue = !string.IsNullOrEmpty(contractField.FieldValue) ? contractField.FieldValue : null;
                            else
                                field.FieldValue = contractField.FieldValue;
                            if (contractField.Field.FieldType == 10)
                            {
                                // List type field: the value holds the ID of the list item, not its external ID.
                                // Add the list item's external ID and its label.

                                if (!string.IsNullOrEmpty(contractField.FieldValue))
                                {
                                    // Convert.ToInt64 throws FormatException on a non-numeric
                                    // value, so a list field's value must be an item ID; an ID
                                    // with no matching item leaves ListItemExternalID and
                                    // ListItemName null.
                                    CyleFen.FieldListItem efListItem = AlveNia.SystemTables.FieldListItem.GetEfFieldListItemByID(Convert.ToInt64(contractField.FieldValue));
                                    if (efListItem != null)
                                    {
                                        field.ListItemExternalID = efListItem.ExternalID;
                                        // Any covers the case of no text in the requested culture,
                                        // and Single then throws if the item has more than one
                                        // text in it; stored culture IDs are trimmed before
                                        // comparing, CultureID is not.
                                        if (efListItem.FieldListItemsLNGs.Any(cul => cul.CultureId.Trim() == CultureID))
                                        {
                                            string listItemName = efListItem.FieldListItemsLNGs.Single(cul => cul.CultureId.Trim() == CultureID).DescShort;
                                            field.ListItemName = !string.IsNullOrEmpty(listItemName) ? listItemName : null;
                                        }
                                    }


                                }
                            }
                            // Currency field
                            else if (contractField.Field.FieldType == 14)
                            {
                                if (contractField.FieldCurrencyID.HasValue)
                                {
                                    // Currency data is written only for an ID above zero; the
                                    // record's Currency supplies the external ID and the name in
                                    // the requested culture, chosen as for list items.
                                    if (contractField.FieldCurrencyID > 0 && contractField.FieldCurrencyID.HasValue)
                                    {
                                        field.FieldCurrencyID = Convert.ToInt64(contractField.FieldCurrencyID);
                                        field.FieldCurrencyExternalID = contractField.Currency.ExternalID;
                                        if (contractField.Currency.CurrenciesLNGs.Any(cul => cul.CultureId.Trim() == CultureID))
                                        {
                                            string currencyName = contractField.Currency.CurrenciesLNGs.Single(cul => cul.CultureId.Trim() == CultureID).DescShort;
                                            field.FieldCurrencyName = !string.IsNullOrEmpty(currencyName) ? currencyName : null;
                                        }

                                    }
                                }

                            }
                            // Every field is added whatever its type; only list and currency
                            // fields get extra data.
                            crInfo.CatalogRecordFields.Add(field);
                        }
                    }
                    // An empty external ID becomes null; CatalogRecordID carries the source ID,
                    // which GetCatalogRecordsToSave does not read.
                    crInfo.ExternalID = !string.IsNullOrEmpty(loaded.ExternalID) ? loaded.ExternalID : null; 
                    crInfo.CatalogRecordID = loaded.ContractID;
                    catalogRecords.Add(crInfo);
                }

            }
            return catalogRecords;
        }
        
        /// <summary>
        /// ValidateCatalog method validates catalog not null and has External ID and Selector Field ID
        /// </summary>
        /// <param name="CatalogID">Pass the catalog</param>        
        /// <returns>Returns true if all are validated else false.</returns>
        public static bool ValidateCatalog(long CatalogID)
        {
            // Returns false only when no catalogue has the ID; a catalogue that is found either
            // passes or throws.
            bool result = true;
            CyleFen.ContractType efCatalog = AlveNia.SystemTables.ContractType.GetEfContractTypeByID(CatalogID);
            if (efCatalog != null)
            {
                // The external ID is checked before the selector: a catalogue with an external ID
                // but no selector throws ExceptionDataAdminExportCatalogWithoutSelectorFieldID,
                // one without an external ID throws ExceptionDataAdminExportCatalogWithoutExtID
                // whatever its selector.
                if (!string.IsNullOrEmpty(efCatalog.ExternalID))//if imported catalog is wiht ExternalID
                {
                    if (!efCatalog.SelectorFieldID.HasValue)
                    {
                        result = false;
                        throw new ExceptionDataAdminExportCatalogWithoutSelectorFieldID();
                    }
                    else
                        result = true;
                }
                else
                {
                    result = false;
                    throw new ExceptionDataAdminExportCatalogWithoutExtID();
                }
            }
            else
                result = false;
            return result;
        }

        /// <summary>
        /// GetCatalogsToSave method which collects catalog DTO from the transformed XML.
        /// </summary>
        /// <param name="transformedXMLData">The transformed XML data of a catalog.</param>
        /// <returns> Returns the catalog entries to save.</returns>
        public static List<BelneVio.SysTableEntryBaseOfBase> GetCatalogsToSave(
                                    CatalogsXML transformedXMLData)
        {
            // Stays empty when Catalog is null.
            List<BelneVio.SysTableEntryBaseOfBase> catalogDTOList = new List<BelneVio.SysTableEntryBaseOfBase>();
            if (transformedXMLData.Catalog != null)
            {
                // ID -1 with New true and Deleted false makes this an entry to insert; the
                // catalogue ID from the file is not used.
                EntitiesDto entityDto = new EntitiesDto()
                {
                    DisplayOrder=transformedXMLData.Catalog.DisplayOrder==null?(int?)null:(int?)transformedXMLData.Catalog.DisplayOrder,
                    ExternalID=transformedXMLData.Catalog.ExternalID,
                    Inactive=transformedXMLData.Catalog.Inactive,
                    ID = -1,
                    Deleted=false,
                    New=true
                };
                string descShort;
                string descLong;
                // Save catalog Entity Texts-description lang wise
                entityDto.EntryTexts = new List<BelneVio.SysTableEntryText>();
                entityDto.Languages = new List<string>();
                // Languages and EntryTexts grow in step, so the culture at index i of Languages
                // belongs to the text at index i of EntryTexts.
                foreach (CatalogTexts varcDesc in transformedXMLData.Catalog.EntryTexts)
                {
                    entityDto.Languages.Add(varcDesc.CultureID);
                    descShort = string.Empty;
                    descLong = string.Empty;
                    // Missing texts become string.Empty, not null, and literal CDATA markers are
                    // removed, so "<![CDATA[Red]]>" becomes "Red".
                    if (!string.IsNullOrEmpty(varcDesc.DescShort))
                    {
                        descShort = varcDesc.DescShort.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty);
                    }
                    if (!string.IsNullOrEmpty(varcDesc.DescLong))
                    {
                        descLong = varcDesc.DescLong.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty);
                    }
                    entityDto.EntryTexts.Add(new BelneVio.SysTableEntryText
                    {
                        DescShort = descShort,
                        DescLong = descLong
                    });
                }
                // The single DTO is wrapped in a list and cast to SysTableEntryBaseDto, the
                // element type GetListFromDto takes.
                catalogDTOList = AlveNia.SystemTables.ContractType.GetListFromDto(
                    new List<EntitiesDto>() { entityDto }.Cast<SysTableEntryBaseDto>().ToList(),
                    null, null);
            }

            return catalogDTOList;
        }

        /// <summary>
        /// Gets the catalog field group to save.
        /// </summary>
        /// <param name="transformedXMLData">The transformed XML data.</param>
        /// <returns>list of sysTrable, FieldGroupDtos in this case</returns>
        public static List<BelneVio.SysTableEntryBaseOfBase> GetCatalogFieldGroupToSave(
                                         CatalogsXML transformedXMLData)
        {
            // Stays empty unless the stored catalogue is found and its first field-group map has a
            // group.
            List<BelneVio.SysTableEntryBaseOfBase> fieldGroupDTOList = new List<BelneVio.SysTableEntryBaseOfBase>();

            // The lookup uses the external ID, not the file's catalogue ID, so it finds the
            // catalogue stored from the entry built by GetCatalogsToSave.
            CyleFen.ContractType efCatalog = AlveNia.SystemTables.ContractType.GetEfCatalogByExtID(transformedXMLData.Catalog.ExternalID);

            // Checking Count() before First() keeps First from throwing on a catalogue without a
            // group map.
            if (efCatalog != null && efCatalog.FieldGroupsContractTypesMAPs.Count() > 0 && efCatalog.FieldGroupsContractTypesMAPs.First().FieldGroup != null)
            {

                AlveNia.SystemTables.FieldGroup efDBFieldGroup = new AlveNia.SystemTables.FieldGroup(efCatalog.FieldGroupsContractTypesMAPs.First().FieldGroup);
                FieldGroupDto efFieldGroup = new FieldGroupDto(efDBFieldGroup);
                // The group the data layer made with a new catalogue (named as the catalogue) takes
                // the texts and external ID of the file's group, where the file gives them.
                if (transformedXMLData.CatalogFieldGroup.FieldGroupTexts?.Count > 0)
                {
                    efFieldGroup.ExternalID = transformedXMLData.CatalogFieldGroup.ExternalID;
                    efFieldGroup.Languages = transformedXMLData.CatalogFieldGroup.FieldGroupTexts.Select(t => t.CultureID).ToList();
                    efFieldGroup.EntryTexts = transformedXMLData.CatalogFieldGroup.FieldGroupTexts.Select(t => new SysTableEntryText() { DescShort = t.DescShort, DescLong = t.DescLong }).ToList();
                }
                // The file's group fields are added to the stored group's DTO; it is passed by
                // ref, so AddFieldsInGroup can change or replace efFieldGroup before it is
                // converted.
                FieldGroupsXML.AddFieldsInGroup(transformedXMLData.CatalogFieldGroup.Fields, ref efFieldGroup);
                fieldGroupDTOList = AlveNia.SystemTables.FieldGroup.GetListFromDto(new List<FieldGroupDto> { efFieldGroup });
            }

            return fieldGroupDTOList;
        }

        /// <summary>
        /// Gets the default catalog with fields copied by user.
        /// </summary>
        /// <param name="transformedXMLData">The transformed XML data.</param>
        /// <returns></returns>
        public static List<BelneVio.SysTableEntryBaseOfBase> GetCatalogWithDefaultFields(
                            CatalogsXML transformedXMLData)
        {
            // Stays empty unless exactly one catalogue has the file's external ID.
            List<BelneVio.SysTableEntryBaseOfBase> catalogToSave = new List<BelneVio.SysTableEntryBaseOfBase>();

            // Each default field takes its ContractTypeID from efCatalog, so with default fields
            // in the file this lookup must find the catalogue as well.
            CyleFen.ContractType efCatalog = 
                AlveNia.SystemTables.ContractType.GetEfCatalogByExtID(transformedXMLData.Catalog.ExternalID);

            var sysTableCatalog = ContractTypes.GetCatalogByExternalID(transformedXMLData.Catalog.ExternalID);

            // Zero or several catalogues with this external ID leave the result empty.
            if (sysTableCatalog.Entries.Count() == 1)
            {
                List<EntitiesDto> catalogsInList = 
                    EntitiesDto.CreateListFromSysTableEntryBase(sysTableCatalog.Entries);

                if(catalogsInList != null)
                {
                    // The stored entry becomes a DTO, and the file's default fields are appended
                    // to any default fields it already has.
                    EntitiesDto entityDto = catalogsInList.First();

                    if (entityDto.DefaultEntityFields == null)
                    {
                        // no default fields, create the list
                        entityDto.DefaultEntityFields = new List<ContractTypesFieldsToCreateDefaultDto>();
                    }
                    foreach (CatalogFieldToCopy defaultFields in transformedXMLData.DefaultEntityFields)
                    {
                        // Each default field becomes a new row to insert; FieldID is set only when
                        // the external ID resolves to a positive ID, otherwise it stays at its
                        // default.
                        ContractTypesFieldsToCreateDefaultDto efFieldDTO = new ContractTypesFieldsToCreateDefaultDto();
                        efFieldDTO.Deleted = false;
                        efFieldDTO.New = true;
                        efFieldDTO.ContractTypeID = efCatalog.ContractTypeID;
                        efFieldDTO.Editable = defaultFields.IsEditable;
                        
                        efFieldDTO.ColumnNumber = defaultFields.ColumnNumber;

                        long orgfieldID =
                            AlveNia.SystemTables.Field.GetFieldIDByExternalID(defaultFields.FieldExternalID);

                        if (orgfieldID > 0)
                            efFieldDTO.FieldID = orgfieldID;

                        entityDto.DefaultEntityFields.Add(efFieldDTO);
                    }

                    // The selector is resolved the same way, and only a positive result replaces
                    // SelectorField, so an unresolved selector keeps the stored value.
                    long selectorFieldID =
                            AlveNia.SystemTables.Field.GetFieldIDByExternalID(transformedXMLData.Catalog.SelectorFieldExternalID);

                    if(selectorFieldID > 0)
                        entityDto.SelectorField = selectorFieldID;

                    // RemoveAll drops every DTO with this external ID, entityDto itself included,
                    // and Add puts the changed DTO back, leaving one entry for the catalogue.
                    catalogsInList.RemoveAll(ct => ct.ExternalID == entityDto.ExternalID);
                     catalogsInList.Add(entityDto);

                    // Load the catalog basic data
                    catalogToSave =
                        AlveNia.SystemTables.ContractType.GetListFromDto(catalogsInList.Cast<SysTableEntryBaseDto>().ToList(), null, null);

                }
            }
            return catalogToSave;
        }

        /// <summary>
        /// Gets the catalogs DTO for saving catalog fields.
        /// </summary>
        /// <param name="transformedXMLData">The transformed XML data.</param>
        /// <returns></returns>
        public static List<EntitiesDto> GetCatalogsDTOForSavingCatalogFields(
                            CatalogsXML transformedXMLData)
        {
            // Returned empty unless exactly one catalogue has the file's external ID; only
            // SelectorField of that entry is changed.
            List<EntitiesDto> catalogList = new List<EntitiesDto>();
            var sysTableCatalog = ContractTypes.GetCatalogByExternalID(transformedXMLData.Catalog.ExternalID);
            if (sysTableCatalog.Entries.Count() == 1)
            {
                catalogList = EntitiesDto.CreateListFromSysTableEntryBase(sysTableCatalog.Entries);

                if (catalogList != null)
                {
                    EntitiesDto entityDto = catalogList.First();
                    // A selector among the fields to add is named by the temporary ID that
                    // FieldGroupsXML.AddFieldsInGroup gives it (-1 for the first field).
                    int selectorIndex = transformedXMLData.CatalogFieldGroup.Fields.FindIndex(fld => fld.ID == transformedXMLData.Catalog.SelectorFieldID);
                    // Both IDs compared come from the file; example: if the selector is the third
                    // field of CatalogFieldGroup.Fields (index 2), SelectorField becomes -1 - 2 =
                    // -3, and when it is not among them it becomes EmptyXrefFieldID.
                    entityDto.SelectorField = selectorIndex >= 0 ? -1 - selectorIndex : Constants.CatalogsConstants.EmptyXrefFieldID;
                }
            }

            return catalogList;
        }

        /// <summary>
        /// Gets the catalog records to save.
        /// </summary>
        /// <param name="transformedXMLData">The transformed XML data.</param>
        /// <returns></returns>
        public static EntityRecordDtos GetCatalogRecordsToSave(
                            CatalogsXML transformedXMLData, 
                            string CultureIdentifier, 
                            Guid OrganizationIdentifier, 
                            int UserID)
        {
            // First() throws when no catalogue has the external ID, so this step needs the
            // catalogue stored first.
            EntityRecordDtos EntityRecords = null;
            var sysTableCatalog = ContractTypes.GetCatalogByExternalID(transformedXMLData.Catalog.ExternalID);
            AlveNia.SystemTables.ContractType sysTableCatalogObj = sysTableCatalog.Entries.First();
            if (sysTableCatalogObj != null)
            {
                // The record set starts from the catalogue's stored records; RemoveAll drops those
                // with IDs of zero or less, so only stored records remain before the new ones are
                // added.
                EntityRecords = new EntityRecordDtos(sysTableCatalogObj, OrganizationIdentifier, UserID, true);
                EntityRecords.Records.RemoveAll(c => c.ID <= 0);

                if (transformedXMLData.CatalogRecords != null)
                {
                    // dcount gives each imported record its own negative ID: the first gets -1,
                    // the second -2, and so on, never clashing with the positive IDs of stored
                    // records.
                    long dcount=0;
                    foreach (CatalogRecordInfo record in transformedXMLData.CatalogRecords)
                    {
                        dcount--;
                        // Each new record belongs to the catalogue's stored ID; its external ID
                        // has CDATA markers removed, and an empty one becomes null.
                        Contract newRecord = new Contract(OrganizationIdentifier, "", Convert.ToInt64(
                                                          sysTableCatalogObj.ID), null, UserID, 0, null);
                        newRecord.ID = dcount;
                        newRecord.New = true;
                        newRecord.Deleted = false;
                        newRecord.Properties.ExternalID = !string.IsNullOrEmpty(record.ExternalID) ? record.ExternalID.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty) : null;
                        newRecord.ContractUsers.RemoveAt(0);
                        // Field values go only into the record's first field group.
                        if (newRecord.ContractFieldGroups.First() != null)
                        {
                            if (record.CatalogRecordFields != null)
                            {
                                foreach (CatalogRecordField field in record.CatalogRecordFields)
                                {
                                    // Fields whose external ID is unknown here are skipped; Single
                                    // below requires exactly one field with the resolved ID in the
                                    // first group and throws otherwise.
                                    if (ApplicationCachedData.CheckFieldExistance(field.FieldExternalID))
                                    {
                                        long orgFieldID =
                                            AlveNia.SystemTables.Field.GetFieldIDByExternalID(field.FieldExternalID);

                                        ContractField RecordField = newRecord.ContractFieldGroups.First().ContractFields.Single(fld => fld.EntryId == orgFieldID);
                                        if (RecordField != null)
                                        {
                                            // Empty values are skipped, so such a field keeps the
                                            // value the new record started with.
                                            if (!string.IsNullOrEmpty(field.FieldValue))
                                            {
                                                // Dates, single lists and currencies get their own
                                                // handling; every other type takes the value with
                                                // CDATA markers removed.
                                                if (field.FieldType == (byte)FieldTypes.Date)
                                                {
                                                    // The value is read as year, month and day at
                                                    // offsets 0, 4 and 6 and rewritten in the short date
                                                    // pattern "d" of CultureIdentifier; a value shorter
                                                    // than eight characters makes Substring throw.
                                                    DateTime d = new DateTime(Convert.ToInt32(field.FieldValue.Substring(0, 4)), Convert.ToInt32(field.FieldValue.Substring(4, 2)), Convert.ToInt32(field.FieldValue.Substring(6, 2)));
                                                    RecordField.FieldValue = d.ToString("d", System.Globalization.CultureInfo.CreateSpecificCulture(CultureIdentifier));
                                                }
                                                else if (field.FieldType == (byte)FieldTypes.ListSingle)
                                                {
                                                    // FieldOptionValues and FieldOptionIDs run in
                                                    // parallel: if ListItemName is at index 3 of the
                                                    // values, FieldOptionIDs[3] becomes the field value;
                                                    // an unmatched name, or a null one searched as "",
                                                    // leaves it unset.
                                                    int indexOfOption = RecordField.FieldOptionValues.IndexOf(field.ListItemName ?? "");
                                                    if (indexOfOption > -1)
                                                    {
                                                        string newFieldLovid = RecordField.FieldOptionIDs[indexOfOption];
                                                        RecordField.FieldValue = newFieldLovid;
                                                    }
                                                }
                                                else if (field.FieldType == (byte)FieldTypes.Currency)
                                                {
                                                    // The currency ID from the file is written as is,
                                                    // and the value is copied only when that ID is
                                                    // present.
                                                    if (field.FieldCurrencyID != null)
                                                    {
                                                        RecordField.FieldCurrencyID = field.FieldCurrencyID.Value;
                                                        RecordField.FieldValue = field.FieldValue;
                                                    }

                                                }
                                                else
                                                    if (field.FieldType != (byte)FieldTypes.ListSingle ||
                                                        field.FieldType != (byte)FieldTypes.Date ||
                                                        field.FieldType != (byte)FieldTypes.Currency)
                                                        RecordField.FieldValue = field.FieldValue.Replace("<![CDATA[", string.Empty).
                                                            Replace("]]>", string.Empty);

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Each record is added, even one whose fields were all skipped.
                        EntityRecords.Records.Add(newRecord);
                    }
                }
            }
            return EntityRecords;
        }
    }

    /// <summary>
    /// The ID is written as an attribute and the rest as child elements; XmlElement on EntryTexts
    /// writes repeated CatalogText elements with no wrapping element.
    /// </summary>
    [Serializable]
    public class CatalogueInfo
    {
        [XmlAttribute("ID")]
        public long ID { get; set; }

        [XmlElement("ExternalID")]
        public string ExternalID { get; set; }

        [XmlElement("DisplayOrder")]
        public long? DisplayOrder { get; set; }

        [XmlElement("Inactive")]
        public bool Inactive { get; set; }

        [XmlElement("SelectorFieldID")]
        public long? SelectorFieldID { get; set; }

        [XmlElement("SelectorFieldExternalID")]
        public string SelectorFieldExternalID { get; set; }

        [XmlElement("CatalogText")]
        public List<CatalogTexts> EntryTexts { get; set; }

        /// <summary>
        /// EntryTexts starts empty so export can Add texts directly.
        /// </summary>
        public CatalogueInfo()
        {
            EntryTexts = new List<CatalogTexts>();
        }
    }

    /// <summary>
    /// One default field of a catalogue, resolved on import by FieldExternalID.
    /// </summary>
    [Serializable]
    public class CatalogFieldToCopy
    {
        [XmlAttribute("FieldID")]
        public long FieldID { get; set; }

        [XmlElement("FieldExternalID")]
        public string FieldExternalID { get; set; }

        [XmlElement("IsEditable")]
        public bool IsEditable { get; set; }

        [XmlElement("ColumnNumber")]
        public int? ColumnNumber { get; set; }

    }

    /// <summary>
    /// One language's short and long description, with the culture ID written as the Culture
    /// attribute.
    /// </summary>
    [Serializable]
    public class CatalogTexts
    {
        [XmlAttribute("Culture")]
        public string CultureID { get; set; }

        [XmlElement("DescShort")]
        public string DescShort { get; set; }

        [XmlElement("DescLong")]
        public string DescLong { get; set; }
    }

    /// <summary>
    /// Fields are wrapped in a RecordFields element with one Field element each; CatalogRecordID
    /// has no attribute and is written under its own name.
    /// </summary>
    [Serializable]
    public class CatalogRecordInfo
    {
        [XmlArray("RecordFields")]
        [XmlArrayItem("Field")]
        public List<CatalogRecordField> CatalogRecordFields { get; set; }

        public long CatalogRecordID { get; set; }

        [XmlElement("RecordExternalID")]
        public string ExternalID { get; set; }

        public CatalogRecordInfo()
        {
            CatalogRecordFields = new List<CatalogRecordField>();
        }
    }

    /// <summary>
    /// One stored field value with its IDs and type; list fields also carry the item's external ID
    /// and name, currency fields the currency's ID, external ID and name, but import reads only
    /// ListItemName and FieldCurrencyID of these.
    /// </summary>
    public class CatalogRecordField
    {
        [XmlElement("CatalogFieldID")]
        public long FieldID { get; set; }

        [XmlElement("CatalogFieldExternalID")]
        public string FieldExternalID { get; set; }

        [XmlElement("FieldValue")]
        public string FieldValue { get; set; }

        [XmlElement("CatalogFieldType")]
        public byte FieldType { get; set; }

        [XmlElement("ListItemExternalID")]
        public string ListItemExternalID { get; set; }

        [XmlElement("ListItemName")]
        public string ListItemName { get; set; }

        [XmlElement("FieldCurrencyID")]
        public long? FieldCurrencyID { get; set; }

        [XmlElement("CurrencyExternalID")]
        public string FieldCurrencyExternalID { get; set; }

        [XmlElement("CurrencyName")]
        public string FieldCurrencyName { get; set; }
    }

}
