/*
 * Moves one field group between the entity store and an XML-serializable tree, and back. On
 * export, GetFieldGroupInfo copies the group, its language texts, its contract-type and role
 * visibility, and its fields and list items, and EncodeFormula rewrites formula placeholders from
 * internal field IDs to external IDs. ValidateGroupExternalIDs is a separate check that everything
 * the export refers to carries an external ID. On import, GetFieldGroupsToSave and
 * AddFieldsInGroup build new DTOs with negative temporary IDs and give calculated fields the
 * formula "1". DecodeFormulaFields then writes the real formulas, resolving external IDs back to
 * system IDs, so it can only resolve fields the store already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using CyleFen;
using BelneVio;
using TopContractsStorage;
using Newtonsoft.Json;
using System.Xml;
using AlveNia.SystemTables;
using AlveNia.Models.ItemTypeModels;
using AlveNia.Repository;

namespace AlveNia
{
    /// <summary>
    /// Serializable root whose single public field is written as the &lt;FieldGroup&gt; element.
    /// </summary>
    [Serializable()]
    public class FieldGroupsXML
    {
        /// <summary>
        /// Starts as an empty FieldGroupInfo rather than null, so a wrapper built for an unknown ID
        /// still serializes with an empty group element.
        /// </summary>
        [System.Xml.Serialization.XmlElement("FieldGroup")]
        public FieldGroupInfo FieldGroup = new FieldGroupInfo();

        /// <summary>
        /// Loads the stored group by ID and maps it. When no group is found, it returns a wrapper
        /// holding the default empty FieldGroupInfo, never null.
        /// </summary>
        public static FieldGroupsXML PrepareFieldGroupXMLData(Int64 FieldGroupID)
        {
            CyleFen.FieldGroup efFieldGroup = AlveNia.SystemTables.FieldGroup.GetEfFieldGroupByID(FieldGroupID);
            FieldGroupsXML fgXML = new FieldGroupsXML();

            if (efFieldGroup != null)
            {
                fgXML.FieldGroup = GetFieldGroupInfo(efFieldGroup);
            }

            return fgXML;
        }

        /// <summary>
        /// Copies a stored group into the export model, descending group, then texts, then
        /// visibility, then fields, then list items. The argument must not be null, because its
        /// properties are read straight away.
        /// </summary>
        public static FieldGroupInfo GetFieldGroupInfo(CyleFen.FieldGroup efFieldGroup)
        {
            FieldGroupInfo fgInfo = new FieldGroupInfo();
            fgInfo.ID = efFieldGroup.FieldGroupID;
            fgInfo.ExternalID = efFieldGroup.ExternalID;
            fgInfo.DisplayOrder = efFieldGroup.DisplayOrder;
            fgInfo.Inactive = efFieldGroup.Inactive;
            // A null SingleRecord or DisplayIndependent is exported as false. Only a non-null
            // value goes through Convert.ToBoolean.
            fgInfo.SingleRecord = (efFieldGroup.SingleRecord != null && Convert.ToBoolean(efFieldGroup.SingleRecord));
            fgInfo.DisplayIndependent = (efFieldGroup.DisplayIndependent != null && Convert.ToBoolean(efFieldGroup.DisplayIndependent));

            //Texts
            Texts fgText;
            // Adds one Texts entry per language row, in the order the navigation collection yields
            // them. The culture code is trimmed, and empty descriptions become null instead of
            // empty strings.
            foreach (FieldGroupsLNG efFieldGroupTxt in efFieldGroup.FieldGroupsLNGs)
            {
                fgText = new Texts();
                fgText.CultureID = efFieldGroupTxt.CultureId.Trim();
                fgText.DescShort = !String.IsNullOrEmpty(efFieldGroupTxt.DescShort) ? efFieldGroupTxt.DescShort : null;
                fgText.DescLong = !String.IsNullOrEmpty(efFieldGroupTxt.DescLong) ? efFieldGroupTxt.DescLong : null;
                fgInfo.FieldGroupTexts.Add(fgText);
            }

            //ContractTypes visibility
            if (efFieldGroup.ContractTypeVisibility == 1) //AllowAll
            {
                fgInfo.VisibleToAllContractTypes = true;
            }
            else
            {
                // Reached for any ContractTypeVisibility value other than 1. Each mapped type is
                // exported with both its internal ID and its external ID, and the import side
                // matches only on the external ID.
                foreach (FieldGroupsContractTypesMAP efMappedContractType in efFieldGroup.FieldGroupsContractTypesMAPs)
                {
                    fgInfo.MappedContractTypes.Add(new ContractTypeMapped() { ID = efMappedContractType.ContractType.ContractTypeID, ExternalID = efMappedContractType.ContractType.ExternalID });
                }
            }

            //Roles
            if (efFieldGroup.RolesVisibility == 1) //AllowAll
            {
                fgInfo.VisibleToAllRoles = true;
            }
            else
            {
                RoleMapped role;
                // Each mapped role keeps its own view and edit flags. With RolesVisibility 1, no
                // roles are listed at all and only VisibleToAllRoles is set.
                foreach (FieldGroupsRolesMAP efMappedRole in efFieldGroup.FieldGroupsRolesMAPs)
                {
                    role = new RoleMapped();
                    role.ID = efMappedRole.Role.RoleID;
                    role.ExternalID = efMappedRole.Role.ExternalID;
                    role.CanView = efMappedRole.AllowView;
                    role.CanEdit = efMappedRole.AllowEdit;
                    fgInfo.MappedRoles.Add(role);
                }
            }

            //Fields
            FieldInfo fldInfo;
            Texts fldText;
            ListItemInfo listItemInfo;
            Texts listItemText;
            CyleFen.ContractType efLinkedCatalog;

            // Every field is exported with its common data and texts. The switch below then adds
            // data that only certain field types carry.
            foreach (CyleFen.Field efField in efFieldGroup.Fields)
            {
                fldInfo = new FieldInfo();
                fldInfo.ID = efField.FieldID;
                fldInfo.ExternalID = efField.ExternalID;
                fldInfo.DisplayOrder = efField.DisplayOrder;
                fldInfo.Inactive = efField.Inactive;
                fldInfo.FieldType = efField.FieldType;

                foreach (FieldsLNG efFieldTxt in efField.FieldsLNGs)
                {
                    fldText = new Texts();
                    fldText.CultureID = efFieldTxt.CultureId.Trim();
                    fldText.DescShort = !String.IsNullOrEmpty(efFieldTxt.DescShort) ? efFieldTxt.DescShort : null;
                    fldText.DescLong = !String.IsNullOrEmpty(efFieldTxt.DescLong) ? efFieldTxt.DescLong : null;
                    fldInfo.FieldTexts.Add(fldText);
                }

                // Only list, text, entity-link and the two calculated types get extra data. Any
                // other type falls to default and keeps only common data and texts.
                switch (efField.FieldType)
                {
                    // Single-choice lists export each item with its ID, external ID, order,
                    // inactive flag and its own language texts, built the same way as the group
                    // texts.
                    case (byte)FieldTypes.ListSingle:
                        //FieldListItems
                        fldInfo.FieldListItems = new List<ListItemInfo>();
                        foreach (CyleFen.FieldListItem efFieldLI in efField.FieldListItems)
                        {
                            listItemInfo = new ListItemInfo();
                            listItemInfo.ID = efFieldLI.FieldListItemID;
                            listItemInfo.ExternalID = efFieldLI.ExternalID;
                            listItemInfo.DisplayOrder = efFieldLI.DisplayOrder;
                            listItemInfo.Inactive = efFieldLI.Inactive;
                            foreach (FieldListItemsLNG efListItemTxt in efFieldLI.FieldListItemsLNGs)
                            {
                                listItemText = new Texts();
                                listItemText.CultureID = efListItemTxt.CultureId.Trim();
                                listItemText.DescShort = !String.IsNullOrEmpty(efListItemTxt.DescShort) ? efListItemTxt.DescShort : null;
                                listItemText.DescLong = !String.IsNullOrEmpty(efListItemTxt.DescLong) ? efListItemTxt.DescLong : null;
                                listItemInfo.ListItemTexts.Add(listItemText);
                            }

                            fldInfo.FieldListItems.Add(listItemInfo);
                        }

                        break;

                    case (byte)FieldTypes.Text:
                        // A null display format is exported as an empty string, so text fields
                        // always carry a DisplayFormat value.
                        fldInfo.DisplayFormat = efField.DisplayFormat == null ? String.Empty : efField.DisplayFormat;
                        break;

                    case (byte)FieldTypes.EntityLink:
                        // Without a linked entity, LinkedCatalogID stays unset. Otherwise the
                        // linked contract type is loaded and its external ID is exported, because
                        // import resolves the catalog by that value.
                        if (efField.LinkedEntityID != null)
                        {
                            efLinkedCatalog = AlveNia.SystemTables.ContractType.GetEfContractTypeByID((Int64)efField.LinkedEntityID);
                            fldInfo.LinkedCatalogID = efLinkedCatalog.ExternalID;
                        }
                        break;

                    case (byte)FieldTypes.CalculatedRealNumber:
                    case (byte)FieldTypes.CalculatedInteger:
                        // Formulas leave the system as text that names fields by external ID (see
                        // EncodeFormula). An empty or null formula is exported as an empty string.
                        fldInfo.Formula = (String.IsNullOrEmpty(efField.Formula) ? String.Empty : EncodeFormula(efField.Formula));
                        break;

                    default:
                        break;
                }

                fgInfo.Fields.Add(fldInfo);
            }

            return fgInfo;
        }

        /// <summary>
        /// Pre-export check that the group, its mapped contract types and roles, its fields, its
        /// list items, its linked catalogs and any fields named in formulas all have external IDs.
        /// Each failure raises its own exception type, so a caller that gets a return value always
        /// gets true.
        /// </summary>
        public static bool ValidateGroupExternalIDs(Int64 FieldGroupID, bool isCatalogFieldGroup)
        {
            bool isValid = true;
            // The group is loaded here without a null check, so the ID must exist.
            CyleFen.FieldGroup fgData = AlveNia.SystemTables.FieldGroup.GetEfFieldGroupByID(FieldGroupID);

            // Catalog field groups skip the check on the group's own external ID. For any other
            // group, an empty external ID sends control to the else branch, which throws the
            // FieldGroupWithoutExtID exception.
            if (!isCatalogFieldGroup)
            {
                isValid = !String.IsNullOrEmpty(fgData.ExternalID);
            }

            if (isValid)
            {
                //ContracTypes
                if (fgData.ContractTypeVisibility != 1)
                {
                    // Mappings are only inspected when visibility is not 1, matching what
                    // GetFieldGroupInfo exports. An AllowAll group with unnamed mapped types still
                    // passes.
                    if (fgData.FieldGroupsContractTypesMAPs != null)
                    {
                        if (fgData.FieldGroupsContractTypesMAPs.Any(ct => String.IsNullOrEmpty(ct.ContractType.ExternalID)))
                        {
                            isValid = false;
                            throw new ExceptionDataAdminExportMappedContractTypeWithoutExtID();
                        }
                    }
                }

                //Roles
                if (isValid && fgData.RolesVisibility != 1)
                {
                    if (fgData.FieldGroupsRolesMAPs != null)
                    {
                        // Same rule for roles. Checking stops at the first mapped role whose
                        // external ID is empty.
                        if (fgData.FieldGroupsRolesMAPs.Any(role => String.IsNullOrEmpty(role.Role.ExternalID)))
                        {
                            isValid = false;
                            throw new ExceptionDataAdminExportMappedRoleWithoutExtID();
                        }
                    }
                }

                if (isValid)
                {
                    //Fields
                    foreach (CyleFen.Field fld in fgData.Fields)
                    {
                        if (String.IsNullOrEmpty(fld.ExternalID))
                        {
                            isValid = false;
                            throw new ExceptionDataAdminExportFieldWithoutExtID();
                        }

                        if (fld.FieldType == (byte)FieldTypes.ListSingle)
                        {
                            foreach (CyleFen.FieldListItem efLItem in fld.FieldListItems)
                            {
                                if (String.IsNullOrEmpty(efLItem.ExternalID))
                                {
                                    isValid = false;
                                    throw new ExceptionDataAdminExportFieldListItemWithoutExtID();
                                }
                            }
                        }

                        // A link whose ContractType is null passes. Only a linked catalog that
                        // exists without an external ID fails.
                        if (fld.FieldType == (byte)FieldTypes.EntityLink && fld.ContractType != null && String.IsNullOrEmpty(fld.ContractType.ExternalID))
                        {
                            isValid = false;
                            throw new ExceptionDataAdminExportMappedCatalogWithoutExtID();
                        }

                        if (fld.FieldType == (byte)FieldTypes.CalculatedRealNumber || fld.FieldType == (byte)FieldTypes.CalculatedInteger)
                        {
                            // An empty formula is not checked. Otherwise every field the formula
                            // references must have an external ID.
                            if (!String.IsNullOrEmpty(fld.Formula))
                            {
                                isValid = ValidateFormulaFields(fld.Formula);
                                if (!isValid)
                                {
                                    throw new ExceptionDataAdminExportFormulaFieldsWithoutExtID();
                                }
                            }
                        }

                        if (!isValid)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                isValid = false;
                throw new ExceptionDataAdminExportFieldGroupWithoutExtID();
            }

            return isValid;
        }

        /// <summary>
        /// Parses formula placeholders the same way EncodeFormula does, and returns false at the
        /// first referenced field that exists but has no external ID. IDs that match no stored
        /// field are ignored, and a formula with no placeholders stays valid.
        /// </summary>
        public static bool ValidateFormulaFields(string formula)
        {
            bool isValid = true;
            string input = formula;

            // The pattern matches lazily from a '{' up to the first "}}}". In
            // "{{{Field.12}}}+{{Group{Field.3.7}}}" it yields "{{{Field.12}}}" and
            // "{{Group{Field.3.7}}}".
            Regex rx = new Regex(Regex.Escape("{") + "(.*?)" + Regex.Escape("}}}"));
            if (!String.IsNullOrEmpty(input))
            {
                MatchCollection mc = rx.Matches(input);

                foreach (Match m in mc)
                {
                    string placeholderTextOrig = m.ToString();
                    string fldIDsString = string.Empty;
                    string grpIDsString = string.Empty;
                    string fldIDString = string.Empty;

                    // The four prefixes are tried in turn and stripped. If none matches,
                    // fldIDString stays empty and Int64.Parse below throws FormatException.
                    if (placeholderTextOrig.Contains("{{{Field."))
                    {
                        fldIDString = placeholderTextOrig.Replace("{{{Field.", string.Empty);
                    }
                    else if (placeholderTextOrig.Contains("{{Group{Field."))
                    {
                        fldIDString = placeholderTextOrig.Replace("{{Group{Field.", string.Empty);
                    }
                    else if (placeholderTextOrig.Contains("{Parent{Group{Field."))
                    {
                        fldIDString = placeholderTextOrig.Replace("{Parent{Group{Field.", string.Empty);
                    }
                    else if (placeholderTextOrig.Contains("{Children{Group{Field."))
                    {
                        fldIDString = placeholderTextOrig.Replace("{Children{Group{Field.", string.Empty);
                    }

                    fldIDString = fldIDString.Replace("}}}", string.Empty);

                    Int64 firstID = 0;
                    Int64 secondID = 0;

                    // A dot means a pair of IDs. "3.7" gives firstID 3 and secondID 7, while "12"
                    // gives firstID 12 and leaves secondID at 0. Parts after a second dot are
                    // ignored.
                    if (fldIDString.Contains('.'))
                    {
                        string[] objArray = fldIDString.Split('.');
                        firstID = Int64.Parse(objArray[0]);
                        secondID = Int64.Parse(objArray[1]);
                    }
                    else
                    {
                        firstID = Int64.Parse(fldIDString);
                    }

                    //Search firstID
                    if (firstID > 0)
                    {
                        CyleFen.Field fld = AlveNia.SystemTables.Field.GetEfFieldByID(firstID);
                        if (fld != null)
                        {
                            if (String.IsNullOrEmpty(fld.ExternalID))
                            {
                                isValid = false;
                                break;
                            }
                        }
                    }

                    //Search secondID
                    if (secondID > 0)
                    {
                        CyleFen.Field fld = AlveNia.SystemTables.Field.GetEfFieldByID(secondID);
                        if (fld != null)
                        {
                            if (String.IsNullOrEmpty(fld.ExternalID))
                            {
                                isValid = false;
                                break;
                            }
                        }
                    }
                }
            }

            return isValid;
        }
        
        /// <summary>
        /// Builds a new-group DTO from an imported tree and turns it into system table entries.
        /// When FieldGroup is null, the result is an empty list.
        /// </summary>
        public static List<SysTableEntryBaseOfBase> GetFieldGroupsToSave(FieldGroupsXML transformedXMLData)
        {
            List<SysTableEntryBaseOfBase> sysTablesEntries = new List<SysTableEntryBaseOfBase>();

            if (transformedXMLData.FieldGroup != null)
            {
                FieldGroupDto fgDto = new FieldGroupDto();
                #region CommonSystemFields
                fgDto.Deleted = false;
                fgDto.New = true;
                fgDto.DisplayOrder = transformedXMLData.FieldGroup.DisplayOrder;
                fgDto.ExternalID = transformedXMLData.FieldGroup.ExternalID;
                fgDto.Inactive = transformedXMLData.FieldGroup.Inactive;
                #endregion CommonSystemFields
                fgDto.SingleRecord = transformedXMLData.FieldGroup.SingleRecord;
                fgDto.DisplayIndependent = transformedXMLData.FieldGroup.DisplayIndependent;
                // The group gets temporary ID -1, and its fields get -1, -2, … in
                // AddFieldsInGroup. All are flagged New and not Deleted.
                fgDto.ID = -1;

                #region Texts
                fgDto.EntryTexts = new List<SysTableEntryText>();
                fgDto.Languages = new List<string>();
                string shortText;
                string longText;
                // Languages and EntryTexts are filled in the same loop, so index i of both lists
                // refers to the same culture. CDATA markers are removed from each description, and
                // missing descriptions are stored as empty strings.
                foreach (Texts fgText in transformedXMLData.FieldGroup.FieldGroupTexts)
                {
                    fgDto.Languages.Add(fgText.CultureID);

                    shortText = string.Empty;
                    longText = string.Empty;

                    if (!String.IsNullOrEmpty(fgText.DescShort))
                    {
                        shortText = fgText.DescShort.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty);
                    }

                    if (!String.IsNullOrEmpty(fgText.DescLong))
                    {
                        longText = fgText.DescLong.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty);
                    }

                    fgDto.EntryTexts.Add(new SysTableEntryText()
                    {
                        DescShort = shortText,
                        DescLong = longText
                    });
                }
                #endregion Texts

                #region Visibility
                //ContractTypes
                if (transformedXMLData.FieldGroup.VisibleToAllContractTypes)
                {
                    fgDto.VisibleToAllContractTypes = true;
                }
                else
                {
                    ItemTypeRepository itemTypeRep;
                    long ctID;
                    // Each contract type mapping is resolved by external ID against the list from
                    // GetItemTypeAndCategoryModels, which is reloaded for every mapping. Only a
                    // positive ContractTypeID is added.
                    foreach (ContractTypeMapped cTypeMap in transformedXMLData.FieldGroup.MappedContractTypes)
                    {
                        itemTypeRep = new ItemTypeRepository();
                        List<ItemTypeViewModel> cTypes = itemTypeRep.GetItemTypeAndCategoryModels();
                        ctID = cTypes.FirstOrDefault(x => x.ExternalID == cTypeMap.ExternalID).ContractTypeID;
                        if (ctID > 0)
                        {
                            fgDto.ContractTypeIDsVisible.Add(ctID);
                        }
                    }
                }

                //Roles
                if (transformedXMLData.FieldGroup.VisibleToAllRoles)
                {
                    fgDto.VisibleToAllRoles = true;
                }
                else
                {
                    Int64 roleID;
                    foreach (RoleMapped roleMap in transformedXMLData.FieldGroup.MappedRoles)
                    {
                        // Roles are matched by external ID only. A role is added only when the
                        // lookup returns a positive ID, and view and edit are added independently,
                        // so a role can be editable without being listed as visible.
                        roleID = AlveNia.SystemTables.Role.GetRoleIDByExternalID(roleMap.ExternalID);
                        if (roleID > 0)
                        {
                            if (roleMap.CanView)
                            {
                                fgDto.RoleIDsVisible.Add(roleID);
                            }
                            if (roleMap.CanEdit)
                            {
                                fgDto.RoleIDsEditable.Add(roleID);
                            }
                        }
                    }
                }
                #endregion

                #region Fields
                //Fields
                if (transformedXMLData.FieldGroup.Fields != null)
                {
                    // AddFieldsInGroup appends to fgDto.GroupFields. A null Fields list leaves the
                    // group with no fields.
                    AddFieldsInGroup(transformedXMLData.FieldGroup.Fields, ref fgDto);
                }
                #endregion

                // Only this one DTO is converted. Its result replaces the empty list created at
                // the start.
                sysTablesEntries = AlveNia.SystemTables.FieldGroup.GetListFromDto(new List<FieldGroupDto>() { fgDto });

            }

            return sysTablesEntries;
        }

        /// <summary>
        /// Appends one new FieldDto per imported field to the group DTO. Field IDs count down from
        /// -1 in input order, so three fields get -1, -2 and -3. List item IDs restart at -1 for
        /// each field.
        /// </summary>
        public static void AddFieldsInGroup(List<FieldInfo> groupFields, ref FieldGroupDto fieldGroupDto)
        {
            int fldTempId = 0;
            FieldDto fldDto;
            ListItemInfo listItemInfo;
            FieldListItemDto listItemDto;
            string shortText;
            string longText;
            int lItemTempId;
            string lItemShortText;
            string lItemLongText;

            foreach (FieldInfo fld in groupFields)
            {
                fldTempId = fldTempId - 1;
                fldDto = new FieldDto();
                #region CommonSystemFields
                fldDto.Deleted = false;
                fldDto.New = true;
                fldDto.DisplayOrder = fld.DisplayOrder;
                fldDto.ExternalID = fld.ExternalID;
                fldDto.Inactive = fld.Inactive;
                #endregion CommonSystemFields
                fldDto.ID = fldTempId;

                #region Texts
                fldDto.EntryTexts = new List<SysTableEntryText>();
                fldDto.Languages = new List<string>();
                foreach (Texts fldText in fld.FieldTexts)
                {
                    fldDto.Languages.Add(fldText.CultureID);

                    shortText = string.Empty;
                    longText = string.Empty;

                    if (!String.IsNullOrEmpty(fldText.DescShort))
                    {
                        shortText = fldText.DescShort.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty);
                    }

                    if (!String.IsNullOrEmpty(fldText.DescLong))
                    {
                        longText = fldText.DescLong.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty);
                    }

                    fldDto.EntryTexts.Add(new SysTableEntryText()
                    {
                        DescShort = shortText,
                        DescLong = longText
                    });
                }
                #endregion Texts

                //FieldType
                fldDto.FieldType = fld.FieldType;
                // Only text, entity-link, calculated and single-list types get extra data here.
                // Any other type keeps common data, texts and FieldType.
                switch (fld.FieldType)
                {
                    case (byte)FieldTypes.Text:
                        // Copied as-is. Export writes an empty string rather than null when there
                        // was no format.
                        fldDto.DisplayFormat = fld.DisplayFormat;
                        break;

                    case (byte)FieldTypes.EntityLink:
                        // Catalogs are looked up only among category type models, by the exported
                        // LinkedCatalogID. Because Select produces longs, FirstOrDefault gives 0
                        // when nothing matches, and LinkedEntityID is then left unset.
                        CatalogItemTypeRepository itemTypeRep = new CatalogItemTypeRepository();
                        List<ItemTypeViewModel> cTypes = itemTypeRep.GetCategoryTypeModels();
                        long ctID = cTypes.Where(x => x.ExternalID == fld.LinkedCatalogID).Select(x => x.ContractTypeID).FirstOrDefault();
                        if (ctID > 0)
                        {
                            fldDto.LinkedEntityID = ctID;
                        }
                        break;

                    case (byte)FieldTypes.CalculatedRealNumber:
                        // The imported formula is not used here. The field is created with "1",
                        // and DecodeFormulaFields later writes the real formula after translating
                        // its external IDs to system IDs.
                        fldDto.Formula = "1";
                        break;

                    case (byte)FieldTypes.CalculatedInteger:
                        fldDto.Formula = "1";
                        break;

                    case (byte)FieldTypes.ListSingle:
                        // A null item list adds no items. Otherwise each item gets a negative
                        // temporary ID: a field with two items gives them -1 and -2. Texts are
                        // cleaned the same way as the group and field texts.
                        if (fld.FieldListItems != null)
                        {
                            lItemTempId = 0;

                            //FieldListItems
                            foreach (ListItemInfo fldListItemInfo in fld.FieldListItems)
                            {
                                lItemTempId = lItemTempId - 1;
                                listItemDto = new FieldListItemDto();
                                #region CommonSystemFields
                                listItemDto.Deleted = false;
                                listItemDto.New = true;
                                listItemDto.DisplayOrder = fldListItemInfo.DisplayOrder;
                                listItemDto.ExternalID = fldListItemInfo.ExternalID;
                                listItemDto.Inactive = fldListItemInfo.Inactive;
                                #endregion CommonSystemFields
                                listItemDto.ID = lItemTempId;
                                #region Texts
                                listItemDto.EntryTexts = new List<SysTableEntryText>();
                                listItemDto.Languages = new List<string>();
                                foreach (Texts lItemText in fldListItemInfo.ListItemTexts)
                                {
                                    listItemDto.Languages.Add(lItemText.CultureID);

                                    lItemShortText = string.Empty;
                                    lItemLongText = string.Empty;

                                    if (!String.IsNullOrEmpty(lItemText.DescShort))
                                    {
                                        lItemShortText = lItemText.DescShort.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty);
                                    }

                                    if (!String.IsNullOrEmpty(lItemText.DescLong))
                                    {
                                        lItemLongText = lItemText.DescLong.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty);
                                    }

                                    listItemDto.EntryTexts.Add(new SysTableEntryText()
                                    {
                                        DescShort = lItemShortText,
                                        DescLong = lItemLongText
                                    });
                                }
                                #endregion Texts

                                fldDto.FieldListItems.Add(listItemDto);
                            }

                        }
                        break;

                    default:
                        break;
                }

                fieldGroupDto.GroupFields.Add(fldDto);
            }

        }

        /// <summary>
        /// Rewrites each placeholder's internal field ID or ID pair into external IDs and keeps the
        /// prefix. For example, with field 12 having external ID "PRICE", "{{{Field.12}}}*2"
        /// becomes "{{{Field.PRICE}}}*2". Parsing follows the same rules as ValidateFormulaFields.
        /// </summary>
        public static string EncodeFormula(string formula)
        {
            string result = formula;
            string input = result;

            Regex rx = new Regex(Regex.Escape("{") + "(.*?)" + Regex.Escape("}}}"));
            if (!String.IsNullOrEmpty(result))
            {
                MatchCollection mc = rx.Matches(result);

                foreach (Match m in mc)
                {
                    string placeholderTextOrig = m.ToString();
                    string resultText = m.ToString();
                    string fldIDsString = string.Empty;
                    string grpIDsString = string.Empty;
                    string fldIDString = string.Empty;

                    if (placeholderTextOrig.Contains("{{{Field."))
                    {
                        fldIDString = placeholderTextOrig.Replace("{{{Field.", string.Empty);
                    }
                    else if (placeholderTextOrig.Contains("{{Group{Field."))
                    {
                        fldIDString = placeholderTextOrig.Replace("{{Group{Field.", string.Empty);
                    }
                    else if (placeholderTextOrig.Contains("{Parent{Group{Field."))
                    {
                        fldIDString = placeholderTextOrig.Replace("{Parent{Group{Field.", string.Empty);
                    }
                    else if (placeholderTextOrig.Contains("{Children{Group{Field."))
                    {
                        fldIDString = placeholderTextOrig.Replace("{Children{Group{Field.", string.Empty);
                    }

                    fldIDString = fldIDString.Replace("}}}", string.Empty);

                    Int64 firstID = 0;
                    Int64 secondID = 0;

                    if (fldIDString.Contains('.'))
                    {
                        string[] objArray = fldIDString.Split('.');
                        firstID = Int64.Parse(objArray[0]);
                        secondID = Int64.Parse(objArray[1]);
                    }
                    else
                    {
                        firstID = Int64.Parse(fldIDString);
                    }

                    // Only positive IDs are looked up. A field that is not found stays null and
                    // yields an empty replacement below.
                    CyleFen.Field firstFld = null;
                    CyleFen.Field secondFld = null;
                    if (firstID > 0)
                    {
                        firstFld = AlveNia.SystemTables.Field.GetEfFieldByID(firstID);
                    }
                    if (secondID > 0)
                    {
                        secondFld = AlveNia.SystemTables.Field.GetEfFieldByID(secondID);
                    }

                    //Replace placeholder (fieldID) with Field externalID
                    string newfldString = string.Empty;

                    // A pair is written only when both fields were found. In the pair case,
                    // "{{Group{Field.3.7}}}" with external IDs "G1" and "F9" becomes
                    // "{{Group{Field.G1.F9}}}". If either field is missing, the ID part is
                    // removed, which leaves "{{Group{Field.}}}".
                    if (fldIDString.Contains('.'))
                    {
                        if (firstFld != null && secondFld != null)
                        {
                            newfldString += firstFld.ExternalID + "." + secondFld.ExternalID;
                        }
                    }
                    else
                    {
                        if (firstFld != null)
                        {
                            newfldString += firstFld.ExternalID;
                        }
                    }

                    // The ID text is replaced inside the matched placeholder first. The whole
                    // placeholder is then replaced in the formula, and String.Replace changes
                    // every occurrence. A placeholder that repeats is therefore rewritten on its
                    // first match, and later identical matches find nothing left to change.
                    resultText = resultText.Replace(fldIDString, newfldString);
                    result = result.Replace(placeholderTextOrig, resultText);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes decoded formulas onto stored calculated fields and saves once. It uses the given
        /// TopContractsV01Entities instance, or otherwise creates one from the value passed through
        /// Utilities.getTestEnvName. The return value is the count from SaveChanges.
        /// </summary>
        public static int DecodeFormulaFields(FieldGroupsXML fieldGroupXML, object contextOrConnectionString = null)
        {
            var context = contextOrConnectionString is TopContractsV01Entities
                ? (TopContractsV01Entities)contextOrConnectionString
                : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            string formula;
            CyleFen.Field efField;

            // Only the two calculated types are handled, and fields with an empty formula are
            // skipped. The imported field is matched to the stored one by external ID, and
            // SingleOrDefault throws if two stored fields share that ID.
            foreach (FieldInfo fldInfo in fieldGroupXML.FieldGroup.Fields.Where(fld => fld.FieldType == (byte)FieldTypes.CalculatedRealNumber || fld.FieldType == (byte)FieldTypes.CalculatedInteger))
            {
                if (!String.IsNullOrEmpty(fldInfo.Formula))
                {
                    // CDATA markers are removed before decoding, as they are for the texts in
                    // GetFieldGroupsToSave.
                    formula = fldInfo.Formula.Replace("<![CDATA[", string.Empty).Replace("]]>", string.Empty);
                    efField = context.Fields.SingleOrDefault(fld => fld.ExternalID == fldInfo.ExternalID);

                    efField.Formula = DecodeFormula(formula);
                }
            }

            return context.SaveChanges();

        }

        /// <summary>
        /// Reverse of EncodeFormula: each external ID in a placeholder is replaced by the system
        /// field ID that GetFieldIDByExternalID returns. If "PRICE" resolves to 45,
        /// "{{{Field.PRICE}}}*2" becomes "{{{Field.45}}}*2". Splitting on '.' means an external ID
        /// that contains a dot is read as a pair.
        /// </summary>
        public static string DecodeFormula(string encodedFormula)
        {
            string result = encodedFormula;
            string input = result;

            Regex rx = new Regex(Regex.Escape("{") + "(.*?)" + Regex.Escape("}}}"));
            if (!String.IsNullOrEmpty(result))
            {
                MatchCollection mc = rx.Matches(result);

                foreach (Match m in mc)
                {
                    string placeholderTextOrig = m.ToString();
                    string resultText = m.ToString();
                    string fldIDsString = string.Empty;
                    string grpIDsString = string.Empty;
                    string fldIDString = string.Empty;
                    string firstIDString = string.Empty;
                    string secondIDString = string.Empty;

                    if (placeholderTextOrig.Contains("{{{Field."))
                    {
                        fldIDString = placeholderTextOrig.Replace("{{{Field.", string.Empty);
                    }
                    else if (placeholderTextOrig.Contains("{{Group{Field."))
                    {
                        fldIDString = placeholderTextOrig.Replace("{{Group{Field.", string.Empty);
                    }
                    else if (placeholderTextOrig.Contains("{Parent{Group{Field."))
                    {
                        fldIDString = placeholderTextOrig.Replace("{Parent{Group{Field.", string.Empty);
                    }
                    else if (placeholderTextOrig.Contains("{Children{Group{Field."))
                    {
                        fldIDString = placeholderTextOrig.Replace("{Children{Group{Field.", string.Empty);
                    }

                    fldIDString = fldIDString.Replace("}}}", string.Empty);

                    // Unlike the encode side, the parts are kept as strings, because they are
                    // external IDs rather than numbers. No parsing happens, so no FormatException
                    // is possible here.
                    if (fldIDString.Contains('.'))
                    {
                        string[] objArray = fldIDString.Split('.');
                        firstIDString = objArray[0];
                        secondIDString = objArray[1];
                    }
                    else
                    {
                        firstIDString = fldIDString;
                    }

                    long firstSysFieldID = 0;
                    long secondSysFieldID = 0;

                    if (!String.IsNullOrEmpty(firstIDString))
                    {
                        firstSysFieldID = AlveNia.SystemTables.Field.GetFieldIDByExternalID(firstIDString);
                    }

                    if (!String.IsNullOrEmpty(secondIDString))
                    {
                        secondSysFieldID = AlveNia.SystemTables.Field.GetFieldIDByExternalID(secondIDString);
                    }

                    //Replace placeholder (fieldID) with SYSFieldID
                    string newfldString = string.Empty;

                    // A pair is written only when both IDs resolve to values above 0. Otherwise
                    // the ID part is removed. A single reference gets the looked-up value with no
                    // check, so an empty part or a lookup result of 0 puts "0" into the formula.
                    if (fldIDString.Contains('.'))
                    {
                        if (firstSysFieldID > 0 && secondSysFieldID > 0)
                        {
                            newfldString += firstSysFieldID + "." + secondSysFieldID;
                        }
                    }
                    else
                    {
                        newfldString += firstSysFieldID;
                    }

                    // Works the same way as in EncodeFormula: the ID text is replaced inside the
                    // placeholder, and then every copy of that placeholder in the formula is
                    // replaced.
                    resultText = resultText.Replace(fldIDString, newfldString);
                    result = result.Replace(placeholderTextOrig, resultText);
                }
            }

            return result;
        }
    }
}
