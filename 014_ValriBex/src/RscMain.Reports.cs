namespace ValriBex {
    /// <summary>
    /// The strings of RscMain.resx that ObreVia's Excel reports and import use.
    /// </summary>
    public partial class RscMain {
        public static string ItemImportedSuccessfully {
            get {
                return ResourceManager.GetString("ItemImportedSuccessfully", resourceCulture);
            }
        }

        public static string ReportTableTypeWorksheetName {
            get {
                return ResourceManager.GetString("ReportTableTypeWorksheetName", resourceCulture);
            }
        }
    }
}
