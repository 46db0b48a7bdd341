using System;
using System.Collections.Generic;
using System.Linq;
using AlveNia;
using BelneVio;
using AlveNia.DasboardTables;
using CyviTo.Licence;
using AlveNia.SystemTables;
using BelneVio.Diagnostics;
using TopContractsBLBase;

namespace AlbeRio
{
    /// <summary>
    /// DashboardResults BL Class provides handling results for dashboard requests and interactions
    /// </summary>
    public class DashboardResults 
    {

        /// <summary>
        /// Checks the caller's channel, search licence and default role, turns the comma-separated
        /// contract IDs into result rows, builds a SaveSearch record for the current organization,
        /// user and culture, and saves it through DataHandler. The overwrite flag and searchID go
        /// to DataHandler.Save unchanged. The ID that Save returns is passed back to the caller.
        /// </summary>
        public static long SaveSearch(InfoPipe InfoPipe, string SaveSearchName, string SaveSearchDescription, string searchQuery, string contractIds, bool shared, bool overwrite, long searchID, long rootEntityTypeID)
        {
            #region rights checking

            // A null InfoPipe is rejected here, before any of its members are read.
            if (InfoPipe == null)
                throw new ExceptionSecurityContractIdentifyChannel();

            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.eSearch))
                throw new ExceptionDataContractReadLicenseExpired();

            Role CurrentRole = new Role(InfoPipe.User.DefaultRoleID.Value);

            if (CurrentRole == null)
                throw new ExceptionUnknownContractInit(new Exception("Role cannot be null"));

            #endregion rights checking

            List<SearchResultsContract> searchResultsToSave = new List<SearchResultsContract>();

            // Empty entries are skipped, so "12,,34" or a trailing comma such as "12,34," each
            // give two rows, 12 and 34. A non-numeric entry makes Convert.ToInt64 throw a
            // FormatException. This happens before the try block, so it is neither logged nor
            // wrapped.
            if (!string.IsNullOrEmpty(contractIds))
            {
                string[] conts = contractIds.Split(',');
                foreach (string con in conts)
                {

                    if (!string.IsNullOrEmpty(con))
                    {
                        SearchResultsContract contracttobe = new SearchResultsContract() { ContractId = Convert.ToInt64(con) };
                        searchResultsToSave.Add(contracttobe);
                    }
                }
            }

            // The user ID is passed as an int, while the organization identifier and culture come
            // from the same InfoPipe.
            SaveSearch SaveSearchINFO = new SaveSearch(InfoPipe.AppPrefs.OrganizationIdentifier, SaveSearchName, SaveSearchDescription, searchQuery, (int)InfoPipe.User.ID.Value, InfoPipe.CultureIdentifier, searchResultsToSave, shared, rootEntityTypeID);

            try
            {
                DataHandler _DataHandler = new DataHandler(InfoPipe.AppPrefs.OrganizationIdentifier);

                long _ContractID;
                _ContractID = _DataHandler.Save(SaveSearchINFO, overwrite, searchID);
                return _ContractID;
            }
            catch (System.Exception ex)
            {
                // The database message is read from the second-level inner exception, so both
                // inner levels must exist before it is inspected.
                if (ex.InnerException != null && ex.InnerException.InnerException != null)
                {
                    string DBerrorMsg = ex.InnerException.InnerException.Message;
                    // An INSERT conflict on FK_SearchResultsContracts_SearchResultsContracts means
                    // one of the saved contract rows could not be linked. It is raised as its own
                    // exception, without being logged.
                    bool isSearchContractSaveError = DBerrorMsg.Contains("INSERT statement conflicted") && DBerrorMsg.Contains("FK_SearchResultsContracts_SearchResultsContracts");
                    if (isSearchContractSaveError)
                        throw new ExceptionDataSearchSaveContractToSearchContracts();
                }
                // Every other failure, including one with fewer than two inner exceptions, is
                // logged with the search name and then wrapped as a generic save error.
                Logger.WriteExceptionError("DashboardResults class - SaveSearch", ex, "saving  a seach with action,description and searchquery", SaveSearchName);
                throw new ExceptionUnknownContractSave(ex);
            }
        }
        /// <summary>
        /// Applies the same channel and role checks as SaveSearch, but against the dashboard
        /// licence module. It builds a DashboardC for the current organization, user and culture
        /// and saves it under the given root entity type. Any save failure is logged together with
        /// the DashboardC object and wrapped as a generic save error.
        /// </summary>
        public static long SaveDashboard(InfoPipe InfoPipe, string name, string description, long rootEntityTypeID)
        {
            #region rights checking

            if (InfoPipe == null)
                throw new ExceptionSecurityContractIdentifyChannel();

            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.eDashboard))
                throw new ExceptionDataContractReadLicenseExpired();

            Role CurrentRole = new Role(InfoPipe.User.DefaultRoleID.Value);

            if (CurrentRole == null)
                throw new ExceptionUnknownContractInit(new Exception("Role cannot be null"));

            #endregion rights checking

            DashboardC ContractINFO = new DashboardC(InfoPipe.AppPrefs.OrganizationIdentifier,
                                            name, (int)InfoPipe.User.ID.Value, InfoPipe.CultureIdentifier, description);
            try
            {
                DataHandler _DataHandler = new DataHandler(InfoPipe.AppPrefs.OrganizationIdentifier);

                long _ContractID;
                _ContractID = _DataHandler.Save(ContractINFO, rootEntityTypeID);
                return _ContractID;
            }
            catch (Exception ex)
            {
                Logger.WriteExceptionError("DashboardResults class - SaveDashboard", ex, "saving  a dashboard with action,description", ContractINFO);
                throw new ExceptionUnknownContractSave(ex);
            }
        }

        /// <summary>
        /// Builds the DashboardDisplay for the current user, root entity type and element. If
        /// construction fails because the saved search holds StatusName, SelectorName or
        /// ListItemName tags in the form the message names, the saved search JSON is rewritten and
        /// construction is tried once more. Any other failure is rethrown.
        /// </summary>
        public static DashboardDisplay PrepareDashboardElement(long DashboardElementID, long rootEntityTypeID, InfoPipe infoPipe)
        {
            if (!infoPipe.AppLicense.IsVaildModule(enmLicenceModule.eDashboard))
                throw new ExceptionDataContractReadLicenseExpired();

            // Stays false unless updateSavedSearchJSON reports success.
            bool IsUpdateSavedSearchSucess=false;
            DashboardDisplay DashboardDispENTITY = null;
            try
            {
                long UserID = infoPipe.User.ID.Value;
                DashboardDispENTITY = new DashboardDisplay(UserID, rootEntityTypeID, DashboardElementID);
                Logger.WriteGeneralVerbose("DashboardResults - PrepareDashboardElement()", "User #{0} requested dashboard Element #{1}", infoPipe.User.ID, DashboardElementID);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("<StatusName>k__BackingField") ||
                    ex.Message.Contains("<SelectorName>k__BackingField") ||
                    ex.Message.Contains("<ListItemName>k__BackingField"))
                {
                    //If StatusName or SelectorName or ListItemName Tags have CamelCase variable names saved in the saved search
                    Logger.WriteGeneralInformation("DashboardResults - PrepareDashboardElement()", "Some of the search phrase tags are missing in saved search for the requested dashboard Element #{0}; ", DashboardElementID);
                    // The parameterless instance is used only to run the JSON update. If that
                    // update fails, this unpopulated instance is what the method returns.
                    DashboardDispENTITY = new DashboardDisplay();
                    IsUpdateSavedSearchSucess=DashboardDispENTITY.updateSavedSearchJSON(DashboardElementID);
                    if (IsUpdateSavedSearchSucess)
                    {
                        Logger.WriteGeneralVerbose("DashboardResults - PrepareDashboardElement()", "Saved search for the dashboard Element #{0} is updated successfully", DashboardElementID);
  
                        long UserID = infoPipe.User.ID.Value;
                        // This is the only retry. If it throws again, the exception leaves the
                        // catch block and reaches the caller unhandled.
                        DashboardDispENTITY = new DashboardDisplay(UserID, rootEntityTypeID, DashboardElementID);
                        Logger.WriteGeneralVerbose("DashboardResults - PrepareDashboardElement()", "After updating the saved search User #{0} again requesting for dashboard Element #{1}", infoPipe.User.ID, DashboardElementID);
                    }
                }
                else
                {
                    throw ex;
                }
            }
            // Returns either a populated display or, after a failed JSON update, the empty one.
            return DashboardDispENTITY;
        }

        /// <summary>
        /// Gets the Saved search phrase By using the saved search id and calls the appropriate
        /// BL method in the DAL to perform the search operation 
        /// </summary>
        /// <return>SearchPhrase</return>
        public static SearchPhrase GetSavedSearchPhraseByID(long SearchID)
        {
            // The type is fully qualified because, inside this class, the bare name SaveSearch
            // resolves to the static SaveSearch method and not to the table type.
            return AlveNia.DasboardTables.SaveSearch.GetSavedSearchPhraseByID(SearchID);
        }
    }
}
