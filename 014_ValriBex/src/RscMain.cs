/*
 * Supplies the RscMain resource set: a ResourceManager built on first use, a culture override, and
 * properties that each look up one message string by key. The partial part elsewhere adds further
 * messages that read the same two static fields, so the culture set here covers them too.
 */
namespace ValriBex {
    /// <summary>
    /// Strongly typed access to the strings of RscMain.resx, in the form the resource generator writes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class RscMain {
        
        /// <summary>
        /// Built once, on the first read of ResourceManager, and reused by every message property
        /// in both parts.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// While this is null, lookups use the reading thread's CurrentUICulture. Once set, it
        /// overrides that culture for all threads and all messages of this class, but not for
        /// RscDialogs or RscFieldNames, which keep their own fields.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal RscMain() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // ReferenceEquals checks for null without calling any overloaded equality
                // operator.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValriBex.RscMain", typeof(RscMain).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ConfidentialItem {
            get {
                return ResourceManager.GetString("ConfidentialItem", resourceCulture);
            }
        }

        public static string ErrorCalculatingFieldValue {
            get {
                return ResourceManager.GetString("ErrorCalculatingFieldValue", resourceCulture);
            }
        }
    

        public static string CatalogueStructure {
            get {
                return ResourceManager.GetString("CatalogueStructure", resourceCulture);
            }
        }

        public static string ExportData {
            get {
                return ResourceManager.GetString("ExportData", resourceCulture);
            }
        }

        public static string FilesContent {
            get {
                return ResourceManager.GetString("FilesContent", resourceCulture);
            }
        }

        /// <summary>
        /// These strings come back exactly as they are stored in the resources; this class does no
        /// formatting, so any substitution into them happens in the calling code.
        /// </summary>
        public static string ReportMailSubject {
            get {
                return ResourceManager.GetString("ReportMailSubject", resourceCulture);
            }
        }

        public static string ReportMailBody {
            get {
                return ResourceManager.GetString("ReportMailBody", resourceCulture);
            }
        }

        public static string ReportMailErrorSubject {
            get {
                return ResourceManager.GetString("ReportMailErrorSubject", resourceCulture);
            }
        }
    }
}
