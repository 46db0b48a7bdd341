/*
 * Adds more field-label properties to the partial RscFieldNames class, each reading one key
 * through the ResourceManager and resourceCulture declared in the class's other part. Because
 * those statics are shared, setting RscFieldNames.Culture also changes the language of these
 * labels. RscDialogs and RscMain keep their own culture fields and are not affected.
 */
namespace ValriBex {
    /// <summary>
    /// The strings of RscFieldNames.resx that ObreVia's Excel reports and import use.
    /// </summary>
    public partial class RscFieldNames {
        /// <summary>
        /// Each getter does a fresh lookup on every read, so a change of Culture or of the thread's
        /// UI culture shows up at the next read without resetting anything.
        /// </summary>
        public static string ActivityNameOrAlertTitle {
            get {
                return ResourceManager.GetString("ActivityNameOrAlertTitle", resourceCulture);
            }
        }

        public static string AlertDescription {
            get {
                return ResourceManager.GetString("AlertDescription", resourceCulture);
            }
        }

        public static string ContactTitle {
            get {
                return ResourceManager.GetString("ContactTitle", resourceCulture);
            }
        }

        public static string ContractStatus {
            get {
                return ResourceManager.GetString("ContractStatus", resourceCulture);
            }
        }

        /// <summary>
        /// The key passed to GetString must stay identical to the resx entry name, underscores and
        /// case included; ResourceManager matches names case-sensitively unless IgnoreCase is set,
        /// and a mismatch returns null rather than failing.
        /// </summary>
        public static string Contract_Description {
            get {
                return ResourceManager.GetString("Contract_Description", resourceCulture);
            }
        }

        public static string Contract_ParentContract {
            get {
                return ResourceManager.GetString("Contract_ParentContract", resourceCulture);
            }
        }

        public static string Contract_properties_general {
            get {
                return ResourceManager.GetString("Contract_properties_general", resourceCulture);
            }
        }

        public static string Contract_tab_Alerts {
            get {
                return ResourceManager.GetString("Contract_tab_Alerts", resourceCulture);
            }
        }

        public static string DateCreated {
            get {
                return ResourceManager.GetString("DateCreated", resourceCulture);
            }
        }

        public static string DocDescription {
            get {
                return ResourceManager.GetString("DocDescription", resourceCulture);
            }
        }

        public static string EventType {
            get {
                return ResourceManager.GetString("EventType", resourceCulture);
            }
        }

        public static string FalseValue {
            get {
                return ResourceManager.GetString("FalseValue", resourceCulture);
            }
        }

        public static string RelatedItem {
            get {
                return ResourceManager.GetString("RelatedItem", resourceCulture);
            }
        }

        /// <summary>
        /// A null from any of these getters, meaning a missing key, passes straight to the caller;
        /// no fallback text is supplied here.
        /// </summary>
        public static string RelatedItemsExcelNote {
            get {
                return ResourceManager.GetString("RelatedItemsExcelNote", resourceCulture);
            }
        }

        public static string SystemID {
            get {
                return ResourceManager.GetString("SystemID", resourceCulture);
            }
        }

        public static string TodoDate {
            get {
                return ResourceManager.GetString("TodoDate", resourceCulture);
            }
        }

        public static string TodoMsgTypeName {
            get {
                return ResourceManager.GetString("TodoMsgTypeName", resourceCulture);
            }
        }

        public static string TodoRecipients {
            get {
                return ResourceManager.GetString("TodoRecipients", resourceCulture);
            }
        }

        public static string TrueValue {
            get {
                return ResourceManager.GetString("TrueValue", resourceCulture);
            }
        }

        public static string UpdateDate {
            get {
                return ResourceManager.GetString("UpdateDate", resourceCulture);
            }
        }

        /// <summary>
        /// With Culture null and no entry for the thread's UI culture, ResourceManager falls back
        /// through parent cultures to the neutral resources in the main assembly before giving up.
        /// </summary>
        public static string UserFullName {
            get {
                return ResourceManager.GetString("UserFullName", resourceCulture);
            }
        }
    }
}
