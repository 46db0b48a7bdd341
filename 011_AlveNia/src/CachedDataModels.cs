/*
 * Builds per-culture cache objects from entity records for contract fields, field groups, saved
 * searches, dashboard buttons and application rows. Most of the logic is in the
 * ContractFieldGroupCache constructor. It walks a group's fields and turns each plain field into
 * one ContractFieldCache. Each EntityLink field is replaced by the linked catalog's fields, taken
 * from ApplicationCachedData.CatalogFieldToCreateDefault. Language rows are looked up in the
 * shared CachedData.FieldsLNG, which must already be loaded, because the LINQ query over it throws
 * on null. The other classes are mostly property holders filled from a record or DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BelneVio;
using CyleFen;
using System.Collections.Concurrent;
using AlveNia.Models.DashboardButtonModels;
using System.Globalization;

namespace AlveNia
{
    /// <summary>
    /// Holds a template's file name, name and description with two lists of contract type IDs;
    /// nothing in this class checks the two lists against each other.
    /// </summary>
    public class WordTemplates
    {
        public string FileName { set; get; }
        public string TemplateName { set; get; }
        public string TemplateDescription { set; get; }
        public List<long> AllowedContractTypes { set; get; }
        public List<long> ForbiddenContractTypes { set; get; }

        /// <summary>
        /// Both lists start empty, so callers can add IDs without null checks.
        /// </summary>
        public WordTemplates()
        {
            AllowedContractTypes = new List<long>();
            ForbiddenContractTypes = new List<long>();
        }
        
    }

    /// <summary>
    /// Keys field groups of one contract type by a language string; the dictionary starts empty and
    /// is filled by callers.
    /// </summary>
    public class ContractTypeFieldGroupsMap
    {
        public long ContractTypeID { get; set; }
        public Dictionary<string, List<FieldGroup>> FieldGroupsByLang { get; set; }

        public ContractTypeFieldGroupsMap()
        {
            FieldGroupsByLang = new Dictionary<string, List<FieldGroup>>();
        }
    }

    /// <summary>
    /// One display row for a field. The catalog properties, AssociatedToFieldID and LinkedEntityID
    /// are set only when ContractFieldGroupCache expands an EntityLink field; for plain fields they
    /// stay at 0 or null.
    /// </summary>
    public class ContractFieldCache
    {
        public bool HideFromContractSummaryTable { get; set; }
        public bool HideFromContractFullTable { get; set; }
        public long LinkedEntityID { get; set; }

        public long EntryId { get; set; }
        public bool IsEditable { get; set; }
        public long AssociatedToFieldID { get; set; }

        public bool IsSelectorField { get; set; }
        public bool IsDefaultEntityField { get; set; }

        //fields fron catalog structure - specific of default contract fields
        public string CatalogFieldName { get; set; }
        public string CatalogFieldGroupName { get; set; }

        //Catalog structure fields
        public string FieldName { get; internal set; }
        /// <summary>
        /// Computed on every read from FieldName and not stored, so it follows any later change to
        /// FieldName; a null FieldName is passed through to the utility as is.
        /// </summary>
        public string FieldNameRTLForFormula
        {
            get
            {
                return Utilities.FlipRTLCharAndUnify(this.FieldName);
            }
        }
        public string FieldDescription { get; internal set; }

        /// <summary>
        /// ScriptIgnore keeps the raw byte out of JavaScriptSerializer output; the localized
        /// FieldTypeName is serialized instead.
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        public byte FieldType { get; set; }
        public string FieldTypeName { get; internal set; }

        //Field group catalog fields
        public string FieldGroupName { get; internal set; }
        public string FieldGroupDescription { get; internal set; }

        [System.Web.Script.Serialization.ScriptIgnore]
        public byte CatalogFieldType { get; set; }

        public string ExternalID { get; internal set; }

        public bool Mandatory { get; internal set; }
        public string DisplayFormat { get; internal set; }
        public string DefaultValue { get; internal set; }
        public bool IsWholeNumber { get; internal set; }
        public float? MinimumNumericValue { get; internal set; }
        public float? MaximumNumericValue { get; internal set; }
        public bool ShowInSearchResults { get; internal set; }

        /// <summary>
        /// Indicates if this field -must not- be displayed in the contract field editor. All other functions are not influenced by this (search, summary table etc.)
        /// </summary>
        public bool Hidden { get; internal set; }

        public ContractFieldCache() { }

        /// <summary>
        /// Null settings on the record fall back as follows: Mandatory, IsWholeNumber and Hidden to
        /// false, and ShowInSearchResults to true. IsEditable starts true and IsDefaultEntityField
        /// false, and ContractFieldGroupCache overrides both afterwards for default-entity fields.
        /// </summary>
        public ContractFieldCache(Field field, string cultureID, FieldGroupsLNG lngFieldGroupEntry, FieldsLNG lngFieldEntry)
        {
            this.IsEditable = true;
            this.IsDefaultEntityField = false;
            this.AssociatedToFieldID = 0;

            this.ExternalID = field.ExternalID;
            this.Mandatory = field.Mandatory ?? false;
            this.DisplayFormat = field.DisplayFormat;
            this.DefaultValue = field.DefaultValue;
            this.IsWholeNumber = field.IsWholeNumber ?? false;
            this.MinimumNumericValue = field.MinimumNumericValue;
            this.MaximumNumericValue = field.MaximumNumericValue;
            this.ShowInSearchResults = field.ShowInSearchResults ?? true;
            this.Hidden = field.Hidden ?? false;

            this.EntryId = field.FieldID;
            
            // Any exception while reading the language row is swallowed, so the name and
            // description stay null instead of failing the whole constructor.
            try
            {
                if (lngFieldGroupEntry != null)
                {
                    this.FieldGroupName = lngFieldGroupEntry.DescShort;
                    this.FieldGroupDescription = lngFieldGroupEntry.DescLong;
                }
            }
            catch
            {
            }

            try
            {
                if (lngFieldEntry != null)
                {
                    this.FieldName = lngFieldEntry.DescShort;
                    this.FieldDescription = lngFieldEntry.DescLong;
                }
            }
            catch
            {
            }

            
            // new CultureInfo throws for an unknown culture name. The key is built from the enum
            // name: an EntityLink field gives "FieldTypeEntityLink", while a byte with no enum
            // member formats as digits. GetString returns null when the key is missing.
            System.Resources.ResourceSet resSet = ValriBex.RscMain.ResourceManager.GetResourceSet(new CultureInfo(cultureID), true, true);
            this.FieldTypeName = resSet.GetString("FieldType" + ((FieldTypes)field.FieldType).ToString());

            this.FieldType = field.FieldType;
            
        }

    }

    /// <summary>
    /// Cached view of one field group in one culture, with role access and the flattened list of
    /// field rows, including fields expanded from linked catalogs.
    /// </summary>
    public class ContractFieldGroupCache
    {
        public ContractFieldGroupCache()
        {
            initLists();
        }

        /// <summary>
        /// Both constructors call this, so the three lists are never null, even when the group has
        /// no roles or fields.
        /// </summary>
        private void initLists()
        {
            this.RoleIDsVisible = new List<int>();
            this.RoleIDsEditable = new List<int>();
            this.FieldsCache = new List<ContractFieldCache>();
        }

        /// <summary>
        /// Null group settings default to true for SingleRecord, DisplayIndependent,
        /// DisplayInDescendants, ShowInSearchResults and ShowInDashboardTable, and to false for
        /// both Hide flags. MaxPageSize defaults to Int64.MaxValue.
        /// </summary>
        public ContractFieldGroupCache(CyleFen.FieldGroup fieldGroup, string cultureID)
        {
            initLists();

            this.DisplayOrder = fieldGroup.DisplayOrder;
            this.Inactive = fieldGroup.Inactive;
            this.ExternalID = fieldGroup.ExternalID;
            this.EntryId = fieldGroup.FieldGroupID;
            this.SingleRecord = fieldGroup.SingleRecord ?? true;
            this.DisplayIndependent = fieldGroup.DisplayIndependent ?? true;
            this.DisplayInDescendants = fieldGroup.DisplayInDescendants ?? true;
            this.HideFromContractSummary = fieldGroup.HideFromContractSummary ?? false;
            this.HideFromContract = fieldGroup.HideFromContract ?? false;
            this.ShowInSearchResults = fieldGroup.ShowInSearchResults ?? true;
            this.ShowInDashboardTable = fieldGroup.ShowInDashboardTable ?? true;
            this.MaxPageSize = fieldGroup.MaxPageSize ?? Int64.MaxValue;

            // SingleOrDefault throws if two entries match the culture after trimming, and yields
            // null when none match, which leaves the group name and description null.
            var lng = fieldGroup.FieldGroupsLNGs.Where(lngEntry => (lngEntry.CultureId.Trim() == cultureID)).SingleOrDefault();

            this.FieldGroupName = lng?.DescShort;
            this.FieldGroupDescription = lng?.DescLong;

            // With VisibleToAll both role lists stay empty, so callers must check AllowToAllRoles
            // first. Empty lists alone would otherwise read as no access.
            this.AllowToAllRoles = fieldGroup.RolesVisibility == (byte)BelneVio.FieldGroupRoleVisibility.VisibleToAll ? true : false;
            //if there are no special roles, all roles have full access on the field group
            if (!this.AllowToAllRoles)
            {
                // Each map row can add its role to either list or to both; a row with both flags
                // false adds nothing. Repeated rows for one role are not merged.
                foreach (var rl in fieldGroup.FieldGroupsRolesMAPs)
                {
                    if (rl.AllowEdit == true)
                    {
                        this.RoleIDsEditable.Add((int)rl.RoleID);
                    }

                    if (rl.AllowView == true)
                    {
                        this.RoleIDsVisible.Add((int)rl.RoleID);
                    }

                }
            }


            foreach (CyleFen.Field field in fieldGroup.Fields)
            {
                // The trimmed CultureId is compared with cultureID unchanged, so cultureID must be
                // passed without padding. Two rows for the same field and culture make
                // SingleOrDefault throw.
                var lngf = (
                            from lf in CachedData.FieldsLNG
                            where lf.FieldID == field.FieldID && lf.CultureId.Trim() == cultureID
                            select lf
                        ).SingleOrDefault();

                // An EntityLink field is never added itself. It contributes the linked catalog's
                // fields only when the catalog map exists and has an entry for its LinkedEntityID;
                // otherwise it adds nothing.
                if (field.FieldType == (byte)BelneVio.FieldTypes.EntityLink)
                {
                    if (ApplicationCachedData.CatalogFieldToCreateDefault != null)
                    {
                        // A null LinkedEntityID matches no key. Single then re-scans the map for
                        // the entry that Any already found.
                        if (ApplicationCachedData.CatalogFieldToCreateDefault.Any(fldid => (fldid.Key == field.LinkedEntityID) && (field.LinkedEntityID != null)) == true)
                        {
                            CatalogFieldsToCopyInContract cfields = ApplicationCachedData.CatalogFieldToCreateDefault.Where(fldid => (fldid.Key == field.LinkedEntityID) && (field.LinkedEntityID != null)).Single().Value;
                            var lCatalogFields = cfields.Fields;

                            //sort fields for themeselect building.
                            if (lCatalogFields.Count > 0)
                            {
                                if (lCatalogFields.Any(fd => fd. DisplayOrder == null))
                                {
                                    // When any catalog field lacks a DisplayOrder, the whole list
                                    // is sorted by short name in this culture instead. A field
                                    // with no language row for the culture makes FirstOrDefault
                                    // return null, and that field then sorts with a null key.
                                    lCatalogFields = lCatalogFields.OrderBy(fd => { return fd.FieldsLNGs.FirstOrDefault(cul => cul.CultureId.Trim() == cultureID)?.DescShort; } ).ToList();

                                }
                                else 
                                {    
                                    // OrderBy is stable, so catalog fields with equal DisplayOrder
                                    // keep their original list order.
                                    lCatalogFields = lCatalogFields.OrderBy(fd => fd.DisplayOrder).ToList();
                                }
                            }
                                
                            foreach (var catalogField in lCatalogFields)
                            {
                                // The containing group's and the linking field's language rows are
                                // passed here, so FieldName and FieldGroupName show the EntityLink
                                // field's names. Settings such as Mandatory and EntryId come from
                                // the catalog field, and the catalog's own names go into
                                // CatalogFieldName and CatalogFieldGroupName below.
                                ContractFieldCache field_cache = new ContractFieldCache(catalogField, cultureID, lng, lngf);

                                //make up for missing search field group lng description - not in database
                                var lng2 = catalogField.FieldGroup.FieldGroupsLNGs.Where(lngEntry => (lngEntry.CultureId.Trim() == cultureID)).SingleOrDefault();
                                
                                var lngf2 = (
                                            from lf in CachedData.FieldsLNG
                                            where lf.FieldID == catalogField.FieldID && lf.CultureId.Trim() == cultureID
                                            select lf
                                        ).SingleOrDefault();

                                //update catalog field info
                                field_cache.AssociatedToFieldID = field.FieldID;
                                // AssociatedToFieldID ties each copied catalog field to the
                                // EntityLink field that brought it in; a null LinkedEntityID would
                                // store 0.
                                field_cache.LinkedEntityID = field.LinkedEntityID ?? 0;
                                // lng2 and lngf2 come from SingleOrDefault, so a missing language
                                // row in the catalog leaves the matching name null.
                                field_cache.CatalogFieldGroupName = lng2?.DescShort;
                                field_cache.CatalogFieldName = lngf2?.DescShort;
                                field_cache.CatalogFieldType = catalogField.FieldType;
                                field_cache.HideFromContractFullTable = catalogField.HideFromContractFullTable ?? false;
                                // Null table-hiding flags on the catalog field default to showing
                                // the field.
                                field_cache.HideFromContractSummaryTable = catalogField.HideFromContractSummaryTable ?? false;

                                //mark as editable/default entity field if required
                                if (cfields.DefaultCatalogFields.Any(fld => fld.FieldID == catalogField.FieldID) == true)
                                {
                                    // Only catalog fields listed in DefaultCatalogFields take
                                    // their editability and selector flag from that entry. Others
                                    // keep IsEditable true and IsSelectorField false from the
                                    // constructor. Single throws if the list holds the same
                                    // FieldID twice.
                                    var cachedsearchField = cfields.DefaultCatalogFields.Where(fld => fld.FieldID == catalogField.FieldID).Single();
                                    field_cache.IsEditable = cachedsearchField.IsEditable;
                                    field_cache.IsSelectorField = cachedsearchField.IsSelectorField;
                                    field_cache.IsDefaultEntityField = true;
                                }

                                this.FieldsCache.Add(field_cache);
                            }
                        }
                    }

                }
                else
                {
                    // Plain fields are added as they are. They are then marked as default-entity
                    // fields when the group is mapped to at least one catalog contract type.
                    this.FieldsCache.Add(new ContractFieldCache(field, cultureID, lng, lngf));
                    if (fieldGroup.FieldGroupsContractTypesMAPs.Any(cTypeMap => cTypeMap.ContractType.IsCatalog == true) == true)
                    {
                        // Last() is the entry added just above, so the flags set below apply to
                        // this field.
                        ContractFieldCache lastCachedField = this.FieldsCache.Last();

                        if (field.ContractTypesFieldsToCreateDefaults.Any(f => f.FieldID == field.FieldID) == true)
                        {
                            // Any has already proved a match, so cFieldDefault is not null here.
                            // SingleOrDefault still throws if two default rows share this FieldID.
                            CyleFen.ContractTypesFieldsToCreateDefault cFieldDefault = field.ContractTypesFieldsToCreateDefaults.Where(f => f.FieldID == field.FieldID).SingleOrDefault();

                            // IsSelectorField is set only when the row's contract type names this
                            // field as its selector. Otherwise it keeps the constructor's false,
                            // while editability always comes from the row.
                            if (cFieldDefault.ContractType.SelectorFieldID == field.FieldID) lastCachedField.IsSelectorField = true;
                            lastCachedField.IsEditable = cFieldDefault.Editable;
                            lastCachedField.IsDefaultEntityField = true;
                        }

                    }
                }

            }

        }

        public List<ContractFieldCache> FieldsCache { get; internal set; }
        public Boolean SingleRecord { get; set; }
        public Boolean DisplayIndependent { get; set; }
        public string FieldGroupName { get; internal set; }
        public Int32? DisplayOrder { get; internal set; }
        public string ExternalID { get; internal set; }
        public Boolean Inactive { get; internal set; }
        public string FieldGroupDescription { get; internal set; }

        public Boolean AllowToAllRoles { get; internal set; }
        public List<int> RoleIDsVisible { get; internal set; }
        public List<int> RoleIDsEditable { get; internal set; }

        public long EntryId { get; internal set; }
        public bool DisplayInDescendants { get; set; }

        public bool HideFromContractSummary { get; set; }
        public bool HideFromContract { get; set; }
        public bool ShowInSearchResults { get; set; }
        public bool ShowInDashboardTable { get; set; }
        public long MaxPageSize { get; set; }
    }

    /// <summary>
    /// Pairs a catalog's fields with the subset marked as defaults. Only DefaultCatalogFields is
    /// created here; Fields starts null and must be set before ContractFieldGroupCache reads its
    /// Count.
    /// </summary>
    public class CatalogFieldsToCopyInContract
    {
        public List<CyleFen.Field> Fields { get; set; }
        public List<DefaultCatalogField> DefaultCatalogFields { get; set; }

        public CatalogFieldsToCopyInContract()
        {
            DefaultCatalogFields = new List<DefaultCatalogField>();
        }

    }

    public class DefaultCatalogField
    {
        public long FieldID { get; set; }
        public bool IsEditable { get; set; }
        public int? ColumnNumber { get; set; }
        public bool IsSelectorField { get; set; }

    }

    /// <summary>
    /// Three tick counts kept side by side; no logic in this class compares or updates them.
    /// </summary>
    public class CacheTimeFlags
    {
        public Int64 CacheContractsStructureTicks { get; set; }
        public Int64 CacheContractDisplayTicks { get; set; }
        public Int64 CacheCatalogStructureTicks { get; set; }
    }

    public class SavedSearchesCache
    {
        public Int64 ID { get; set; }
        public string Name { get; set; }
        public string Desc { get; set; }
        public Int64 UserId { get; set; }
        public bool Shared { get; set; }

        public SavedSearchesCache()
        {

        }
        /// <summary>
        /// A null Shared becomes false and a null UserId becomes 0; other values go through
        /// Convert.
        /// </summary>
        public SavedSearchesCache(CyleFen.SaveSearch efSaveSearch)
        {
            this.ID = efSaveSearch.SearchId;
            this.Name = efSaveSearch.Name;
            this.Desc = efSaveSearch.Description;
            this.Shared = (efSaveSearch.Shared == null) ? false : Convert.ToBoolean(efSaveSearch.Shared);
            this.UserId = efSaveSearch.UserId == null ? 0 : Convert.ToInt64(efSaveSearch.UserId);
        }
    }

    public class DashboardButtonCache
    {
        public long? SearchId { get; set; }
        public int DisplaySeriesType { get; set; }
        public int ElementType { get; set; }
        public string ChartTitle { get; set; }

        public DashboardButtonCache() { }

        /// <summary>
        /// Copies the four chart properties directly from the dashboard element.
        /// </summary>
        public DashboardButtonCache(CyleFen.DashboardElement dashboardButton)
        {
            this.ChartTitle = dashboardButton.ChartTitle;
            this.DisplaySeriesType = dashboardButton.DisplaySeriesType;
            this.ElementType = dashboardButton.ElementType;
            this.SearchId = dashboardButton.SearchId;
        }
    }

    public class ButtonToAddDirectContract : DashboardButtonCache
    {
        public ActionCreateItem Formula { get; set; }

        public ButtonToAddDirectContract() { }

        public ButtonToAddDirectContract(CyleFen.DashboardElement dashboardButton) : base(dashboardButton)
        {
            // First() throws if the element has no display values; this check only catches a null
            // first entry, and then Formula stays null.
            if (dashboardButton.DashboardElementDisplayValues.First() != null)
            { 
                string formulaString = dashboardButton.DashboardElementDisplayValues.First().Formula;
                // An empty or null formula string yields an empty ActionCreateItem instead of
                // null, so callers get an object whenever a display value exists.
                if (!String.IsNullOrEmpty(formulaString))
                    this.Formula = BelneVio.JsonHelper.JsonDeserialize<ActionCreateItem>(formulaString);
                else
                    this.Formula = new ActionCreateItem();
             }
        }
    }

    public class Application : SysTableEntryBaseOfBase
    {
        public long ApplicationID { set; get; }
        public string ApplicationName { set; get; }
        public string URLContract { set; get; }
        public string URLContractActivity { set; get; }
        public string URLContractDoc { set; get; }
        public string URLContractField { set; get; }
        public string URLContractTodo { set; get; }
        public string URLContractUser { set; get; }

        public Application() { }

        /// <summary>
        /// Properties are copied only when the DTO is an ApplicationDto; any other DTO fills just
        /// the base part. ID.Value throws when the DTO's ID is null.
        /// </summary>
        public Application(SysTableEntryBaseOfBaseDto sysTableEntryDto) : base(sysTableEntryDto)
        {
            if (sysTableEntryDto is SystemTables.ApplicationDto)
            {
                this.ApplicationID = (sysTableEntryDto as SystemTables.ApplicationDto).ID.Value;
                this.ApplicationName = (sysTableEntryDto as SystemTables.ApplicationDto).ApplicationName;
                this.URLContract = (sysTableEntryDto as SystemTables.ApplicationDto).URLContract;
                this.URLContractActivity = (sysTableEntryDto as SystemTables.ApplicationDto).URLContractActivity;
                this.URLContractDoc = (sysTableEntryDto as SystemTables.ApplicationDto).URLContractDoc;
                this.URLContractField = (sysTableEntryDto as SystemTables.ApplicationDto).URLContractField;
                this.URLContractTodo = (sysTableEntryDto as SystemTables.ApplicationDto).URLContractTodo;
                this.URLContractUser = (sysTableEntryDto as SystemTables.ApplicationDto).URLContractUser;
            }
        }

        /// <summary>
        /// A null list gives an empty result, and each DTO becomes one Application in the same
        /// order.
        /// </summary>
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<SystemTables.ApplicationDto> list)
        {
            List<SysTableEntryBaseOfBase> retList = new List<SysTableEntryBaseOfBase>();
            if (list != null)
            {
                foreach (SysTableEntryBaseWithIDDto dtoEntry in list)
                {
                    Application entry = new Application(dtoEntry);
                    retList.Add(entry);
                }
            }
            return retList;
        }
    }
}
