/*
 * Numbers the licensable modules from 1 to 25. A licence's module list stores these values, and
 * module checks match on them.
 */
namespace CyviTo.Licence
{
    public enum enmLicenceModule
    {
        Alert = 1,
        Dashboard = 2,
        ExpertTemplates = 3,
        ParamBasedSearch = 4,
        SearchInFiles = 5,
        RolesBasedAuth = 6,
        Reports = 7,
        AppsIntegration = 8,
        EmailFiler = 9,
        DocumentsGenerator = 10,
        Designer = 11,
        Multilingual = 12,
        SDK = 13,
        ElectronicSigning = 14,
        Base_License = 15,
        Bookmarks = 16,
        ContractTypeManagement = 17,
        ELibrary = 18,
        EntitlementReports = 19,
        FulfillmentReports = 20,
        SystemTablesManagement = 21,
        Todos = 22,
        eDashboard = 23,
        eSearch = 24,
        eSummaryCatalog = 25,
        // Other names callers use for the modules above.
        Alerts = Alert,
        Dashboards = Dashboard,
        AdvancedSearch = ParamBasedSearch,
        SearchInsideFiles = SearchInFiles,
        MultiUserRoles = RolesBasedAuth,
        ApplicationsTracking = AppsIntegration,
        DigitallySign = ElectronicSigning
    }
}
