/*
 * Turns a stored field group into a view model for one culture. It copies the group's flags,
 * substituting defaults for unset values, picks the group's localized name, collects the role IDs
 * allowed to view or edit, and builds the Fields list. A standard field becomes one entry. An
 * entity-link field is expanded into sorted copies of the linked catalog's fields, taken from
 * application-wide cached data. The two-ID indexer then finds an entry either by field ID alone,
 * or by catalog field ID together with the link field it was copied for.
 */
using System;
using System.Collections.Generic;
using BelneVio.Diagnostics;
using System.Linq;

namespace AlveNia.Models.ContractFieldGroupModels
{
    public class FieldGroupViewModel
    {
        /// <summary>
        /// Tag passed as the first argument to every Logger call in this class.
        /// </summary>
        private const string CLASSNAME = "AlveNia.Models.ContractFieldGroupModels-FieldGroupViewModel";

        /// <summary>
        /// Holds both standard fields and catalog-field copies produced from entity-link fields.
        /// Copies carry AssociatedToFieldID, which the indexer uses to tell them apart.
        /// </summary>
        public List<ContractFieldViewModel> Fields { get; internal set; }
        public bool SingleRecord { get; set; }
        public bool DisplayIndependent { get; set; }
        public string FieldGroupName { get; internal set; }
        public int? DisplayOrder { get; internal set; }
        public string ExternalID { get; internal set; }
        public bool Inactive { get; internal set; }
        public string FieldGroupDescription { get; internal set; }
        public bool AllowToAllRoles { get; internal set; }
        /// <summary>
        /// Both role lists stay empty when AllowToAllRoles is true, because the role map is only
        /// read otherwise.
        /// </summary>
        public List<int> RoleIDsVisible { get; internal set; }
        public List<int> RoleIDsEditable { get; internal set; }

        public long EntryId { get; internal set; }
        public bool DisplayInDescendants { get; set; }
        public bool HideFromContractSummary { get; set; }
        public bool HideFromContract { get; set; }
        public bool ShowInSearchResults { get; set; }
        public bool ShowInDashboardTable { get; set; }
        /// <summary>
        /// Set to long.MaxValue when the stored group has no page size, so an unset value compares
        /// larger than any real size.
        /// </summary>
        public long MaxPageSize { get; set; }

        /// <summary>
        /// Initializes an empty FieldGroupViewModel
        /// </summary>
        public FieldGroupViewModel()
        {
            // Only the lists are created here. Every other property keeps its type default until a
            // caller sets it.
            initLists();
        }

        /// <summary>
        /// Initializes lists inside FieldGroupViewModelClass, to avoid null-reference errors when attempting to populate
        /// Fields, RoleIDsVisible and RoleIDsEditable.
        /// </summary>
        private void initLists()
        {
            RoleIDsVisible = new List<int>();
            RoleIDsEditable = new List<int>();
            Fields = new List<ContractFieldViewModel>();
        }

        /// <summary>
        /// Initialize the FieldGroupViewModel with FieldGroupViewModel
        /// </summary>
        /// <param name="fieldGroup"></param>
        /// <param name="cultureID"></param>
        public FieldGroupViewModel(CyleFen.FieldGroup fieldGroup, string cultureID)
        {
            Logger.WriteGeneralVerbose(CLASSNAME, "Initializing FieldGroupViewModel with field-group #{0} and cultureID {1}",
                (fieldGroup != null) ? fieldGroup.FieldGroupID.ToString() : "null", cultureID);

            // The role and field loops below add to these lists, so they must exist first.
            initLists();

            //DisplayOrder, Inactive and ExternalID have the same data for all languages.
            DisplayOrder = fieldGroup.DisplayOrder;
            Inactive = fieldGroup.Inactive;
            ExternalID = fieldGroup.ExternalID;
            EntryId = fieldGroup.FieldGroupID;
            // Unset flags fall back to defaults. SingleRecord, DisplayIndependent,
            // DisplayInDescendants, ShowInSearchResults and ShowInDashboardTable default to true.
            // The two Hide flags below default to false.
            SingleRecord = (fieldGroup.SingleRecord == null) ? true : (bool)fieldGroup.SingleRecord;
            DisplayIndependent = (fieldGroup.DisplayIndependent == null) ? true : (bool)fieldGroup.DisplayIndependent;
            DisplayInDescendants = (fieldGroup.DisplayInDescendants == null) ? true : (bool)fieldGroup.DisplayInDescendants;
            HideFromContractSummary = (fieldGroup.HideFromContractSummary == null ? false : (bool)fieldGroup.HideFromContractSummary);
            HideFromContract = (fieldGroup.HideFromContract == null ? false : (bool)fieldGroup.HideFromContract);
            ShowInSearchResults = (fieldGroup.ShowInSearchResults == null) ? true : (bool)fieldGroup.ShowInSearchResults;
            ShowInDashboardTable = (fieldGroup.ShowInDashboardTable == null) ? true : (bool)fieldGroup.ShowInDashboardTable;
            MaxPageSize = (fieldGroup.MaxPageSize == null) ? long.MaxValue : (long)fieldGroup.MaxPageSize;

            //localization dependant info
            CyleFen.FieldGroupsLNG fieldGroupLang = fieldGroup.FieldGroupsLNGs.Where(lng => lng.CultureId.Trim() == cultureID).SingleOrDefault();
            // SingleOrDefault returns null when the group has no text for this culture, which
            // leaves the name and description null; it throws if more than one row matches.
            // Culture ids are trimmed before comparing, so padded values still match.
            FieldGroupName = fieldGroupLang?.DescShort;
            FieldGroupDescription = fieldGroupLang?.DescLong;

            Logger.WriteGeneralVerbose(CLASSNAME, "Checking roles...");

            // Only a RolesVisibility of exactly 1 sets AllowToAllRoles. Any other value makes the
            // per-role map below decide.
            AllowToAllRoles = (fieldGroup.RolesVisibility == 1);

            //RoleIDsEditable is not populated if AllowToAllRoles == true
            if (!AllowToAllRoles)
            {
                foreach (CyleFen.FieldGroupsRolesMAP roleMap in fieldGroup.FieldGroupsRolesMAPs)
                {
                    // View and edit are checked independently, so a role can end up in either
                    // list, both or neither. Edit rights do not add the role to the visible list.
                    if (roleMap.AllowEdit) RoleIDsEditable.Add((int)roleMap.RoleID);
                    if (roleMap.AllowView) RoleIDsVisible.Add((int)roleMap.RoleID);
                }
            }

            Logger.WriteGeneralVerbose(CLASSNAME, "AllowToAllRoles={0}, RoleIDsEditable=[{1}], RoleIDsVisible=[{2}]. Now checking fields...",
                AllowToAllRoles, String.Join(",", RoleIDsEditable), String.Join(",", RoleIDsVisible));

            // Each field either expands into catalog copies (entity link) or adds exactly one
            // standard entry.
            foreach (CyleFen.Field field in fieldGroup.Fields)
            {
                // The field's text is looked up in the shared CachedData.FieldsLNG, not through
                // the field itself. SingleOrDefault yields null when there is no text and throws
                // when two rows match.
                var fieldLangs = CachedData.FieldsLNG.Where(lng => lng.FieldID == field.FieldID && lng.CultureId.Trim() == cultureID).SingleOrDefault();

                // The entity-link field itself is never added to Fields. If its linked entity has
                // no entry in CatalogFieldToCreateDefault, it contributes nothing.
                if (field.FieldType == (long)BelneVio.FieldTypes.EntityLink)
                {
                    Logger.WriteGeneralVerbose(CLASSNAME, "Initializing Entity-Type Fields #{0}", field.FieldID);

                    if (ApplicationCachedData.CatalogFieldToCreateDefault != null
                        && ApplicationCachedData.CatalogFieldToCreateDefault.Any(fldid => fldid.Key == field.LinkedEntityID))
                    {
                        // Single is safe from a missing key after the Any check above, but it
                        // throws if two entries share the key.
                        CatalogFieldsToCopyInContract catalogFieldData =
                                ApplicationCachedData.CatalogFieldToCreateDefault.Single(fldid => fldid.Key == field.LinkedEntityID).Value;
                        List<CyleFen.Field> catalogFields = catalogFieldData.Fields;

                        // Sort catalog fields
                        if (catalogFields.Count > 0)
                        {
                            // One missing DisplayOrder switches the whole list to ordering by
                            // localized short name, where a field without a name sorts first.
                            // Example: orders 2, null, 1 give name order; orders 2, 3, 1 give 1,
                            // 2, 3.
                            if (catalogFields.Any(fd => fd.DisplayOrder == null))
                            {
                                catalogFields = catalogFields.OrderBy(fd =>
                                    fd.FieldsLNGs.FirstOrDefault(cul => cul.CultureId.Trim() == cultureID)?.DescShort).ToList();
                            }
                            else
                            {
                                catalogFields = catalogFields.OrderBy(fd => fd.DisplayOrder).ToList();
                            }
                        }
                        		
                        Logger.WriteGeneralVerbose(CLASSNAME, "Preparing copies of entity fields");

                        foreach (CyleFen.Field catalogField in catalogFields)
                        {
                            // The constructor receives the outer group's text and the link field's
                            // text, not the catalog field's own. The catalog field's own names are
                            // stored separately below.
                            ContractFieldViewModel contractFields = new ContractFieldViewModel(catalogField, cultureID, fieldGroupLang, fieldLangs);
                            var fieldGroupLangCatalog = catalogField.FieldGroup.FieldGroupsLNGs.Where(lng => lng.CultureId.Trim() == cultureID).SingleOrDefault();
                            var catalogFieldLangs = CachedData.FieldsLNG.Where(lng => lng.FieldID == catalogField.FieldID && lng.CultureId.Trim() == cultureID).SingleOrDefault();
                            contractFields.AssociatedToFieldID = field.FieldID;
                            // Every copy from one link field takes that field's display order, so
                            // their relative order in Fields is the insertion order set by the
                            // sort above.
                            contractFields.DisplayOrder = field.DisplayOrder;
                            contractFields.LinkedEntityID = (field.LinkedEntityID == null ? 0 : (long)field.LinkedEntityID);
                            // A missing text for this culture leaves the name null.
                            contractFields.CatalogFieldGroupName = fieldGroupLangCatalog?.DescShort;
                            contractFields.CatalogFieldName = catalogFieldLangs?.DescShort;
                            contractFields.CatalogFieldType = catalogField.FieldType;
                            contractFields.HideFromContractFullTable = (catalogField.HideFromContractFullTable == null ? false : (bool)catalogField.HideFromContractFullTable);
                            contractFields.HideFromContractSummaryTable = (catalogField.HideFromContractSummaryTable == null ? false : (bool)catalogField.HideFromContractSummaryTable);
                            // Only catalog fields listed as defaults get the editable, selector
                            // and default flags. Others keep what the constructor gave them.
                            if (catalogFieldData.DefaultCatalogFields.Any(fld => fld.FieldID == catalogField.FieldID))
                            {
                                DefaultCatalogField defaultCatalogField = catalogFieldData.DefaultCatalogFields.Single(fld => fld.FieldID == catalogField.FieldID);
                                contractFields.IsEditable = defaultCatalogField.IsEditable;
                                contractFields.IsSelectorField = defaultCatalogField.IsSelectorField;
                                contractFields.IsDefaultEntityField = true;
                            }

                            Fields.Add(contractFields);
                        }
                    }
                }
                else
                {
                    Logger.WriteGeneralVerbose(CLASSNAME, "Initializing Standard Fields #{0}", field.FieldID);

                    // A standard field is added with its own text and the group's text.
                    Fields.Add(new ContractFieldViewModel(field, cultureID, fieldGroupLang, fieldLangs));

                    // Default flags are checked only when at least one contract type mapped to
                    // this group is a catalog.
                    if (fieldGroup.FieldGroupsContractTypesMAPs.Any(cTypeMap => cTypeMap.ContractType.IsCatalog == true))
                    {
                        // Last() is the entry added just above, so the flags below apply to this
                        // field.
                        ContractFieldViewModel lastAddedField = Fields.Last();
                        // SingleOrDefault throws if more than one default row for this field
                        // exists; the Any check ensures it does not return null.
                        if (field.ContractTypesFieldsToCreateDefaults != null &&
                            field.ContractTypesFieldsToCreateDefaults.Any(f => f.FieldID == field.FieldID))
                        {
                            CyleFen.ContractTypesFieldsToCreateDefault fieldDefault
                                = field.ContractTypesFieldsToCreateDefaults.SingleOrDefault(f => f.FieldID == field.FieldID);
                            // The field becomes the selector only when the default's contract type
                            // names this same field as its selector.
                            if (fieldDefault.ContractType.SelectorFieldID == field.FieldID)
                            {
                                lastAddedField.IsSelectorField = true;
                            }

                            lastAddedField.IsEditable = fieldDefault.Editable;
                            lastAddedField.IsDefaultEntityField = true;
                        }
                    }
                }
            }
        }

        //can be multiple fields with same FieldID but different CatalogFieldID.

        /// <summary>
        /// How to use: 
        /// FieldGroupViewModel fieldgroup = new FieldGroupViewModel();
        /// ContractFieldViewModel fieldForCatalog =  fieldgroup[fieldID, catalogfieldID];
        /// 
        /// If 0 is passed as CatalogFieldID it returns the information
        /// for the regular field, if a field with the given IDs is not found
        /// an IndexOutOfRangeException is thrown.
        /// </summary>
        /// <param name="FieldID"></param>
        /// <param name="CatalogFieldID"></param>
        /// <returns></returns>
        public ContractFieldViewModel this[long FieldID, long CatalogFieldID]
        {
            get
            {
                // Fields has an internal setter, so it can be set to null within the assembly.
                // That case is reported the same way as a failed lookup.
                if (Fields == null)
                    throw new System.IndexOutOfRangeException();

                ContractFieldViewModel result = null;

                // With 0, any entry whose EntryId equals FieldID matches, and the first in list
                // order wins. Example: this[7, 0] looks for EntryId 7, while this[7, 12] looks for
                // EntryId 12 copied for link field 7.
                if (CatalogFieldID == 0)
                    result = Fields.FirstOrDefault<ContractFieldViewModel>(fld => fld.EntryId == FieldID);

                // With a nonzero CatalogFieldID, EntryId and AssociatedToFieldID must both match.
                if (CatalogFieldID != 0)
                    result = Fields.FirstOrDefault<ContractFieldViewModel>(fld => fld.EntryId == CatalogFieldID && fld.AssociatedToFieldID == FieldID);
                
                //may be null if a field with the given IDs is not found.
                if (result == null) 
                    throw new System.IndexOutOfRangeException();
                return result;
            }
        }
    }
}
