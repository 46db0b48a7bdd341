/*
 * Gives typed, read-only access to strings stored in an embedded resource set named after this
 * class, such as table names, record labels and display-mode captions. Every string property calls
 * GetString on one shared, lazily built ResourceManager, passing the static culture field. That
 * culture is shared by all callers, so one assignment to Culture changes which localized text
 * every later property read returns. There is no required call order: the first property read
 * builds the manager.
 */
namespace ValriBex {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class RscSysTables {
        
        /// <summary>
        /// Cached manager, left null until the first ResourceManager read and reused after that, so
        /// the resource lookup setup runs once per app domain.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture override used by every lookup; while it is null, ResourceManager falls back to
        /// the current thread's UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is internal and empty because every member is static, so no instance is
        /// ever needed to read a string.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RscSysTables() {
        }
        
        /// <summary>
        /// The Advanced editor-browsable state only hides this property from simple IntelliSense
        /// lists; callers can still use it to read keys that have no typed property.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Builds the manager only on first use, so merely loading the type never touches
                // the assembly's resources.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the embedded .resources name in this class's own
                    // assembly; on a mismatch, construction still succeeds, but the first
                    // GetString throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValriBex.RscSysTables", typeof(RscSysTables).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Setting this affects all threads and all later reads, because the field is static; for
        /// example, after Culture is set to a French culture, Role returns the French value, or the
        /// neutral value if no French one exists.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns only the explicit override, so a null result means no override has been
                // set, not that the culture is unknown.
                return resourceCulture;
            }
            set {
                // Assigning null restores the default of looking up strings in the current UI
                // culture.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Each property like this one passes its own name as the key; renaming the key in the
        /// resource file without matching it here makes GetString return null instead of throwing.
        /// </summary>
        public static string Applications_Name {
            get {
                return ResourceManager.GetString("Applications_Name", resourceCulture);
            }
        }
        
        public static string AppPrefs_Name {
            get {
                return ResourceManager.GetString("AppPrefs_Name", resourceCulture);
            }
        }
        
        public static string ContractEditorViewerMapping {
            get {
                return ResourceManager.GetString("ContractEditorViewerMapping", resourceCulture);
            }
        }
        
        public static string ContractTypeRecord {
            get {
                return ResourceManager.GetString("ContractTypeRecord", resourceCulture);
            }
        }
        
        public static string ContractTypes_Name {
            get {
                return ResourceManager.GetString("ContractTypes_Name", resourceCulture);
            }
        }
        
        public static string Currencies_Name {
            get {
                return ResourceManager.GetString("Currencies_Name", resourceCulture);
            }
        }
        
        public static string Currency {
            get {
                return ResourceManager.GetString("Currency", resourceCulture);
            }
        }
        
        public static string CurrencyRates_Name {
            get {
                return ResourceManager.GetString("CurrencyRates_Name", resourceCulture);
            }
        }
        
        public static string Entities_Name {
            get {
                return ResourceManager.GetString("Entities_Name", resourceCulture);
            }
        }
        
        public static string EntityFields_Name {
            get {
                return ResourceManager.GetString("EntityFields_Name", resourceCulture);
            }
        }
        
        public static string EntityRecords_Name {
            get {
                return ResourceManager.GetString("EntityRecords_Name", resourceCulture);
            }
        }
        
        public static string EntityValueLists_Name {
            get {
                return ResourceManager.GetString("EntityValueLists_Name", resourceCulture);
            }
        }
        
        public static string EventTypeRecord {
            get {
                return ResourceManager.GetString("EventTypeRecord", resourceCulture);
            }
        }
        
        public static string EventTypes_Name {
            get {
                return ResourceManager.GetString("EventTypes_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// Key lookup is exact, so FieldGroup, FieldGroups_Name and FieldGroupSummary are three
        /// separate entries that can each be localized on their own.
        /// </summary>
        public static string FieldGroup {
            get {
                return ResourceManager.GetString("FieldGroup", resourceCulture);
            }
        }
        
        public static string FieldGroups_Name {
            get {
                return ResourceManager.GetString("FieldGroups_Name", resourceCulture);
            }
        }
        
        public static string FieldGroupSummary {
            get {
                return ResourceManager.GetString("FieldGroupSummary", resourceCulture);
            }
        }
        
        public static string Fields_Name {
            get {
                return ResourceManager.GetString("Fields_Name", resourceCulture);
            }
        }
        
        public static string Languages_Name {
            get {
                return ResourceManager.GetString("Languages_Name", resourceCulture);
            }
        }
        
        public static string MsgTypes_Name {
            get {
                return ResourceManager.GetString("MsgTypes_Name", resourceCulture);
            }
        }
        
        public static string MsgTypesRecord {
            get {
                return ResourceManager.GetString("MsgTypesRecord", resourceCulture);
            }
        }
        
        /// <summary>
        /// The text is resolved again on every read, so a Culture change made between two reads
        /// gives different results from the same property.
        /// </summary>
        public static string MSOfficeInfo_Name {
            get {
                return ResourceManager.GetString("MSOfficeInfo_Name", resourceCulture);
            }
        }
        
        public static string Organization_Name {
            get {
                return ResourceManager.GetString("Organization_Name", resourceCulture);
            }
        }
        
        public static string OrganizationRecord {
            get {
                return ResourceManager.GetString("OrganizationRecord", resourceCulture);
            }
        }
        
        public static string ReportsInfo_Name {
            get {
                return ResourceManager.GetString("ReportsInfo_Name", resourceCulture);
            }
        }
        
        public static string Role {
            get {
                return ResourceManager.GetString("Role", resourceCulture);
            }
        }
        
        public static string RoleRecord {
            get {
                return ResourceManager.GetString("RoleRecord", resourceCulture);
            }
        }
        
        public static string Roles_Name {
            get {
                return ResourceManager.GetString("Roles_Name", resourceCulture);
            }
        }
        
        public static string SavedSearches_Name {
            get {
                return ResourceManager.GetString("SavedSearches_Name", resourceCulture);
            }
        }
        
        public static string SavedSearchRecord {
            get {
                return ResourceManager.GetString("SavedSearchRecord", resourceCulture);
            }
        }
        
        public static string Select_Entity {
            get {
                return ResourceManager.GetString("Select_Entity", resourceCulture);
            }
        }
        
        /// <summary>
        /// ShowEditMode, ShowSummaryMode and ShowViewMode are three separate keys, each localized
        /// independently like the other entries.
        /// </summary>
        public static string ShowEditMode {
            get {
                return ResourceManager.GetString("ShowEditMode", resourceCulture);
            }
        }
        
        public static string ShowSummaryMode {
            get {
                return ResourceManager.GetString("ShowSummaryMode", resourceCulture);
            }
        }
        
        public static string ShowViewMode {
            get {
                return ResourceManager.GetString("ShowViewMode", resourceCulture);
            }
        }
        
        public static string Statuses_Name {
            get {
                return ResourceManager.GetString("Statuses_Name", resourceCulture);
            }
        }
        
        public static string StatusRecord {
            get {
                return ResourceManager.GetString("StatusRecord", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every other accessor, this returns null, not an empty string, when neither the
        /// requested culture nor the neutral resources hold the key.
        /// </summary>
        public static string SystemCurrency {
            get {
                return ResourceManager.GetString("SystemCurrency", resourceCulture);
            }
        }
        
        public static string UserPrefs_Name {
            get {
                return ResourceManager.GetString("UserPrefs_Name", resourceCulture);
            }
        }
        
        public static string UserRecord {
            get {
                return ResourceManager.GetString("UserRecord", resourceCulture);
            }
        }
        
        /// <summary>
        /// Users_Name follows the same pattern as UserRecord and UserPrefs_Name, with its own key
        /// passed to GetString under the shared culture.
        /// </summary>
        public static string Users_Name {
            get {
                return ResourceManager.GetString("Users_Name", resourceCulture);
            }
        }
    }
}
