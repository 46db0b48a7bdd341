/*
 * Holds the lookup machinery for the RscFieldNames resource set and the first group of its label
 * properties; its partial twin adds more labels over the same two static fields. Every property
 * getter goes through ResourceManager, which builds its manager on first use, and passes
 * resourceCulture, so one Culture setting governs all labels of the class. Reads need no prior
 * setup: if Culture was never set, lookups use the calling thread's CurrentUICulture.
 */
namespace ValriBex {
    /// <summary>
    /// Strongly typed access to the strings of RscFieldNames.resx, in the form the resource generator writes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class RscFieldNames {
        
        /// <summary>
        /// Shared by every getter in both partial parts; null until ResourceManager is first read.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null means no override, and GetString then resolves against the CurrentUICulture of the
        /// thread doing the read. Because the field is static, a value set here applies to every
        /// thread at once.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is internal and the shown members are all static, so every access goes
        /// through the type, not an instance.
        /// </summary>
        internal RscFieldNames() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Only the first read builds the manager; later reads return the stored one, so
                // the resource set is located once rather than on every lookup.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The name ValriBex.RscFieldNames ties this class to the embedded resource of
                    // that name in the assembly that holds RscFieldNames; satellite assemblies for
                    // other cultures are found relative to that assembly.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValriBex.RscFieldNames", typeof(RscFieldNames).Assembly);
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
            // Assigning a culture, for example new CultureInfo("fr"), makes the next read of any
            // label look for French resources first and then fall back to the neutral ones;
            // assigning null restores the thread's UI culture.
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each label property is a single keyed lookup, and this code does not cache the string
        /// itself, so each read costs one ResourceManager.GetString call.
        /// </summary>
        public static string ActivityDescription {
            get {
                return ResourceManager.GetString("ActivityDescription", resourceCulture);
            }
        }

        public static string ActivityName {
            get {
                return ResourceManager.GetString("ActivityName", resourceCulture);
            }
        }

        public static string ActivityStart {
            get {
                return ResourceManager.GetString("ActivityStart", resourceCulture);
            }
        }

        public static string Category {
            get {
                return ResourceManager.GetString("Category", resourceCulture);
            }
        }

        public static string ContractName {
            get {
                return ResourceManager.GetString("ContractName", resourceCulture);
            }
        }

        public static string ContractType {
            get {
                return ResourceManager.GetString("ContractType", resourceCulture);
            }
        }

        public static string Contract_tab_AttachedDocuments {
            get {
                return ResourceManager.GetString("Contract_tab_AttachedDocuments", resourceCulture);
            }
        }

        public static string Contract_tab_AuthorizedEntities {
            get {
                return ResourceManager.GetString("Contract_tab_AuthorizedEntities", resourceCulture);
            }
        }

        public static string Contract_tab_Events {
            get {
                return ResourceManager.GetString("Contract_tab_Events", resourceCulture);
            }
        }

        public static string Contract_tab_Properties {
            get {
                return ResourceManager.GetString("Contract_tab_Properties", resourceCulture);
            }
        }

        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }

        public static string DocName {
            get {
                return ResourceManager.GetString("DocName", resourceCulture);
            }
        }

        public static string EventTypeName {
            get {
                return ResourceManager.GetString("EventTypeName", resourceCulture);
            }
        }

        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }

        public static string UserName {
            get {
                return ResourceManager.GetString("UserName", resourceCulture);
            }
        }

        public static string UserRole {
            get {
                return ResourceManager.GetString("UserRole", resourceCulture);
            }
        }
    

        /// <summary>
        /// The properties from here on follow the same pattern; the key literal must match the resx
        /// entry exactly, because a typo still compiles and only shows up at run time as a null
        /// label.
        /// </summary>
        public static string Catalogue {
            get {
                return ResourceManager.GetString("Catalogue", resourceCulture);
            }
        }

        public static string DisplayOrder {
            get {
                return ResourceManager.GetString("DisplayOrder", resourceCulture);
            }
        }

        public static string EntityFieldAllowEditInContract {
            get {
                return ResourceManager.GetString("EntityFieldAllowEditInContract", resourceCulture);
            }
        }

        public static string EntityFieldMakeCopyInContract {
            get {
                return ResourceManager.GetString("EntityFieldMakeCopyInContract", resourceCulture);
            }
        }

        public static string EntityFieldUseAsSelector {
            get {
                return ResourceManager.GetString("EntityFieldUseAsSelector", resourceCulture);
            }
        }

        public static string External_ID {
            get {
                return ResourceManager.GetString("External_ID", resourceCulture);
            }
        }

        public static string FieldGroupID {
            get {
                return ResourceManager.GetString("FieldGroupID", resourceCulture);
            }
        }

        public static string FieldID {
            get {
                return ResourceManager.GetString("FieldID", resourceCulture);
            }
        }

        public static string FieldType {
            get {
                return ResourceManager.GetString("FieldType", resourceCulture);
            }
        }

        public static string Fields {
            get {
                return ResourceManager.GetString("Fields", resourceCulture);
            }
        }

        public static string FieldsList {
            get {
                return ResourceManager.GetString("FieldsList", resourceCulture);
            }
        }

        public static string Inactive {
            get {
                return ResourceManager.GetString("Inactive", resourceCulture);
            }
        }

        public static string LongDescription {
            get {
                return ResourceManager.GetString("LongDescription", resourceCulture);
            }
        }

        public static string ShortDescription {
            get {
                return ResourceManager.GetString("ShortDescription", resourceCulture);
            }
        }
    }
}
