/*
 * Imports contract types, field groups and catalogs from XML text, and catalogs also from an Excel
 * workbook or from a CatalogsXML object the caller has already built. Each XML import follows one
 * path: the text is parsed, written to a temporary file under the storage manager's temp gallery
 * path and deserialized with XmlSerializer. It is then validated, and only a Valid result lets it
 * become save lists for SysTableCommonManager. Most validation failures surface as specific import
 * exceptions rather than as return values. Catalog imports save the catalog entity first, look it
 * up again by external ID, and only then save its fields, default fields and optional records.
 */
namespace AlbeRio
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Transactions;
    using System.Xml;
    using System.Xml.Serialization;
    using System.IO;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml;
    using AlveNia;
    using AlveNia.SystemTables;
    using TopContractsBLBase;
    using BelneVio;
    using TopContractsStorage;
    using JalbeLioBackend.Utility;
    using ClosedXML.Excel;
    using DocumentFormat.OpenXml.Spreadsheet;
    using Newtonsoft.Json;
    using System.Text.RegularExpressions;
    using CyviTo.Licence;
    using System.Text;

    /// <summary>
    /// Has no fields. Each method creates the services and managers it uses, so calls share no
    /// state beyond the database, the application cache and the temp gallery folder.
    /// </summary>
    public class DataImportManager
    {
        /// <summary>
        /// Deserializes the text through the temp-file round trip and then runs the data validation
        /// on it. Malformed XML makes XDocument.Parse throw, so the caller gets an exception, not
        /// an Invalid result.
        /// </summary>
        public XMLImportValidationResult ValidateContractTypeXML(string XmlText)
        {
            ContractTypesXML transformedXMLData = GetContractTypeFromXML(XmlText);
            return ValidateContractTypeXMLData(transformedXMLData);
        }

        public XMLImportValidationResult ValidateContractTypeXMLData(ContractTypesXML transformedXMLData)
        {
            // Starts as Invalid, so a null document or one without a ContractType element returns
            // Invalid without reaching any further check.
            XMLImportValidationResult importValidationResult = XMLImportValidationResult.Invalid;

            if ((transformedXMLData != null) && (transformedXMLData.ContractType != null))
            {
                // This call either throws for a missing external ID or returns true; a false
                // result would keep the Invalid outcome through the else branch.
                bool externalIDsExistence = ValidateExternalIDsInXML(transformedXMLData);

                if (externalIDsExistence)
                {
                    // Existing contract types are looked up among the item type and category
                    // models, compared by external ID only.
                    List<AlveNia.Models.ItemTypeModels.ItemTypeViewModel> items = new ItemTypeService().GetItemTypeAndCategoryModels();

                    // The comparison is an exact, case-sensitive string match, so "CT-1" and
                    // "ct-1" count as different contract types.
                    if (!items.Any(x => x.ExternalID == transformedXMLData.ContractType.ExternalID))
                    {
                        importValidationResult = XMLImportValidationResult.Valid;
                    }
                    else // Contract type with the same Exernal ID already exist in the system
                    {
                        // The exception thrown next is what reports the duplicate to callers.
                        // ImportContractType therefore stops before saving anything when the
                        // external ID is taken.
                        importValidationResult = XMLImportValidationResult.DataAlreadyExist;
                        throw new ExceptionDataAdminImportContractTypeWithExtIDExist();
                    }
                }
                else
                {
                    importValidationResult = XMLImportValidationResult.Invalid;
                }
            }
            return importValidationResult;
        }

        /// <summary>
        /// Checks only the contract type's own external ID and returns true unless it throws. The
        /// caller must already have checked that ContractType is not null, because it is
        /// dereferenced here.
        /// </summary>
        public bool ValidateExternalIDsInXML(ContractTypesXML transformedXMLData)
        {
            if (string.IsNullOrEmpty(transformedXMLData.ContractType.ExternalID))
            {
                throw new ExceptionDataAdminImportContractTypeWithoutExtID();
            }

            return true;
        }

        /// <summary>
        /// Returns 0 when validation does not give Valid; otherwise it returns what SaveTable
        /// returns. The text is deserialized once and passed to the data overload, so it is not
        /// parsed twice. Validation exceptions propagate, so nothing is saved on a missing or
        /// duplicate external ID.
        /// </summary>
        public int ImportContractType(InfoPipe InfoPipe, string XmlText)
        {
            int returnValue = 0;
            ContractTypesXML transformedXMLData = GetContractTypeFromXML(XmlText);

            if ((ValidateContractTypeXMLData(transformedXMLData) == XMLImportValidationResult.Valid) && (transformedXMLData != null))
            {
                // Converts the deserialized contract type into the row list that SaveTable expects
                // for SysTables.ContractTypes.
                var saveList = ContractTypesXML.GetContractTypesToSave(transformedXMLData);
                SysTableCommonManager tableManager = new SysTableCommonManager();
                returnValue = tableManager.SaveTable(InfoPipe, saveList, SysTables.ContractTypes);
            }

            return returnValue;
        }

        /// <summary>
        /// FileName is relative to the storage manager's TempGalleryFilePath; the file is read as
        /// text and deserialized as a ContractTypesXML root.
        /// </summary>
        public ContractTypesXML TransformContractTypeXML(string FileName)
        {
            //Read XML
            StorageManager sManager = new StorageManager();
            XmlSerializer ser = new XmlSerializer(typeof(ContractTypesXML));
            TextReader textReader = new StreamReader(Path.Combine(sManager.TempGalleryFilePath, FileName));
            object obj = ser.Deserialize(textReader);
            ContractTypesXML returnValue = (ContractTypesXML)obj;
            textReader.Close();

            return returnValue;
        }

        /// <summary>
        /// XDocument.Parse rejects text that is not well formed before anything touches the disk.
        /// The document is saved under "Temp" plus a new GUID in the temp gallery folder,
        /// deserialized from there, and the file is deleted. The GUID gives each call its own file
        /// name, so concurrent imports do not overwrite each other's files.
        /// </summary>
        public ContractTypesXML GetContractTypeFromXML(string XmlText)
        {
            System.Xml.Linq.XDocument xDoc = System.Xml.Linq.XDocument.Parse(XmlText);
            StorageManager sManager = new StorageManager();

            string tempFileName = "Temp" + System.Guid.NewGuid();
            // File.Create leaves the stream open with no sharing. Disposing it at once releases
            // the handle so xDoc.Save can write to the same path; otherwise the save would fail
            // with the file in use.
            File.Create(Path.Combine(sManager.TempGalleryFilePath, tempFileName)).Dispose();
            xDoc.Save(Path.Combine(sManager.TempGalleryFilePath, tempFileName));

            ContractTypesXML returnValue = TransformContractTypeXML(tempFileName);

            // Deletion runs only after deserialization returned, and the deserialized object no
            // longer depends on the file.
            File.Delete(Path.Combine(sManager.TempGalleryFilePath, tempFileName));
            return returnValue;
        }

        /// <summary>
        /// Builds a display label "short name (external ID)" from the first text entry, whatever
        /// its culture. For example, DescShort "&lt;![CDATA[Lease]]&gt;" with ExternalID "CT-1"
        /// gives "Lease (CT-1)". With no text entries the result is an empty string.
        /// </summary>
        public string GetContractTypeNameFromXML(string XmlText)
        {
            string returnValue = string.Empty;
            ContractTypesXML transformedXMLData = GetContractTypeFromXML(XmlText);

            if (transformedXMLData.ContractType.ContractTypeTexts.Count() > 0)
            {
                // The CDATA markers are removed as plain substrings, so they are dropped wherever
                // they appear inside the short name.
                returnValue = string.Format("{0} ({1})", transformedXMLData.ContractType.ContractTypeTexts.First().DescShort.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty), transformedXMLData.ContractType.ExternalID);
            }

            return returnValue;
        }

        /// <summary>
        /// Field group counterpart of ValidateContractTypeXML: the same temp-file deserialization
        /// followed by the data validation.
        /// </summary>
        public XMLImportValidationResult ValidateFieldGroupXML(string XmlText)
        {
            FieldGroupsXML transformedXMLData = GetFieldGroupFromXML(XmlText);
            return ValidateFieldGroupXMLData(transformedXMLData);
        }

        /// <summary>
        /// Checks run in a fixed order: external IDs present, then referenced data existing, then
        /// no clash with existing data. Each later step assumes the earlier ones passed. A failing
        /// step maps to Invalid, RequiredDataNotExists or DataAlreadyExist, though most failures
        /// inside these helpers are thrown as exceptions instead.
        /// </summary>
        public XMLImportValidationResult ValidateFieldGroupXMLData(FieldGroupsXML transformedXMLData)
        {
            XMLImportValidationResult importValidationResult = XMLImportValidationResult.Invalid;

            if ((transformedXMLData != null) && (transformedXMLData.FieldGroup != null))
            {
                bool externalIDsExistence = ValidateExternalIDsInXML(transformedXMLData);

                if (externalIDsExistence)
                {
                    // Mapped contract types, roles, linked catalogs and formula references must
                    // already exist before a group that points at them can be imported.
                    bool requiredDataExistance = CheckRequiredDataExistance(transformedXMLData);

                    if (requiredDataExistance)
                    {
                        // CheckGroupDataExistance throws on a clash, so a normal return here is
                        // false and leads to Valid.
                        bool exists = CheckGroupDataExistance(transformedXMLData);

                        if (!exists)
                        {
                            importValidationResult = XMLImportValidationResult.Valid;
                        }
                        else
                        {
                            importValidationResult = XMLImportValidationResult.DataAlreadyExist;
                        }
                    }
                    else
                    {
                        importValidationResult = XMLImportValidationResult.RequiredDataNotExists;
                    }
                }
                else
                {
                    importValidationResult = XMLImportValidationResult.Invalid;
                }
            }
            return importValidationResult;
        }

        /// <summary>
        /// Throws on the first missing external ID, checking in this order: the group, mapped
        /// contract types, mapped roles, fields, list items of ListSingle fields and linked
        /// catalogs of EntityLink fields. If nothing is missing, it returns true.
        /// </summary>
        public bool ValidateExternalIDsInXML(FieldGroupsXML transformedXMLData)
        {
            bool IsFieldGroupExternalIDExists = true;
            IsFieldGroupExternalIDExists = !string.IsNullOrEmpty(transformedXMLData.FieldGroup.ExternalID);

            if (!IsFieldGroupExternalIDExists)
            {
                throw new ExceptionDataAdminImportFieldGroupWithoutExtID();
            }

            // Mappings are only inspected for a restricted group. A group visible to all contract
            // types passes even if its mapped entries lack external IDs.
            if (IsFieldGroupExternalIDExists && !transformedXMLData.FieldGroup.VisibleToAllContractTypes && transformedXMLData.FieldGroup.MappedContractTypes.Count() > 0)
            {
                if (transformedXMLData.FieldGroup.MappedContractTypes.Any(ct => ((ct.ExternalID == null) || (ct.ExternalID == ""))))
                {
                    IsFieldGroupExternalIDExists = false;
                    throw new ExceptionDataAdminImportMappedContractTypeWithoutExtID();
                }
            }

            // Roles follow the same rule: with VisibleToAllRoles set, mapped roles are not
            // checked.
            if (IsFieldGroupExternalIDExists && !transformedXMLData.FieldGroup.VisibleToAllRoles && transformedXMLData.FieldGroup.MappedRoles.Count() > 0)
            {
                if (transformedXMLData.FieldGroup.MappedRoles.Any(role => ((role.ExternalID == null) || (role.ExternalID == ""))))
                {
                    IsFieldGroupExternalIDExists = false;
                    throw new ExceptionDataAdminImportMappedRoleWithoutExtID();
                }
            }

            if (IsFieldGroupExternalIDExists && (transformedXMLData.FieldGroup.Fields != null))
            {
                // Any single field without an external ID fails the whole group, because later
                // existence and clash checks match fields by external ID.
                if (transformedXMLData.FieldGroup.Fields.Any(fld => string.IsNullOrEmpty(fld.ExternalID)))
                {
                    IsFieldGroupExternalIDExists = false;
                    throw new ExceptionDataAdminImportFieldWithoutExtID();
                }
            }

            if (IsFieldGroupExternalIDExists)
            {
                // Only ListSingle fields have their list items checked here, and only EntityLink
                // fields their catalog reference; other field types pass this loop unchanged.
                foreach (FieldInfo fldInfo in transformedXMLData.FieldGroup.Fields)
                {
                    if (fldInfo.FieldType == (int)FieldTypes.ListSingle)
                    {
                        foreach (ListItemInfo item in fldInfo.FieldListItems)
                        {
                            if (string.IsNullOrEmpty(item.ExternalID))
                            {
                                IsFieldGroupExternalIDExists = false;
                                throw new ExceptionDataAdminImportFieldListItemWithoutExtID();
                            }
                        }
                    }
                    else if (fldInfo.FieldType == (int)FieldTypes.EntityLink)
                    {
                        // For EntityLink fields, LinkedCatalogID holds the catalog's external ID.
                        // CheckRequiredDataExistance later matches that value against the category
                        // type models.
                        if (string.IsNullOrEmpty(fldInfo.LinkedCatalogID))
                        {
                            IsFieldGroupExternalIDExists = false;
                            throw new ExceptionDataAdminImportMappedCatalogWithoutExtID();
                        }
                    }

                    if (!IsFieldGroupExternalIDExists)
                    {
                        break;
                    }
                }
            }

            return IsFieldGroupExternalIDExists;
        }

        /// <summary>
        /// Confirms that everything the group refers to is already in the database. That covers
        /// mapped contract types (among item type and category models), mapped roles, catalogs
        /// linked by EntityLink fields, and fields used in formulas of CalculatedRealNumber and
        /// CalculatedDate fields. Each missing reference throws its own exception.
        /// </summary>
        public bool CheckRequiredDataExistance(FieldGroupsXML transformedXMLData)
        {
            bool importInExistingDBDataState = true;

            if ((!transformedXMLData.FieldGroup.VisibleToAllContractTypes) && (transformedXMLData.FieldGroup.MappedContractTypes != null))
            {
                foreach (ContractTypeMapped cType in transformedXMLData.FieldGroup.MappedContractTypes)
                {
                    List<AlveNia.Models.ItemTypeModels.ItemTypeViewModel> items = new ItemTypeService().GetItemTypeAndCategoryModels();

                    // A mapped contract type must match an existing item type or category by exact
                    // external ID; the first one that does not throws.
                    if (!items.Any(x => x.ExternalID == cType.ExternalID))
                    {
                        importInExistingDBDataState = false;
                        throw new ExceptionDataAdminImportRequiredContractTypeNotExist();
                    }
                }
            }

            if ((importInExistingDBDataState) && (!transformedXMLData.FieldGroup.VisibleToAllRoles) && (transformedXMLData.FieldGroup.MappedRoles != null))
            {
                foreach (RoleMapped role in transformedXMLData.FieldGroup.MappedRoles)
                {
                    // Roles are looked up by external ID through Role.CheckRoleExistance.
                    if (!Role.CheckRoleExistance(role.ExternalID))
                    {
                        importInExistingDBDataState = false;
                        throw new ExceptionDataAdminImportRequiredRoleNotExist();
                    }
                }
            }

            string fldElemExtId;

            if (importInExistingDBDataState)
            {
                // Only EntityLink and the two calculated field types refer to other data, so the
                // other fields are filtered out before the loop.
                foreach (FieldInfo fldInfo in transformedXMLData.FieldGroup.Fields.Where(fld => ((fld.FieldType == (int) FieldTypes.EntityLink) || (fld.FieldType == (int)FieldTypes.CalculatedRealNumber) || (fld.FieldType == (int)FieldTypes.CalculatedDate))))
                {
                    if (fldInfo.FieldType == (int)FieldTypes.EntityLink)
                    {
                        // Catalogs are looked up in CatalogItemTypeService's category type models,
                        // a different list from the item type models used for contract types.
                        List<AlveNia.Models.ItemTypeModels.ItemTypeViewModel> cItems = new CatalogItemTypeService().GetCategoryTypeModels();

                        if (!cItems.Any(x => x.ExternalID == fldInfo.LinkedCatalogID))
                        {
                            importInExistingDBDataState = false;
                            throw new ExceptionDataAdminImportRequiredCatalogNotExist();
                        }
                    }

                    if ((fldInfo.FieldType == (int)FieldTypes.CalculatedRealNumber) || (fldInfo.FieldType == (int)FieldTypes.CalculatedDate))
                    {
                        // A calculated field with no formula is accepted without any reference
                        // check.
                        if (!string.IsNullOrEmpty(fldInfo.Formula))
                        {
                            // The CDATA wrapper is removed so the formula text holds only the raw
                            // placeholders that CheckFormulaFieldsExistance parses.
                            fldElemExtId = fldInfo.Formula.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty);
                            if (!CheckFormulaFieldsExistance(transformedXMLData.FieldGroup, fldElemExtId))
                            {
                                importInExistingDBDataState = false;
                                break;
                            }
                        }
                    }
                }
            }

            return importInExistingDBDataState;
        }

        /// <summary>
        /// Returns false when nothing clashes. It throws when the application cache already has a
        /// field group with this external ID, or when any field or list item clashes.
        /// </summary>
        public bool CheckGroupDataExistance(FieldGroupsXML transformedXMLData)
        {
            bool alreadyExists = false;

            // The clash test reads ApplicationCachedData, so it reflects the groups the cache
            // currently holds.
            alreadyExists = ApplicationCachedData.CheckFieldGroupExistance(transformedXMLData.FieldGroup.ExternalID);
            if (!alreadyExists)
            {
                alreadyExists = CheckFieldsDataExistance(transformedXMLData.FieldGroup.Fields);
            }
            else
            {
                throw new ExceptionDataAdminImportFieldGroupWithExtIDExist();
            }

            return alreadyExists;
        }

        /// <summary>
        /// Shared by field group and catalog validation. For each field it checks the cache for the
        /// field's external ID, and for ListSingle fields each list item's external ID through
        /// FieldListItem; the first clash throws. An empty field list returns false.
        /// </summary>
        public bool CheckFieldsDataExistance(List<FieldInfo> groupFields)
        {
            bool alreadyExists = false;

            foreach (FieldInfo fldInfo in groupFields)
            {
                alreadyExists = ApplicationCachedData.CheckFieldExistance(fldInfo.ExternalID);
                if (alreadyExists)
                {
                    throw new ExceptionDataAdminImportFieldWithExtIDExist();
                }

                // When this line is reached, a field clash has already thrown, so the list item
                // check runs for every ListSingle field.
                if ((!alreadyExists) && (fldInfo.FieldType == (int)FieldTypes.ListSingle))
                {
                    foreach (ListItemInfo item in fldInfo.FieldListItems)
                    {
                        if (FieldListItem.CheckFieldListItemExistance(item.ExternalID))
                        {
                            alreadyExists = true;
                            throw new ExceptionDataAdminImportFieldListItemWithExtIDExist();
                        }
                    }
                }

                if (alreadyExists)
                {
                    break;
                }
            }

            return alreadyExists;
        }

        /// <summary>
        /// Finds the placeholders in a formula and checks that each referenced field exists.
        /// "{{{Field.X}}}" points to a field of the group being imported and is checked against
        /// importedFieldGroup.Fields. "{{Group{Field.X}}}", "{Parent{Group{Field.X}}}" and
        /// "{Children{Group{Field.X}}}" point to fields that must already be in the application
        /// cache. A missing reference throws; otherwise the result is true.
        /// </summary>
        public bool CheckFormulaFieldsExistance(FieldGroupInfo importedFieldGroup, string formula)
        {
            bool importInExistingDBDataState = true;
            string tempFormula = formula;

            // The pattern is a literal "{", then the fewest characters possible, then a literal
            // "}}}". The lazy match stops at the first "}}}", so "{{{Field.a}}}+{{{Field.b}}}"
            // gives two separate matches, each starting at its first brace.
            Regex r = new Regex(Regex.Escape("{") + @"(.*?)" + Regex.Escape("}}}"));

            if (!string.IsNullOrEmpty(tempFormula))
            {
                MatchCollection matches = r.Matches(tempFormula);

                foreach (Match m in matches)
                {
                    string tempFormulaElement = m.ToString(); // for example it may be: {{{Field.4128f1ad-6fdd-4646-8f82-9e0c84e8b49a}}}
                    string fldElemExtId = string.Empty;
                    string fldElemExtIdFromIndexedFormula = string.Empty;
                    bool currentGroupField = false; // true if Formula field is dependent on fields from the same field group.

                    // A match that fits none of the four prefixes leaves fldElemExtId empty, so it
                    // has no field ID and is skipped without error.
                    if (tempFormulaElement.Contains("{{{Field."))
                    {
                        fldElemExtId = tempFormulaElement.Replace("{{{Field.", string.Empty);
                        currentGroupField = true;
                    }
                    else if (tempFormulaElement.Contains("{{Group{Field."))
                    {
                        fldElemExtId = tempFormulaElement.Replace("{{Group{Field.", string.Empty);
                    }
                    else if (tempFormulaElement.Contains("{Parent{Group{Field."))
                    {
                        fldElemExtId = tempFormulaElement.Replace("{Parent{Group{Field.", string.Empty);
                    }
                    else if (tempFormulaElement.Contains("{Children{Group{Field."))
                    {
                        fldElemExtId = tempFormulaElement.Replace("{Children{Group{Field.", string.Empty);
                    }

                    // Removing the closing braces leaves the bare reference, for example "a" from
                    // "{{{Field.a}}}" or "a.b" from "{{Group{Field.a.b}}}".
                    fldElemExtId = fldElemExtId.Replace("}}}", string.Empty);

                    string fldId = string.Empty;
                    fldElemExtIdFromIndexedFormula = string.Empty;
                    // A dotted reference is split into two IDs: "a.b" gives fldId "a" and a second
                    // ID "b", and any further parts are ignored. The first ID is checked by
                    // placeholder form, while the second is always checked against the application
                    // cache.
                    if (fldElemExtId.Contains('.'))
                    {
                        string[] fldIdElements = fldElemExtId.Split('.');
                        fldId = fldIdElements[0];
                        fldElemExtIdFromIndexedFormula = fldIdElements[1];
                    }
                    else
                    {
                        fldId = fldElemExtId;
                    }

                    if (!string.IsNullOrEmpty(fldId))
                    {
                        // currentGroupField is set only for the "{{{Field." form. That form alone
                        // is resolved inside the imported group, because those fields are not yet
                        // in the cache.
                        if (!currentGroupField)
                        {
                            if (!ApplicationCachedData.CheckFieldExistance(fldId))
                            {
                                importInExistingDBDataState = false;
                            }
                        }
                        else
                        {
                            if (!importedFieldGroup.Fields.Any(fld => (fld.ExternalID == fldId)))
                            {
                                importInExistingDBDataState = false;
                            }
                        }

                        if (!importInExistingDBDataState)
                        {
                            throw new ExceptionDataAdminImportRequiredFormulaFieldNotExist();
                        }
                    }

                    // The second part of a dotted reference must exist in the cache even when the
                    // first part belongs to the imported group.
                    if (!string.IsNullOrEmpty(fldElemExtIdFromIndexedFormula))
                    {
                        if (!ApplicationCachedData.CheckFieldExistance(fldElemExtIdFromIndexedFormula))
                        {
                            importInExistingDBDataState = false;
                        }

                        if (!importInExistingDBDataState)
                        {
                            throw new ExceptionDataAdminImportRequiredFormulaFieldNotExist();
                        }
                    }
                }
            }

            return importInExistingDBDataState;
        }

        /// <summary>
        /// Follows ImportContractType's pattern but saves into SysTables.Fields.
        /// FieldGroupsXML.DecodeFormulaFields runs only after a Valid result and the save, on the
        /// same object the save list was built from. Validation exceptions propagate before
        /// anything is saved.
        /// </summary>
        public int ImportFieldGroup(InfoPipe InfoPipe, string XmlText)
        {
            int returnValue = 0;

            FieldGroupsXML transformedXMLData = GetFieldGroupFromXML(XmlText);

            if ((ValidateFieldGroupXMLData(transformedXMLData) == XMLImportValidationResult.Valid) && (transformedXMLData != null))
            {
                var saveList = FieldGroupsXML.GetFieldGroupsToSave(transformedXMLData);
                SysTableCommonManager tableManager = new SysTableCommonManager();
                returnValue = tableManager.SaveTable(InfoPipe, saveList, SysTables.Fields);

                FieldGroupsXML.DecodeFormulaFields(transformedXMLData);
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the named file from the temp gallery folder and deserializes it as a
        /// FieldGroupsXML root.
        /// </summary>
        public FieldGroupsXML TranformFieldGroupsXML(string FileName)
        {
            //Read XML
            StorageManager sManager = new StorageManager();
            XmlSerializer ser = new XmlSerializer(typeof(FieldGroupsXML));
            TextReader textReader = new StreamReader(Path.Combine(sManager.TempGalleryFilePath, FileName));
            object obj = ser.Deserialize(textReader);
            FieldGroupsXML returnValue = (FieldGroupsXML)obj;
            textReader.Close();

            return returnValue;
        }

        /// <summary>
        /// Same parse, temp-file, deserialize and delete round trip as GetContractTypeFromXML,
        /// producing a FieldGroupsXML.
        /// </summary>
        public FieldGroupsXML GetFieldGroupFromXML(string XmlText)
        {
            System.Xml.Linq.XDocument xDoc = System.Xml.Linq.XDocument.Parse(XmlText);
            StorageManager sManager = new StorageManager();

            string tempFileName = "Temp" + System.Guid.NewGuid();
            File.Create(Path.Combine(sManager.TempGalleryFilePath, tempFileName)).Dispose();
            xDoc.Save(Path.Combine(sManager.TempGalleryFilePath, tempFileName));

            FieldGroupsXML returnValue = TranformFieldGroupsXML(tempFileName);

            File.Delete(Path.Combine(sManager.TempGalleryFilePath, tempFileName));
            return returnValue;
        }

        /// <summary>
        /// Builds "short name (external ID)" from the first group text, with CDATA markers removed;
        /// it returns an empty string when the group has no texts.
        /// </summary>
        public string GetFieldGroupNameFromXML(string XmlText)
        {
            string returnValue = string.Empty;
            FieldGroupsXML transformedXMLData = GetFieldGroupFromXML(XmlText);

            if (transformedXMLData.FieldGroup.FieldGroupTexts.Count() > 0)
            {
                returnValue = string.Format("{0} ({1})", transformedXMLData.FieldGroup.FieldGroupTexts.First().DescShort.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty), transformedXMLData.FieldGroup.ExternalID);
            }

            return returnValue;
        }

        /// <summary>
        /// The catalog methods pass the document by ref, but none of the validation methods here
        /// assign a new object to it, so the caller keeps the same instance.
        /// </summary>
        public XMLImportValidationResult ValidateCatalogXML(string XmlText)
        {
            CatalogsXML transformedXMLData = GetCatalogFromXML(XmlText);
            return ValidateCatalogXMLData(ref transformedXMLData);
        }

        /// <summary>
        /// A null document returns Invalid, but a document without a Catalog element throws
        /// ExceptionDataAdminImportCatalogNotExist, unlike the contract type and field group
        /// validators.
        /// </summary>
        public XMLImportValidationResult ValidateCatalogXMLData(ref CatalogsXML transformedXMLData)
        {
            XMLImportValidationResult importValidationResult = XMLImportValidationResult.Invalid;

            if (transformedXMLData != null)
            {
                if (transformedXMLData.Catalog != null)
                {
                    bool externalIDsExistence = ValidateExternalIDsInXML(ref transformedXMLData);

                    if (externalIDsExistence)
                    {
                        // CatalogDataExisting throws on a clash, so a normal return is false and
                        // leads to Valid.
                        if (!CatalogDataExisting(ref transformedXMLData))
                        {
                            importValidationResult = XMLImportValidationResult.Valid;
                        }
                        else
                        {
                            importValidationResult = XMLImportValidationResult.DataAlreadyExist;
                        }
                    }
                    else
                    {
                        importValidationResult = XMLImportValidationResult.Invalid;
                    }
                }
                else
                {
                    throw new ExceptionDataAdminImportCatalogNotExist();
                }
            }
            return importValidationResult;
        }

        /// <summary>
        /// Throws on the first failure, checking in this order: the catalog's external ID, external
        /// IDs of the catalog group's fields, ListSingle list items and default entity fields.
        /// Currency fields in records must then name a currency external ID, and that currency must
        /// exist. If all checks pass, it returns true.
        /// </summary>
        public bool ValidateExternalIDsInXML(ref CatalogsXML transformedXMLData)
        {
            bool isExternalIDValid = true;

            isExternalIDValid = !string.IsNullOrEmpty(transformedXMLData.Catalog.ExternalID);

            if (!isExternalIDValid)
            {
                throw new ExceptionDataAdminImportCatalogImportedWithoutExtID();
            }

            if (isExternalIDValid)
            {
                // CatalogFieldGroup itself is dereferenced without a check, so the document must
                // contain one; only its Fields may be null here.
                if (transformedXMLData.CatalogFieldGroup.Fields != null)
                {
                    if (transformedXMLData.CatalogFieldGroup.Fields.Any(fld => string.IsNullOrEmpty(fld.ExternalID)))
                    {
                        isExternalIDValid = false;
                        throw new ExceptionDataAdminImportFieldWithoutExtID();
                    }
                }

                if (isExternalIDValid)
                {
                    // List items are only checked for ListSingle fields whose FieldListItems is
                    // not null.
                    foreach (FieldInfo fldInfo in transformedXMLData.CatalogFieldGroup.Fields.Where(fld => (fld.FieldType == (int)FieldTypes.ListSingle)))
                    {
                        if (fldInfo.FieldListItems != null)
                        {
                            if (fldInfo.FieldListItems.Any(fld => string.IsNullOrEmpty(fld.ExternalID)))
                            {
                                isExternalIDValid = false;
                                throw new ExceptionDataAdminImportFieldListItemWithoutExtID();
                            }
                        }
                    }
                }
            }

            if ((isExternalIDValid) && (transformedXMLData.DefaultEntityFields != null))
            {
                if (transformedXMLData.DefaultEntityFields.Any(fld => string.IsNullOrEmpty(fld.FieldExternalID)))
                {
                    isExternalIDValid = false;
                    throw new ExceptionDataAdminImportFieldWithoutExtID();
                }
            }

            // Record checks run whatever the earlier flag is, because any earlier failure has
            // already thrown.
            if (transformedXMLData.CatalogRecords != null)
            {
                foreach (CatalogRecordInfo catalogRecord in transformedXMLData.CatalogRecords)
                {
                    if (catalogRecord.CatalogRecordFields != null)
                    {
                        if (catalogRecord.CatalogRecordFields.Any(fld => (fld.FieldType == (int)FieldTypes.Currency)))
                        {
                            // Each Currency-typed record field must carry FieldCurrencyExternalID,
                            // and Currency.CheckCurrencyExistance must find it; either failure
                            // throws its own exception.
                            foreach (CatalogRecordField recordField in catalogRecord.CatalogRecordFields.Where(fld => (fld.FieldType == (int)FieldTypes.Currency)))
                            {
                                if (string.IsNullOrEmpty(recordField.FieldCurrencyExternalID))
                                {
                                    throw new ExceptionDataAdminImportRecordCurrencyWithoutExtID();
                                }

                                if (!Currency.CheckCurrencyExistance(recordField.FieldCurrencyExternalID))
                                {
                                    throw new ExceptionDataAdminImportRecordCurrencyNotExist();
                                }
                            }
                        }
                    }
                }
            }

            return isExternalIDValid;
        }

        /// <summary>
        /// Returns false when nothing clashes. A catalog with the same external ID among the
        /// category type models throws ExceptionDataAdminImportCatalogWithExtIDExist, and field or
        /// list item clashes throw from CheckFieldsDataExistance.
        /// </summary>
        public bool CatalogDataExisting(ref CatalogsXML transformedXMLData)
        {
            bool alreadyExists = false;
            // The external ID is copied into a local because C# lambdas cannot capture a ref
            // parameter such as transformedXMLData.
            string tempExternalID = transformedXMLData.Catalog.ExternalID;

            alreadyExists = new CatalogItemTypeService().GetCategoryTypeModels().Any(x => x.ExternalID == tempExternalID);

            if (!alreadyExists)
            {
                alreadyExists = CheckFieldsDataExistance(transformedXMLData.CatalogFieldGroup.Fields);
            }
            else
            {
                throw new ExceptionDataAdminImportCatalogWithExtIDExist();
            }

            return alreadyExists;
        }

        /// <summary>
        /// Validates, then saves the catalog entity and looks it up again among the category type
        /// models. Only when the catalog is found does it save its field group, its default entity
        /// fields and, with IncludeData, its records. Each save overwrites returnValue, so the
        /// caller receives the result of the last save made, or 0 when validation fails.
        /// </summary>
        public int ImportCatalog(InfoPipe InfoPipe, string XmlText, bool IncludeData)
        {
            int returnValue = 0;

            CatalogsXML transformedXMLData = GetCatalogFromXML(XmlText);

            if ((ValidateCatalogXMLData(ref transformedXMLData) == XMLImportValidationResult.Valid) && (transformedXMLData != null))
            {
                SysTableCommonManager tableManager = new SysTableCommonManager();
                var saveList = CatalogsXML.GetCatalogsToSave(transformedXMLData);
                // The catalog row is written first; the lookup below then gates every save that
                // belongs to it.
                returnValue = tableManager.SaveEntityTable(InfoPipe, saveList, null, EntityTables.Entities);
                
                if (new CatalogItemTypeService().GetCategoryTypeModels().Any(x => x.ExternalID == transformedXMLData.Catalog.ExternalID))
                {
                    // Two lists go into one EntityFields save: the catalog entity DTOs and the
                    // catalog's field group rows.
                    var saveCatalogEntitiesFieldsList = CatalogsXML.GetCatalogsDTOForSavingCatalogFields(transformedXMLData);
                    var catalogFieldsList = CatalogsXML.GetCatalogFieldGroupToSave(transformedXMLData);
                    returnValue = tableManager.SaveEntityTable(InfoPipe, catalogFieldsList, saveCatalogEntitiesFieldsList, EntityTables.EntityFields);

                    // Default entity fields are saved as a second Entities save, after the fields
                    // they refer to.
                    var saveCatalogDefaultEntityFieldList = CatalogsXML.GetCatalogWithDefaultFields(transformedXMLData);
                    returnValue = tableManager.SaveEntityTable(InfoPipe, saveCatalogDefaultEntityFieldList, null, EntityTables.Entities);

                    if (IncludeData)
                    {
                        // Records are converted using the request's culture, organization
                        // identifier and user ID. InfoPipe.User.ID must have a value, because
                        // reading Value on an empty nullable throws.
                        EntityRecordDtos transformedRecordData = CatalogsXML.GetCatalogRecordsToSave(transformedXMLData, InfoPipe.CultureIdentifier, InfoPipe.AppPrefs.OrganizationIdentifier, (int)InfoPipe.User.ID.Value);

                        foreach (Contract contract in transformedRecordData.Records)
                        {
                            // A negative ID marks a record not yet stored. A row is first created
                            // with an empty name and the record's contract type and status. The
                            // new ID is written back and New is set to false before
                            // SaveCatalogRecord runs.
                            if (contract.ID < 0) //record new
                            {
                                contract.ID = ContractManager.CreateEntityRecord(InfoPipe, "", (int)contract.Properties.ContractTypeID, contract.Properties.StatusID);
                                contract.New = false;
                            }

                            ContractManager.SaveCatalogRecord(contract, InfoPipe);
                            // Refreshes the catalog cache for the record's contract type after
                            // each saved record, one refresh per record.
                            new CatalogService().RefreshCache(contract.Properties.ContractTypeID);
                        }   
                    }
                }
            }
                return returnValue;
        }

        /// <summary>
        /// Builds a CatalogsXML from a workbook and saves it without ValidateCatalogXMLData. The
        /// first worksheet's column B holds the header: B3 ID, B4 field group ID, rows 5 and 6
        /// names per culture, B7 display order, B8 external ID, B9 inactive flag. Field rows start
        /// at row 13, list item blocks follow below them, and records come from a sheet named
        /// "Export Data".
        /// </summary>
        public int ImportCatalogFromExcel(InfoPipe InfoPipe, XLWorkbook workBook, bool isIncludeData)
        {
            var returnValue = 0;
            // Column A carries the numeric IDs that drive every row loop; catalogId is reused as
            // the current field's ID.
            var titlesColumn = 1;
            var catalogId = 0L;
            CultureService cs = new CultureService();
            CatalogsXML objCatalog = new CatalogsXML();
            var allConfiguredCultures = cs.GetAll();

            var ws = workBook.Worksheets.First();
            // If B8 is empty or matches no existing catalog, a new catalog is built from the sheet
            // with a fresh GUID external ID. Otherwise the existing catalog is extended, and later
            // steps add only fields, default fields and records it lacks.
            if (string.IsNullOrEmpty(ws.Cell(8, 2).GetString()) || !new CatalogItemTypeService().GetCategoryTypeModels().Any(x => x.ExternalID == ws.Cell(8, 2).GetString()))
            {
                
                // B3 must hold a value convertible to long. The catalog is inactive only when B9
                // is exactly "1".
                CatalogueInfo catalogue = new CatalogueInfo()
                {
                    ExternalID = Guid.NewGuid().ToString(),
                    ID = ws.Cell(3, 2).GetValue<long>(),
                    Inactive = ws.Cell(9, 2).GetString() == "1" ? true : false
                };
                objCatalog.Catalog = catalogue;

                if (ws.Cell(7, 2).TryGetValue<long>(out var displayOrder))
                {
                    objCatalog.Catalog.DisplayOrder = displayOrder;
                }

                var entryTexts = new List<CatalogTexts>();

                foreach (var culture in allConfiguredCultures)
                {
                   
                    // Each configured culture's column is found by its culture code in row 2, and
                    // First throws when a configured culture has no column. For example, "en-US"
                    // in column C gives short name C5 and long name C6.
                    entryTexts.Add(new CatalogTexts()
                    {
                        CultureID = culture,
                        DescShort = ws.Cell(5, ws.Row(2).Cells().First(x => x.GetString() == culture).Address.ColumnNumber).GetString(), // get short name text by specific culture
                        DescLong = ws.Cell(6, ws.Row(2).Cells().First(x => x.GetString() == culture).Address.ColumnNumber).GetString() // get long name text by specific culture
                    });

                }

                objCatalog.Catalog.EntryTexts = entryTexts;

                // The file names its field group by ID (B4): the new catalogue's group takes that
                // group's texts, under a fresh GUID as its external ID, as the catalogue does.
                if (ws.Cell(4, 2).TryGetValue<long>(out var fieldGroupID) && AlveNia.SystemTables.FieldGroup.CheckFieldGroupExistance(fieldGroupID))
                {
                    // Only the existing group's texts are copied to the new catalog's group; its
                    // fields come from the sheet rows below.
                    FieldGroupInfo fileGroup = FieldGroupsXML.GetFieldGroupInfo(AlveNia.SystemTables.FieldGroup.GetEfFieldGroupByID(fieldGroupID));
                    objCatalog.CatalogFieldGroup.ExternalID = Guid.NewGuid().ToString();
                    objCatalog.CatalogFieldGroup.FieldGroupTexts = fileGroup.FieldGroupTexts;
                }
            }
            else
            {
                // FirstOrDefault cannot return null here, because the else branch is only reached
                // when a catalog with B8's external ID exists.
                var contractType = new CatalogItemTypeService().GetCategoryTypeModels().FirstOrDefault(x => x.ExternalID == ws.Cell(8, 2).GetString());
                CatalogueInfo catalogue = new CatalogueInfo()
                {
                    ExternalID = contractType.ExternalID,
                    ID = contractType.ContractTypeID,
                    Inactive = contractType.Inactive,
                    DisplayOrder = contractType.DisplayOrder
                };
                objCatalog.Catalog = catalogue;

                
                var entryTexts = new List<CatalogTexts>();

                foreach (var culture in allConfiguredCultures)
                {

                    // An existing catalog gets the same DescShort and DescLong for every
                    // configured culture, taken from its model, not from the sheet.
                    entryTexts.Add(new CatalogTexts()
                    {
                        CultureID = culture,
                        DescShort = contractType.DescShort,
                        DescLong = contractType.DescLong
                    });

                }

                objCatalog.Catalog.EntryTexts = entryTexts;
            }

            //fields;


            var rw = 13;
            // Reads field rows from row 13 until column A is blank or not a number. After the loop
            // rw points at the first row past the field block, which is where the list item search
            // starts.
            while (!string.IsNullOrWhiteSpace(ws.Cell(rw, titlesColumn).GetString()) && ws.Cell(rw, titlesColumn).TryGetValue(out catalogId))
            {
                FieldInfo fld = new FieldInfo()
                {
                    FieldListItems = new List<ListItemInfo>(),

                };

                CatalogFieldToCopy  catalogFieldToCopy = new CatalogFieldToCopy();

                for (int c = 1; c <= 13; c++)
                {
                    switch (c)
                    {
                        case 1:
                        {
                            fld.ID = catalogId;

                            break;
                        }
                        case 2:
                        {
                            // The type cell must hold a FieldTypes member name or a numeric value.
                            // Enum.Parse is case-sensitive here and throws for unknown text.
                            FieldTypes fieldType = (FieldTypes)System.Enum.Parse(typeof(FieldTypes), ws.Cell(rw, c).GetString());
                            fld.FieldType = (byte)fieldType;
                            break;
                        }

                        case 3:
                        {
                            if (ws.Cell(rw, c).TryGetValue<int>(out var isSelector))
                            {
                                if (isSelector == 1)
                                {
                                    // Only the sheet ID of the selector is stored now; its
                                    // external ID is filled in once the field's default entry is
                                    // added below.
                                    objCatalog.Catalog.SelectorFieldID = catalogId;
                                }
                            }
                            break;
                        }

                        case 5:
                        {
                            // A "1" in column E marks the field for copying as a default entity
                            // field. A numeric column F marks it as well, independently of E.
                            catalogFieldToCopy.IsEditable = ws.Cell(rw, c).GetString() == "1" ? true : false;
                            if(catalogFieldToCopy.IsEditable)
                                catalogFieldToCopy.FieldID = catalogId;
                            break;

                        }
                        case 6:
                        {
                            if (ws.Cell(rw, c).TryGetValue<int>(out var columnNumber))
                            {
                                catalogFieldToCopy.ColumnNumber = columnNumber;
                                catalogFieldToCopy.FieldID = catalogId;
                            }

                            break;
                        }
                        case 7:
                        {
                            //colmun for en-US:
                            if (allConfiguredCultures.Any(x => x == "en-US"))
                            {
                                fld.FieldTexts.Add(new Texts()
                                {
                                    CultureID = "en-US",
                                    DescShort = ws.Cell(rw, c).GetString()
                                });
                            }

                            break;
                        }
                        case 8:
                        {
                            //hebrew column:
                            if (allConfiguredCultures.Any(x => x == "he-IL"))
                            {
                                fld.FieldTexts.Add(new Texts()
                                {
                                    CultureID = "he-IL",
                                    DescShort = ws.Cell(rw, c).GetString()
                                });
                            }

                            break;

                        }
                        case 9:
                        {
                            //long name en-US:

                            if (allConfiguredCultures.Any(x => x == "en-US"))
                            {
                                fld.FieldTexts.First(x => x.CultureID == "en-US").DescLong = ws.Cell(rw, c).GetString();
                            }

                            break;
                        }
                        case 10:
                        {
                            //long name he-IL:
                            if (allConfiguredCultures.Any(x => x == "he-IL"))
                            {
                                fld.FieldTexts.First(x => x.CultureID == "he-IL").DescLong = ws.Cell(rw, c).GetString();
                            }

                            break;
                        }
                        case 11:
                        {
                            if (ws.Cell(rw, c).TryGetValue<int>(out var dispOrder))
                            {
                                fld.DisplayOrder = dispOrder;
                            }

                            break;
                        }
                        case 12:
                        {
                            // A new catalog, or an empty L cell, gets a fresh GUID external ID.
                            // For an existing catalog, L is kept so the field can be matched
                            // against fields already in the cache.
                            if (String.IsNullOrEmpty(ws.Cell(rw, c).GetString()) ||
                                !new CatalogItemTypeService().GetCategoryTypeModels().Any(x =>
                                    x.ExternalID == objCatalog.Catalog.ExternalID))
                            {
                                string extId = Guid.NewGuid().ToString();
                                fld.ExternalID = extId;
                                catalogFieldToCopy.FieldExternalID = extId;
                            }
                            else
                            {
                                fld.ExternalID = ws.Cell(rw, c).GetString();
                                catalogFieldToCopy.FieldExternalID = fld.ExternalID;
                            }

                            break;
                        }
                        case 13:
                        {
                            fld.Inactive = ws.Cell(rw, c).GetString() == "1" ? true : false;
                            break;
                        }
                    }
                }

                // For an existing catalog, fields whose external ID is already in the cache are
                // left out, so only new fields are saved; a new catalog takes every row.
                if (new CatalogItemTypeService().GetCategoryTypeModels().Any(x => x.ExternalID == objCatalog.Catalog.ExternalID))
                {
                    if (!ApplicationCachedData.CheckFieldExistance(fld.ExternalID))
                    {
                        objCatalog.CatalogFieldGroup.Fields.Add(fld);
                    }
                }
                else
                {
                    objCatalog.CatalogFieldGroup.Fields.Add(fld);
                }

                  

                //now we add DefaultField:

                if (catalogFieldToCopy.FieldID > 0)
                {
                    if (new CatalogItemTypeService().GetCategoryTypeModels().Any(x =>
                            x.ExternalID == objCatalog.Catalog.ExternalID))
                    {
                        // For an existing catalog, a field already among the catalog's default
                        // fields, compared by sheet field ID, is not added again.
                        var defaultFields = ContractTypesFieldsToCreateDefault.GetDefaultFieldsDTOByContractTypeID(objCatalog.Catalog.ID);

                        if (!defaultFields.Any(x => x.FieldID == catalogFieldToCopy.FieldID))
                        {

                            objCatalog.DefaultEntityFields.Add(catalogFieldToCopy);
                            // The selector's external ID is set only when the selector field also
                            // gets a default entry.
                            if (objCatalog.Catalog.SelectorFieldID == catalogFieldToCopy.FieldID)
                            {
                                objCatalog.Catalog.SelectorFieldExternalID = catalogFieldToCopy.FieldExternalID;
                            }
                        }
                    }
                    else
                    {
                        objCatalog.DefaultEntityFields.Add(catalogFieldToCopy);
                        if (objCatalog.Catalog.SelectorFieldID == catalogFieldToCopy.FieldID)
                        {
                            objCatalog.Catalog.SelectorFieldExternalID = catalogFieldToCopy.FieldExternalID;
                        }
                    }
                }

                rw++;
            }

            //finished for fields;

            //now we need to check plist items:

            bool isFirstList = true;

            // Each ListSingle or ListMultiple field looks for its item block below the field rows.
            // The list is the same object held in CatalogFieldGroup.Fields, so items added through
            // plist land in the catalog's field.
            foreach (var field in objCatalog.CatalogFieldGroup.Fields.Where(x => x.FieldType == (byte) FieldTypes.ListSingle || x.FieldType == (byte) FieldTypes.ListMultiple))
            {

                FieldInfo plist = field;


                // A list field's block is found by its field ID written in column 2 below the
                // field rows. If no cell matches, that field gets no list items.
                var fieldCell = ws.Column(2).Cells().FirstOrDefault(x => x.Address.RowNumber > rw && x.GetString() == "" + field.ID);
                if (fieldCell != null)
                {
                    var listItemId = 0L;
                    // Item rows start 3 rows below the matched cell for the first list found and 1
                    // row below for later lists. For example, a first match in row 40 starts at
                    // row 43, and a later match in row 50 starts at row 51.
                    var pcol = fieldCell.Address.RowNumber + (isFirstList ? 3 : 1);
                    // Items continue downward until column A is blank or not a number, so one
                    // empty row closes a block.
                    while (!string.IsNullOrWhiteSpace(ws.Cell(pcol, 1).GetString()) && ws.Cell(pcol, 1).TryGetValue(out listItemId))
                    {
                        var listItem = new ListItemInfo();
                        // Columns: A ID, B and C short names, D and E long names, F display order,
                        // G external ID, H inactive flag. The external ID is taken as written and
                        // may be empty.
                        for (int c = 1; c <= 8; c++)
                        {
                            switch (c)
                            {

                                case 1:
                                {
                                    listItem.ID = ws.Cell(pcol, c).GetValue<Int64>();
                                    break;
                                }
                                case 2:
                                {
                                    //column en-US:
                                    if (allConfiguredCultures.Any(x => x == "en-US"))
                                    {
                                        listItem.ListItemTexts.Add(new Texts()
                                        {
                                            CultureID = "en-US",
                                            DescShort = ws.Cell(pcol, c).GetString()
                                        });
                                    }

                                    break;
                                }

                                case 3:
                                {
                                    //column he-IL:
                                    if (allConfiguredCultures.Any(x => x == "he-IL"))
                                    {
                                        listItem.ListItemTexts.Add(new Texts()
                                        {
                                            CultureID = "he-IL",
                                            DescShort = ws.Cell(pcol, c).GetString()
                                        });
                                    }

                                    break;
                                }
                                case 4:
                                {
                                    //long name en-US:
                                    if (allConfiguredCultures.Any(x => x == "en-US"))
                                    {
                                        // The en-US short-name entry from column B already exists
                                        // when this runs, so First finds it.
                                        listItem.ListItemTexts.First(x => x.CultureID == "en-US").DescLong =
                                            ws.Cell(pcol, c).GetString();
                                    }

                                    break;
                                }
                                case 5:
                                {
                                    //long name he-IL:
                                    if (allConfiguredCultures.Any(x => x == "he-IL"))
                                    {
                                        listItem.ListItemTexts.First(x => x.CultureID == "he-IL").DescLong =
                                            ws.Cell(pcol, c).GetString();
                                    }

                                    break;
                                }
                                case 6:
                                {
                                    if (ws.Cell(pcol, c).TryGetValue<int>(out var displayOrder))
                                    {
                                        listItem.DisplayOrder = displayOrder;
                                    }

                                    break;

                                }
                                case 7:
                                {
                                    listItem.ExternalID = ws.Cell(pcol, c).GetString();
                                    break;
                                }
                                case 8:
                                {
                                    listItem.Inactive = ws.Cell(pcol, c).GetString() == "1" ? true : false;
                                    break;
                                }

                            }

                        }

                        plist.FieldListItems.Add(listItem);
                        pcol++;
                        

                    }

                    // isFirstList changes only after a list field whose block was found, so the
                    // 3-row offset applies to the first block actually read.
                    isFirstList = false;
                }

            }

            //after fields:

            if (isIncludeData)
            {
                // Records are read only when the workbook has a sheet named "Export Data"; without
                // one, no records are added and the import still saves the structure.
                var wsData = workBook.Worksheets.FirstOrDefault(x => x.Name == "Export Data");
               
                if (wsData != null)
                {
                    // On the data sheet, row 1 holds field IDs from column B onward, and each row
                    // from 2 holds one record with its entity ID in column A.
                    rw = 2;
                    titlesColumn = 1;
                    var entityId = 0L;
                    while (!string.IsNullOrWhiteSpace(wsData.Cell(rw, titlesColumn).GetString()) && wsData.Cell(rw, titlesColumn).TryGetValue(out entityId))
                    {
                        CatalogRecordInfo recInfo = new CatalogRecordInfo()
                        {
                            CatalogRecordID = entityId,
                            CatalogRecordFields =
                                new List<CatalogRecordField>()
                        };

                        int i = 2;

                        // Every column from B to the last used column is read for each record,
                        // including columns with empty headers.
                        while (i <= wsData.LastColumnUsed().ColumnNumber())
                        {
                            FieldInfo field = new FieldInfo();
                            if (objCatalog.CatalogFieldGroup.Fields.Count > 0)
                            {
                                // A column's header ID is looked up among the catalog fields
                                // collected from the sheet, falling back to an empty FieldInfo
                                // with ID 0.
                                field = objCatalog.CatalogFieldGroup.Fields
                                    .FirstOrDefault(z => z.ID == wsData.Cell(1, i).GetValue<Int64>()) ?? new FieldInfo();
                            }
                            // A column whose field was not collected, for example an existing
                            // field left out above, is resolved through the system field table so
                            // the record still gets its type and external ID.
                            if (field.ID == 0 && !string.IsNullOrEmpty(wsData.Cell(1, i).GetString()))
                            {
                                var systemField = AlveNia.SystemTables.Field.GetFieldByID(wsData.Cell(1, i).GetValue<Int64>());
                                field.FieldType = systemField.FieldType;
                                field.ID = systemField.ID.Value;
                                field.ExternalID = systemField.ExternalID;
                            }

                            var recField = new CatalogRecordField()
                            {
                                FieldType = field.FieldType
                            };


                            // Field types 10 and 11 also store the cell text as ListItemName. They
                            // still take the else branch below, which sets FieldValue as well.
                            if (recField.FieldType == 10 || recField.FieldType == 11)
                            {
                                recField.ListItemName = wsData.Cell(rw, i).GetString();
                            }

                            if (recField.FieldType == 3)
                            {
                                // A date cell is stored as yyyyMMdd text; a cell that does not
                                // read as a DateTime leaves FieldValue unset.
                                if (wsData.Cell(rw, i).TryGetValue<DateTime>(out var date))
                                {

                                    recField.FieldValue = date.ToString("yyyyMMdd");

                                }
                            }
                            else if (recField.FieldType == 14)
                            {
                                recField.FieldValue = wsData.Cell(rw, i).GetString();
                                //now we get currency:
                                var currencyFormat = wsData.Cell(rw, i).Style.NumberFormat.Format;

                                if (!string.IsNullOrWhiteSpace(currencyFormat))
                                {
                                    //currency format looks like $#,##0.00" "\"EURO\"
                                    //and we need only "EURO" remove "" and space;
                                    var currencyName = currencyFormat.Split(' ').LastOrDefault()
                                        ?.Replace("\"", "");

                                    if (!string.IsNullOrWhiteSpace(currencyName))
                                    {
                                        var currencyObjects = Currencies.Get(true).Entries;
                                        var currency = currencyObjects.FirstOrDefault(x =>
                                            x.EntryTexts.FirstOrDefault().Value.DescShort.Replace("\"", "").Trim()
                                                .ToLower() == currencyName.Trim().ToLower());
                                        // With no matching currency, FieldCurrencyID stays unset
                                        // while FieldValue keeps the cell text.
                                        if (currency != null)
                                        {
                                            recField.FieldCurrencyID = currency.ID;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                recField.FieldValue = wsData.Cell(rw, i).GetString();
                            }

                            recField.FieldID = field.ID;
                            recField.FieldExternalID = field.ExternalID;

                            // For an existing catalog, fields are added only for records whose
                            // column A ID does not yet exist as a contract, so records already
                            // stored are skipped.
                            if (new CatalogItemTypeService().GetCategoryTypeModels().Any(x =>
                                x.ExternalID == objCatalog.Catalog.ExternalID))
                            {
                                if (!string.IsNullOrEmpty(wsData.Cell(rw, 1).GetString()))
                                {
                                    if (Contract.ContractExists(wsData.Cell(rw, 1).GetValue<Int64>()) == false)
                                    {
                                        recInfo.CatalogRecordFields.Add(recField);
                                    }
                                }
                            }
                            else
                            {
                                recInfo.CatalogRecordFields.Add(recField);
                            }

                            i++;
                        }

                        // A record that collected no fields, such as one skipped as already
                        // existing, is left out entirely.
                        if (recInfo.CatalogRecordFields.Count > 0)
                        {
                            objCatalog.CatalogRecords.Add(recInfo);
                        }
                        rw++;
                    }
                }
            }

            // Save order mirrors ImportCatalog: a new catalog is saved first, then everything else
            // waits for the catalog to be found by external ID. Field, default field and record
            // saves each run only when their list is non-empty. returnValue holds the last save's
            // result, or 0 when nothing was saved.
            SysTableCommonManager tableManager = new SysTableCommonManager();

            if (new CatalogItemTypeService().GetCategoryTypeModels().Any(x => x.ExternalID == objCatalog.Catalog.ExternalID) == false)
            {
                var saveList = CatalogsXML.GetCatalogsToSave(objCatalog);
                returnValue = tableManager.SaveEntityTable(InfoPipe, saveList, null, EntityTables.Entities);
            }

            if (new CatalogItemTypeService().GetCategoryTypeModels().Any(x => x.ExternalID == objCatalog.Catalog.ExternalID))
            {
                if (objCatalog.CatalogFieldGroup.Fields.Count > 0)
                {
                    var saveCatalogEntitiesFieldsList = CatalogsXML.GetCatalogsDTOForSavingCatalogFields(objCatalog);
                    var catalogFieldsList = CatalogsXML.GetCatalogFieldGroupToSave(objCatalog);
                    returnValue = tableManager.SaveEntityTable(InfoPipe, catalogFieldsList, saveCatalogEntitiesFieldsList, EntityTables.EntityFields);
                }

                if (objCatalog.DefaultEntityFields.Count > 0)
                {
                    var saveCatalogDefaultEntityFieldList = CatalogsXML.GetCatalogWithDefaultFields(objCatalog);

                    returnValue = tableManager.SaveEntityTable(InfoPipe, saveCatalogDefaultEntityFieldList, null, EntityTables.Entities);
                }

                if (objCatalog.CatalogRecords.Count > 0)
                    {

                        // Records can only be collected when isIncludeData is set, so this check
                        // repeats the condition under which CatalogRecords was filled.
                        if (isIncludeData)
                        {
                            EntityRecordDtos transformedRecordData = CatalogsXML.GetCatalogRecordsToSave(objCatalog, InfoPipe.CultureIdentifier, InfoPipe.AppPrefs.OrganizationIdentifier, (int)InfoPipe.User.ID.Value);

                            foreach (Contract contract in transformedRecordData.Records)
                            {
                                if (contract.ID < 0) //record new
                                {
                                    contract.ID = ContractManager.CreateEntityRecord(InfoPipe, "", (int) contract.Properties.ContractTypeID, contract.Properties.StatusID);
                                    contract.New = false;
                                }

                                ContractManager.SaveCatalogRecord(contract, InfoPipe);
                                new CatalogService().RefreshCache(contract.Properties.ContractTypeID);
                            }
                        }
                    }
                }

            

            return returnValue;
        }

        /// <summary>
        /// Same validation and save sequence as ImportCatalog, for a CatalogsXML the caller has
        /// already built, so no XML text or temp file is involved.
        /// </summary>
        public int ImportCatalogJson(InfoPipe InfoPipe, CatalogsXML transformedXMLData, bool IncludeData)
        {
            int returnValue = 0;


            if ((ValidateCatalogXMLData(ref transformedXMLData) == XMLImportValidationResult.Valid) && (transformedXMLData != null))
            {
                SysTableCommonManager tableManager = new SysTableCommonManager();
                var saveList = CatalogsXML.GetCatalogsToSave(transformedXMLData);
                returnValue = tableManager.SaveEntityTable(InfoPipe, saveList, null, EntityTables.Entities);

                if (new CatalogItemTypeService().GetCategoryTypeModels().Any(x => x.ExternalID == transformedXMLData.Catalog.ExternalID))
                {
                    var saveCatalogEntitiesFieldsList = CatalogsXML.GetCatalogsDTOForSavingCatalogFields(transformedXMLData);
                    var catalogFieldsList = CatalogsXML.GetCatalogFieldGroupToSave(transformedXMLData);
                    returnValue = tableManager.SaveEntityTable(InfoPipe, catalogFieldsList, saveCatalogEntitiesFieldsList, EntityTables.EntityFields);

                    var saveCatalogDefaultEntityFieldList = CatalogsXML.GetCatalogWithDefaultFields(transformedXMLData);
                    returnValue = tableManager.SaveEntityTable(InfoPipe, saveCatalogDefaultEntityFieldList, null, EntityTables.Entities);

                    if (IncludeData)
                    {
                        EntityRecordDtos transformedRecordData = CatalogsXML.GetCatalogRecordsToSave(transformedXMLData, InfoPipe.CultureIdentifier, InfoPipe.AppPrefs.OrganizationIdentifier, (int)InfoPipe.User.ID.Value);

                        foreach (Contract contract in transformedRecordData.Records)
                        {
                            if (contract.ID < 0) //record new
                            {
                                contract.ID = ContractManager.CreateEntityRecord(InfoPipe, "", (int)contract.Properties.ContractTypeID, contract.Properties.StatusID);
                                contract.New = false;
                            }

                            ContractManager.SaveCatalogRecord(contract, InfoPipe);
                            new CatalogService().RefreshCache(contract.Properties.ContractTypeID);
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the named file from the temp gallery folder and deserializes it as a CatalogsXML
        /// root.
        /// </summary>
        public CatalogsXML TranformCatalogsXML(string FileName)
        {
            //Read XML
            StorageManager sManager = new StorageManager();
            XmlSerializer ser = new XmlSerializer(typeof(CatalogsXML));
            TextReader textReader = new StreamReader(Path.Combine(sManager.TempGalleryFilePath, FileName));
            object obj = ser.Deserialize(textReader);
            CatalogsXML returnValue = (CatalogsXML)obj;
            textReader.Close();

            return returnValue;
        }

        /// <summary>
        /// Same parse, temp-file, deserialize and delete round trip as the other two Get...FromXML
        /// methods, producing a CatalogsXML.
        /// </summary>
        public CatalogsXML GetCatalogFromXML(string XmlText)
        {
            System.Xml.Linq.XDocument xDoc = System.Xml.Linq.XDocument.Parse(XmlText);
            StorageManager sManager = new StorageManager();

            string tempFileName = "Temp" + System.Guid.NewGuid();
            File.Create(Path.Combine(sManager.TempGalleryFilePath, tempFileName)).Dispose();
            xDoc.Save(Path.Combine(sManager.TempGalleryFilePath, tempFileName));

            CatalogsXML returnValue = TranformCatalogsXML(tempFileName);

            File.Delete(Path.Combine(sManager.TempGalleryFilePath, tempFileName));
            return returnValue;
        }

        /// <summary>
        /// Builds "short name (external ID)" from the catalog's first entry text, with CDATA
        /// markers removed, or returns an empty string when there are no entry texts.
        /// </summary>
        public string GetCatalogNameFromXML(string XmlText)
        {
            string returnValue = string.Empty;
            CatalogsXML transformedXMLData = GetCatalogFromXML(XmlText);

            if (transformedXMLData.Catalog.EntryTexts.Count() > 0)
            {
                returnValue = string.Format("{0} ({1})", transformedXMLData.Catalog.EntryTexts.First().DescShort.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty), transformedXMLData.Catalog.ExternalID);
            }

            return returnValue;
        }

        /// <summary>
        /// Loads the named file from the temp gallery folder. XDocument.ToString returns it
        /// re-serialized with indentation and without the XML declaration.
        /// </summary>
        public string GetStringFromImportedXML(string XmlFileName)
        {
            StorageManager sManager = new StorageManager();
            System.Xml.Linq.XDocument xDoc = System.Xml.Linq.XDocument.Load(Path.Combine(sManager.TempGalleryFilePath, XmlFileName));
            return xDoc.ToString();
        }

        /// <summary>
        /// Returns the whole file as text, decoded as UTF-8, from a path relative to the temp
        /// gallery folder.
        /// </summary>
        public string GetStringFromImportedJSON(string jsonFileName)
        {
            StorageManager sManager = new StorageManager();
            var fileUrl = Path.Combine(sManager.TempGalleryFilePath, jsonFileName);
            var jsonFromTextFile = File.ReadAllText(fileUrl, Encoding.UTF8);
            return jsonFromTextFile;
        }

        /// <summary>
        /// Returns each "Contract" element, at any depth and in no namespace, as a separate XML
        /// string in document order. A document with none gives an empty list.
        /// </summary>
        public List<string> GetStringFromImportedXMLList(string XmlFileName)
        {
            List<string> returnValue = new List<string>();
            StorageManager sManager = new StorageManager();
            System.Xml.Linq.XDocument xDoc = System.Xml.Linq.XDocument.Load(Path.Combine(sManager.TempGalleryFilePath, XmlFileName));
            foreach (System.Xml.Linq.XElement rec in xDoc.Descendants("Contract"))
            {
                returnValue.Add(rec.ToString());
            }
            return returnValue;
        }
    }
}
