/*
 * Implements part of SysTableCommonManager as thin service methods that mostly hand their work to
 * static data-layer classes: saving entity records, catalog and field-group lookups, loading saved
 * searches, user queries and user notifications. EntityRecordSave creates a stored record for a
 * new contract before saving its catalog data, and reports failure as a message string instead of
 * throwing. getSearchPhraseSavedSearch falls back through up to three ways of turning stored JSON
 * into a SearchPhrase. The multi-user queries strip robot accounts from their results. The email
 * methods log failures and do not rethrow them, and GetCompactSaveSearch writes its query result
 * into the instance field systemTableData.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using AlveNia.SystemTables;
using AlveNia.DasboardTables;
using TopContractsBLBase;
using BelneVio;
using AlveNia;
using BelneVio.Diagnostics;
using ValriBex;
using LandaTra;
using System.Net.Mail;
using AlveNia.Models.DashboardButtonModels;
using System.Web;
using System.Globalization;
using System.Threading;
using Newtonsoft.Json.Linq;
using JalbeLioBackend.Utility;
using System.Transactions;
using Newtonsoft.Json;

namespace AlbeRio
{
    public sealed partial class SysTableCommonManager
    {
        /// <summary>
        /// Returns an empty string on success, or the exception message plus the contract ID on
        /// failure, so callers must check the string rather than catch. Example: a contract with ID
        /// -1 first gets a new ID from CreateEntityRecord, for instance 512, and SaveCatalogRecord
        /// then runs with ID 512.
        /// </summary>
        public string EntityRecordSave(Contract contract, InfoPipe infoPipe)
        {
            string sRetValue;

            try
            {
                // A negative ID means the record has not been stored yet, so one is created from
                // the contract's type and status before the catalog save.
                if (contract.ID < 0)
                {
                    contract.ID = ContractManager.CreateEntityRecord(infoPipe, "", (int)contract.Properties.ContractTypeID, (long)contract.Properties.StatusID);
                    // Marks the contract as not new once it holds the ID of its stored record.
                    contract.New = false;
                }

                ContractManager.SaveCatalogRecord(contract, infoPipe);

                sRetValue = string.Empty;
            }
            catch (Exception e)
            {
                // If creation succeeded before the failure, the message carries the new ID;
                // otherwise it still carries the negative one.
                sRetValue = e.Message.ToString() + " contractID = " + contract.ID;
            }

            return sRetValue;
        }

        public bool CheckIfCatalogIsMappedWithFields(long CatalogID)
        {
            return AlveNia.DataHandler.IsCatalogMappedWithFields(CatalogID);
        }

        /// <summary>
        /// Takes a whole list of catalog record IDs, so one call answers for all of them together.
        /// </summary>
        public bool CheckIfCatalogRecordIsMappedWithItems(List<long> deleteCatalogRecordIDs)
        {
            return AlveNia.DataHandler.IsCatalogRecordIsMappedWithItems(deleteCatalogRecordIDs);
        }

        public List<long> GetFilteredGroupIDsForSearch(long CurrentUserID, long categoryID)
        {
            return AlveNia.DataHandler.GetFilteredGroupsForSearch(CurrentUserID, categoryID);
        }

        public List<long> GetFieldGroupIDsByAllContractTypes()
        {
            return AlveNia.DataHandler.GetFieldGroupsMappedToAllContractTypes();
        }

        public List<long> GetFieldGroupIDsByContractTypeID(long ContractTypeID)
        {
            return AlveNia.DataHandler.GetFieldGroupIDsMappedToContractTypeID(ContractTypeID);
        }

        /// <summary>
        /// Tries JsonHelper first. If that fails on backing-field names, it regenerates the saved
        /// search's JSON and deserializes that. Any other failure goes to a lenient Newtonsoft
        /// attempt on the original query text. If that also fails, the first exception is thrown.
        /// It can return null when the regenerated JSON lacks any of the three names.
        /// </summary>
        public SearchPhrase getSearchPhraseSavedSearch(string SearchQuery, long SearchID)
        {
            string strUpdatedSearchJSON = string.Empty;
            DashboardDisplay display=null;
            SearchPhrase searchPhrase = null;
            try
            {
                searchPhrase = JsonHelper.JsonDeserialize<SearchPhrase>(SearchQuery);
            }
            catch (Exception ex)
            {
                try
                {
                    // Matching any one of the three auto-property backing-field names is enough to
                    // try regenerating the saved search.
                    if (ex.Message.Contains("<StatusName>k__BackingField") || ex.Message.Contains("<SelectorName>k__BackingField") || ex.Message.Contains("<ListItemName>k__BackingField"))
                    {
                        Logger.WriteGeneralInformation("SearchController - GetLoadSearchPhrase()", "Some of the search phrase tags are missing in saved search for the requested Search #{0}; ", new object[] { SearchID });

                        display = new DashboardDisplay();
                        strUpdatedSearchJSON = display.updateLoadSavedSearchJSON(SearchID);

                        // The regenerated JSON is used only when all three backing-field names
                        // appear in it; otherwise searchPhrase stays null and is returned as such.
                        if (strUpdatedSearchJSON.Contains("<StatusName>k__BackingField") && strUpdatedSearchJSON.Contains("<SelectorName>k__BackingField") && strUpdatedSearchJSON.Contains("<ListItemName>k__BackingField"))
                        {
                            Logger.WriteGeneralVerbose("SearchController - GetLoadSearchPhrase()", "Saved search for the SearchID #{0} is updated successfully", new object[] { SearchID });
                            searchPhrase = JsonHelper.JsonDeserialize<SearchPhrase>(strUpdatedSearchJSON);
                            Logger.WriteGeneralVerbose("SearchController - GetLoadSearchPhrase()", "After updating the saved search again requesting for SearchID #{0}", new object[] { SearchID });
                        }
                    }
                    else
                    {
                        // Throwing here lands in the catch below, so failures unrelated to backing
                        // fields also reach the Newtonsoft fallback.
                        throw ex;
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        Logger.WriteGeneralVerbose("SearchController - GetLoadSearchPhrase(). Applying Newtonsoft.Json.JsonConvert.DeserializeObject ", "After updating the saved search again requesting for SearchID #{0}", new object[] { SearchID });
                        // Deserializes the original SearchQuery, not the regenerated JSON,
                        // ignoring unknown members and null values so that partly mismatched JSON
                        // still loads.
                        searchPhrase = Newtonsoft.Json.JsonConvert.DeserializeObject<SearchPhrase>(SearchQuery, new Newtonsoft.Json.JsonSerializerSettings() { Formatting = Newtonsoft.Json.Formatting.Indented, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore});
                    }
                    catch (Exception ex2)
                    {
                        Logger.WriteExceptionError("SearchController - GetLoadSearchPhrase(). Applying Newtonsoft.Json.JsonConvert.DeserializeObject failed ", ex2);
                        // Rethrows the first deserialization exception, not ex2, so callers see
                        // the original error; ex2 is only logged.
                        throw ex;
                    }
                }
            }
            return searchPhrase;
        }



        #region Users


        /// <summary>
        /// Wraps the data-layer user in a UserDto; the culture identifier is passed through
        /// unchanged.
        /// </summary>
        public UserDto GetUserByID(long ID, string CultuerIdentifier)
        {
            User user = User.GetUserById(ID, CultuerIdentifier);
            return new UserDto(user);
        }

        public UserDto GetUserByAccessIdentifier(string AccessIdentifier, string CultuerIdentifier)
        {
            AlveNia.SystemTables.User user = AlveNia.SystemTables.User.GetUserByAccessIdentifier(AccessIdentifier, CultuerIdentifier);
            return new UserDto(user);
        }

        public Users GetMultipleUsersByID(List<long> UserIDs, string CultuerIdentifier)
        {
            Users systemTableData = AlveNia.SystemTables.Users.GetMultipleUsersByID(UserIDs, CultuerIdentifier);
            // Keeps only non-robot entries by replacing the Entries list, so the result can be
            // empty even when the lookup found users.
            systemTableData.Entries = (systemTableData.Entries.Where(x => x.IsRobot == false)).ToList();
            return systemTableData;
        }

        public Users GetMultipleUsersByAccessIdentifier(List<string> AccessIdentifiers, string CultuerIdentifier)
        {
            Users systemTableData = AlveNia.SystemTables.Users.GetMultipleUsersByAccessIdentifier(AccessIdentifiers, CultuerIdentifier);
            systemTableData.Entries = (systemTableData.Entries.Where(x => x.IsRobot == false)).ToList();
            return systemTableData;
        }

        /// <summary>
        /// To get the user details based in unit id, robots excluded
        /// </summary>
        /// <param name="UnitID"></param>
        /// <param name="CultuerIdentifier"></param>
        /// <returns></returns>
        public Users GetUsersByUnitID(long UnitID, string CultuerIdentifier)
        {
            Users systemTableData = AlveNia.SystemTables.Users.GetUsersByUnitID(UnitID, CultuerIdentifier);
            systemTableData.Entries = (systemTableData.Entries.Where(x => x.IsRobot == false)).ToList();
            return systemTableData;
        }

        /// <summary>
        /// To get the user details based in list of allowed units, robots excluded
        /// </summary>
        /// <param name="UnitIDs"></param>
        /// <param name="CultuerIdentifier"></param>
        /// <returns></returns>
        public Users GetUsersOfMultipleUnits(List<long> UnitIDs, string CultuerIdentifier)
        {
            Users systemTableData = AlveNia.SystemTables.Users.GetUsersOfMultipleUnits(UnitIDs, CultuerIdentifier);
            systemTableData.Entries = (systemTableData.Entries.Where(x => x.IsRobot == false)).ToList();
            return systemTableData;
        }

        /// <summary>
        /// Does nothing when no user matches the access identifier. Otherwise it sends the user's
        /// id, access identifier and organization identifier to the AuthUser/AddUserEntryInAuthDB
        /// endpoint. The response is discarded.
        /// </summary>
        public void AddUserEntryInAuthDB(string newUserAccessIdentifier)
        {
            // A null culture is passed because only the ID, identifiers and default culture are
            // read from this user.
            User user = User.GetUserByAccessIdentifier(newUserAccessIdentifier, null);
            if (user != null)
            {
                List<KeyValuePair<string, string>> kvpairs = new List<KeyValuePair<string, string>>();
                kvpairs.Add(new KeyValuePair<string, string>("id", user.ID.ToString()));
                kvpairs.Add(new KeyValuePair<string, string>("accessIdentifier", user.AccessIdentifier));
                kvpairs.Add(new KeyValuePair<string, string>("organizationIdentifier", user.OrganizationIdentifier.ToString()));

                Logger.WriteGeneralVerbose("SysTableCommonManager - Authenticate", "Requesting authentication from URL {0}", new Object[] { "AuthUser/AddUserEntryInAuthDB" });
                // The user's default culture identifier is trimmed before use, so surrounding
                // whitespace in the stored value does not reach the request.
                CommunicationChannel.GetResponse<JalbeLioBackend.Utility.Models.ResponseModel<bool>>("AuthUser/AddUserEntryInAuthDB", user.DefaultCultureIdentifier.Trim(), kvpairs);
            }
        }

        /// <summary>
        /// Builds a localized subject and body, puts the password into the body and sends the mail
        /// synchronously. Every exception, including a bad address, is logged and swallowed, so
        /// callers cannot tell whether the mail went out.
        /// </summary>
        public void SendNewUserEmail(string RecipientEmailID, string Password)
        {
            Logger.WriteGeneralInformation("SysTableCommonManager - SendNewUserEmail", "Attempting to send an email to the new user: {0}", new object[] { RecipientEmailID });

            try
            {
                CultureInfo culture = null;
                string strCurrentUICulture = Thread.CurrentThread.CurrentUICulture.Name;
                // Resource strings are looked up with the thread's CurrentCulture, not its UI
                // culture.
                culture = Thread.CurrentThread.CurrentCulture;
                string subjectmsg = string.Empty;
                string msg = string.Empty;
                // Appending to an empty string turns a missing resource (null) into an empty
                // string, so the Replace below cannot fail on null.
                subjectmsg += RscService.ResourceManager.GetString("NewUserSubjectMsg", culture);
                msg += RscService.ResourceManager.GetString("NewUserCreatedMsg", culture);

                // The placeholder {newpassword_prefix} in the resource text is replaced by the
                // plain password.
                msg = msg.Replace("{newpassword_prefix}", Password);

                MailMessage mail = new MailMessage();
                // MailAddressCollection.Add throws on a null, empty or malformed address, which
                // ends in the catch block instead of sending.
                mail.To.Add(RecipientEmailID);

                if (mail.To.Count() > 0)
                {
                    mail.Subject = subjectmsg;
                    mail.Body = msg;

                    // A false result is not logged; only a successful send writes a log entry.
                    bool blSendemail = EmailSender.SendSynchronized(mail);
                    if (blSendemail)
                    {
                        Logger.WriteGeneralInformation("SysTableCommonManager - SendNewUserEmail", "Email successfully sent to the new user");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteExceptionError("SysTableCommonManager - SendNewUserEmail", ex, "Failed to send email to the new user: {0}", new object[] { RecipientEmailID });
            }
        }

        /// <summary>
        /// Same flow as SendNewUserEmail, with the removal resources and no placeholder
        /// substitution.
        /// </summary>
        public void SendUserRemovalEmail(string RecipientEmailID)
        {
            Logger.WriteGeneralInformation("SysTableCommonManager - SendUserRemovalEmail", "Attempting to send an email to the new user: {0}", new object[] { RecipientEmailID });

            try
            {
                CultureInfo culture = null;
                string strCurrentUICulture = Thread.CurrentThread.CurrentUICulture.Name;
                culture = Thread.CurrentThread.CurrentCulture;
                string subjectmsg = string.Empty;
                string msg = string.Empty;
                subjectmsg += RscService.ResourceManager.GetString("DeleteUserSubjectMsg", culture);
                // Appending to an empty string also turns a missing resource (null) into an empty
                // string here.
                msg += RscService.ResourceManager.GetString("DeleteUserCreatedMsg", culture);

                MailMessage mail = new MailMessage();
                mail.To.Add(RecipientEmailID);

                if (mail.To.Count() > 0)
                {
                    mail.Subject = subjectmsg;
                    mail.Body = msg;

                    bool blSendemail = EmailSender.SendSynchronized(mail);
                    if (blSendemail)
                    {
                        Logger.WriteGeneralInformation("SysTableCommonManager - SendUserRemovalEmail", "Email successfully sent to the user who has been removed from the system");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteExceptionError("SysTableCommonManager - SendUserRemovalEmail", ex, "Failed to send email to the deleted user: {0}", new object[] { RecipientEmailID });
            }
        }

        #endregion
        #region FieldGroups

        public List<FieldGroupDto> GetGroupsWithListFields(string CultureIdentifier, bool IncludeAllLanguages, bool IncludeInactiveEntries, bool UseDisplayOrder = false)
        {
            List<FieldGroup> lstFieldGrpEntity = new List<FieldGroup>();
            // The call takes its arguments in a different order than this method's parameters
            // (inactive, display order, all languages, culture), so keep the mapping when editing.
            lstFieldGrpEntity = FieldGroups.GetGroupsHavingListFields(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier).Entries;
            List<FieldGroupDto> fieldGroupList = FieldGroupDto.CreateListFromFieldGroups(lstFieldGrpEntity);

            return fieldGroupList;
        }

        #endregion

        public ReasonForRoleLimitationSwitchNotAllowed ReasonRoleCannotSwitchLimitedProperty(long RoleId)
        {
            return AlveNia.SystemTables.Role.ReasonRoleCannotSwitchLimitedProperty(RoleId);
        }

        public long GetLastContractTypeCreated()
        {
            return ContractType.GetLastContractTypeCreated();
        }
        public long GetLastFieldGroupCreated()
        {
            return FieldGroup.GetLastFieldGroupCreated();
        }
        public long GetLastCatalogCreated()
        {
            return ContractType.GetLastCatalogCreated();
        }

        public Boolean CheckFieldGroupExistance(String ExternalId)
        {
            return AlveNia.ApplicationCachedData.CheckFieldGroupExistance(ExternalId);
        }

        public bool IsLimitedUser(User user)
        {
            // A user counts as limited only when none of the five privileges is set. For example,
            // a user with only AddContracts set is not limited.
            return !user.SuperAdmin && !user.SysAdmin && !user.Unrestricted && !user.AddContracts && !user.DeleteContracts;
        }

        public bool IsMappedRoleLimited(User user)
        {
            // The limitation is judged from the role assigned as the user's default, not from the
            // user's own flags.
            return AlveNia.SystemTables.Role.IsRoleLimited((long)user.DefaultRoleID);
        }

        public string GetSavedSearchPhraseString(long SearchID)
        {
            string searchPhraseString = AlveNia.DasboardTables.SaveSearch.GetSavedSearchPhraseString(SearchID);
            if(!string.IsNullOrEmpty(searchPhraseString))
            {
                // Removing "k__BackingField" and then every angle bracket turns
                // "<StatusName>k__BackingField" into "StatusName". Any < or > inside values is
                // removed too.
                searchPhraseString = searchPhraseString.Replace("k__BackingField", string.Empty).Replace("<", string.Empty).Replace(">", string.Empty);
            }

            // A null or empty stored phrase is returned unchanged.
            return searchPhraseString;
        }

        /// <summary>
        /// Returns an empty list when any step throws, because entriesCompact is only replaced once
        /// the conversion finishes and exceptions are swallowed.
        /// </summary>
        public List<SaveSearchCompact> GetCompactSaveSearch(User user,
                                                           long rootEntityTypeID,
                                                           string CultureID,
                                                           bool IncludeAllLanguages,
                                                           bool IncludeInactiveEntries,
                                                           bool UseDisplayOrder = false,
                                                           bool IncludeSharedSearches = false)
        {
            List<SysTableEntryBaseOfBase> entries = new List<SysTableEntryBaseOfBase>();
            List<SaveSearchCompact> entriesCompact = new List<SaveSearchCompact>();
            try
            {
                // Overwrites the instance field systemTableData with the query result, so its
                // earlier value is replaced even when a later step fails.
                this.systemTableData = AlveNia.DasboardTables.SaveSearchs.Get(
                                                                                    user,
                                                                                    rootEntityTypeID,
                                                                                    IncludeInactiveEntries,
                                                                                    UseDisplayOrder,
                                                                                    IncludeAllLanguages,
                                                                                    CultureID,
                                                                                    IncludeSharedSearches);
                
                // Entries are cast up to the base entry type and back down to SaveSearch before
                // compact conversion; an entry of any other type would throw and give an empty
                // result.
                entries = ((SaveSearchs)this.systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                entriesCompact = AlveNia.DasboardTables.SaveSearchCompact.GetCompactSaveSearches(entries.Cast<SaveSearch>().ToList());

            }
            catch (Exception) { }

            return entriesCompact;
        }
    }
}
