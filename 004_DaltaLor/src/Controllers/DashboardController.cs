/*
 * Serves the dashboard page and the JSON endpoints its client calls: contract lists, contract
 * creation and copying, dashboard panels and chart data, user UI preferences, saved-search and
 * field-group lookups, and client-side error reporting. Most actions read the per-user InfoPipe
 * from session key "InfoPipe", either directly or through InfoPipeSession, and take the user ID,
 * culture and license state from it; none of them puts it there, so the session must already hold
 * it. Failures are mostly returned as a JSON ErrorDTO rather than an HTTP error status. An
 * ExceptionExtended is passed through as it is, and any other exception is wrapped in an "Unknown"
 * exception type that matches the operation (init, save, read or admin). Several dashboard actions
 * check the Dashboard license module first and answer with a license-expired error when it is not
 * valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Globalization;

using DaltaLor.Infrastructure;
using DaltaLor.ViewModels;

using TopContractsBLBase;

using BelneVio;
using BelneVio.Diagnostics;

using AlveNia;
using AlveNia.SystemTables;
using AlveNia.DasboardTables;
using AlbeRio; 
using AlbeRio.Service;
using ObreVia;

using LandaTra;
using System.Web.Instrumentation;
using System.Web.UI;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using System.Security.AccessControl;
using CyviTo.Licence;
namespace DaltaLor.Controllers
{
    /// <summary>
    /// Controller for the dashboard screen; apart from Normal and AbortSession, every action here
    /// is POST-only and answers with JSON or with a null result.
    /// </summary>
    [RequireHTTP]
    public class DashboardController : Controller
    {
        /// <summary>
        /// The browser may cache this page for 86400 seconds (24 hours), kept separately for each
        /// distinct set of query parameters, so a different rootEntityTypeID yields its own cached
        /// copy.
        /// </summary>
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = OutputCacheLocation.Client)]
        public ActionResult Normal(long? rootEntityTypeID)
        {
            // The view model is built from the current HTTP context, and its InfoPipe is checked
            // for errors before anything else happens.
            var VM = new Dashboard(HttpContext);
            var utilController = new UtilityController();

            // A non-null result means InfoPipe carries an error state; that result is returned as
            // is and the view is never built.
            var result = utilController.RedirectOnError(VM.InfoPipe);
            if (result != null) return result;            

            CategoryService s = new CategoryService();

            // When no root entity type is requested, the key of the first category returned by
            // GetCategoryNames becomes the default, so the page always renders with some category
            // selected.
            ViewBag.RootEntityTypeID = (rootEntityTypeID != null) ? rootEntityTypeID.Value : s.GetCategoryNames().FirstOrDefault().Key;
            // A failed title lookup is swallowed, so the view still renders, just without a
            // category-specific title.
            try
            {
                if (rootEntityTypeID != null)
                {
                    ViewBag.Title = s.Get((long)rootEntityTypeID).NameInPlural;
                }
            }
            catch
            {
            }
            return View(VM);
        }
        /// <summary>
        /// Returns the contract list for one root entity type; the JSON carries a single
        /// ContractsList property.
        /// </summary>
        [HttpPost]
        public ActionResult GetData(long RootEntityTypeID)
        {
            try
            {
                // This local is never read here; the Dashboard view model gets its data from
                // HttpContext.
                InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
                var VM = new Dashboard(HttpContext);
                VM.GetContractsList(RootEntityTypeID);
                return Json(new { ContractsList = VM.Contracts }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Errors the business layer already classified keep their own type, and anything
                // else is reported as an unknown contract-init failure.
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                return Json(new ErrorDTO(new ExceptionUnknownContractInit(ex)));
            }
        }
        /// <summary>
        /// Paged variant of GetData: the PagingModel drives GetContractsListByPaging, and
        /// TotalRecords is returned with the rows so the client can size its pager.
        /// </summary>
        [HttpPost]
        public ActionResult GetDashboardDataByPaging(PagingModel model)
        {
            try
            {
                InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
                var VM = new Dashboard(HttpContext);
                VM.GetContractsListByPaging(model);
                return Json(new { ContractsList = VM.Contracts, TotalRecords = VM.TotalRecords }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                return Json(new ErrorDTO(new ExceptionUnknownContractInit(ex)));
            }
        }
        /// <summary>
        /// Reports why the session cannot work: a license fault takes priority, and the user check
        /// runs only when the license is valid.
        /// </summary>
        [HttpPost]
        public ActionResult GetError()
        {
            ErrorDTO e = null;
            InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
            if (!infoPipe.AppLicense.LicenseValid)
            {

                // Only three license reasons are mapped; any other reason leaves e null, so an
                // invalid license with an unlisted reason yields no error payload.
                switch (infoPipe.AppLicense.LicenseErrorReason)
                {
                    case TopContractsBLBase.License.LicenseErrorReasons.LicenseExpired:
                        e = new ErrorDTO(new ExceptionDataContractReadLicenseExpired());
                        break;
                    case TopContractsBLBase.License.LicenseErrorReasons.LicenseWrongEdition:
                        e = new ErrorDTO(new ExceptionDataContractReadLicenseWrongEdition());
                        break;
                    case TopContractsBLBase.License.LicenseErrorReasons.LicenseWrongOrganization:
                        e = new ErrorDTO(new ExceptionDataContractReadLicenseWrongOrganization());
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // user validation
                if (infoPipe.User == null)
                {
                    // The session identity is embedded in the message so the unregistered account
                    // can be identified.
                    e = new ErrorDTO(new ExceptionDataContractReadUserNotRegistered("User identifier:" + infoPipe.Identity));
                }
            }


            if (e != null)
            {
                return Json(e);
            }


            // A null ActionResult makes MVC send an empty response, which is the signal that no
            // error applies.
            return null;
        }
        /// <summary>
        /// Creates a contract, optionally attaches documents, and on success returns a two-element
        /// array: the edit-mode URL for the new contract and the accumulated completion text.
        /// </summary>
        [HttpPost]
        public ActionResult CreateContract(string ContractName, int ContractTypeID, int ContractStatusID, List<ContractDoc> contractDocs)
        {
            InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
            var contracts = new ObreVia.Contracts();
            try
            {
                // Creation passes null for the final argument; documents are not attached at this
                // step but in a separate save further down.
                ActionResultsWithID result = contracts.CreateContract(infoPipe, ContractName, ContractTypeID, ContractStatusID, null);
                string completionText = result.CompletionMessagesText();

                // A ResultID of -1 is how CreateContract signals failure without throwing.
                if (result.ResultID == -1)
                {
                    Exception exception = null;
                    if (result.HasErrors)
                    {
                        // check if has Exception Inside;
                        exception = result.GetExceptionFromErrors();
                    }
                    else
                    {
                        // With no recorded errors there is no inner cause to extract, so a plain
                        // exception stands in for the log entry and the response.
                        exception = new Exception("Contract creation failed");
                    }

                    Logger.WriteExceptionError("DashboardController - CreateContract", exception, "Contract creation failed of unknown reason; name: {0}, type #{1} status #{2}"
                        , ContractName, ContractTypeID, ContractStatusID);


                    // Recorded errors mean an action extension rejected the creation; without them
                    // the failure is reported as an unknown save error.
                    if (result.HasErrors)
                    {
                        return Json(new ErrorDTO(new ExceptionDataContractSaveActionExtensionReject(exception)));
                    }

                    return Json(new ErrorDTO(new ExceptionUnknownContractSave(exception)));
                }

                // else, it is ok

                Logger.WriteGeneralInformation("DashboardController - CreateContract", "Contract #{0}, named {1}, of type #{2} and status #{3} was created successfully by user {4}."
                    , result.ToString(), ContractName, ContractTypeID, ContractStatusID, infoPipe.User.FullName);


                // contractID is the route value the EditMode action of the Contract controller
                // expects.
                var routeValues = new RouteValueDictionary();
                routeValues.Add("contractID", result.ResultID);
                if (contractDocs != null)
                {
                    Role role = null;
                    Permissions permissions = null;
                    // The new contract is reloaded unpaged so that ContractDocs holds its full
                    // current list before the supplied documents are appended.
                    Contract contract = ContractManager.GetContract(result.ResultID, infoPipe, new ContractSectionPaging().SetDontPage(), out role, out permissions);
                    foreach (var item in contractDocs)
                    {
                        contract.ContractDocs.Add(item);
                    }

                    // A second save persists the appended documents; its messages are merged, but
                    // its result does not change the returned URL.
                    var resultSave = contracts.SaveContract(infoPipe, contract);

                    // Messages are joined with ". ", e.g. "Created" and "Doc saved" become
                    // "Created. Doc saved"; empty or blank save text adds nothing.
                    if(!String.IsNullOrWhiteSpace(resultSave.CompletionMessagesText())) {
                        completionText += ". " + resultSave.CompletionMessagesText();
                    }
                }
                    

                return Json(new string[] { Url.Action("EditMode", "Contract", routeValues), completionText });
            }
            catch (Exception ex)
            {
                // Classified exceptions are logged only as warnings, because the system rejected
                // the request rather than failing.
                if (ex is ExceptionExtended)
                {
                    Logger.WriteGeneralWarning("DashboardController - CreateContract", ex, "creating a new contract failed. name: {0}, type #{1} status #{2}"
                        , ContractName, ContractTypeID, ContractStatusID);
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }

                Logger.WriteExceptionError("DashboardController - CreateContract", ex, "creating a new contract failed. name: {0}, type #{1} status #{2}"
                , ContractName, ContractTypeID, ContractStatusID);

                // Tries to rebuild the exception as the same type, with a message taken from
                // ex.Data under the user's default culture key and the original as inner
                // exception; this needs a constructor taking those two arguments.
                var convertedEx = ex;
                try
                {
                    // If the type lacks a matching constructor, or the user or data lookup fails,
                    // the catch below keeps the original exception.
                    convertedEx = (Exception)Activator.CreateInstance(ex.GetType(), ex.Data[infoPipe.User.DefaultCultureIdentifier], ex);
                }
                catch
                {
                }

                return Json(new ErrorDTO(new ExceptionUnknownContractSave(convertedEx)));
            }
        }
        /// <summary>
        /// Clones BaseContractID with the chosen parts and returns only the edit-mode URL of the
        /// copy as a JSON string, not the array that CreateContract returns.
        /// </summary>
        [HttpPost]
        public ActionResult CopyContract(long BaseContractID, string ContractName, int ContractTypeID, int ContractStatusID, bool AssignParentContracts, bool CopyUsers, bool CopyEvents, bool CopyDocuments, bool CopyFields, long MoveEventID, DateTime MoveEventsDate)
        {
            try
            {
                long newContractID = -1;
                // A MoveEventID of -1 means no event is chosen, so null is passed instead; the two
                // calls differ only in that argument.
                if (MoveEventID == -1)
                {
                    newContractID = ContractManager.CloneContract(BaseContractID, (InfoPipe)HttpContext.Session["InfoPipe"], ContractName, ContractTypeID, ContractStatusID,
                                                                   AssignParentContracts, CopyUsers, CopyEvents, CopyDocuments, CopyFields, null, MoveEventsDate,null,null,null,null);
                }

                else
                {
                    newContractID = ContractManager.CloneContract(BaseContractID, (InfoPipe)HttpContext.Session["InfoPipe"], ContractName, ContractTypeID, ContractStatusID,
                                                                                              AssignParentContracts, CopyUsers, CopyEvents, CopyDocuments, CopyFields, MoveEventID, MoveEventsDate, null, null, null, null);
                }


                var routeValues = new RouteValueDictionary();
                routeValues.Add("contractID", newContractID);

                return Json(Url.Action("EditMode", "Contract", routeValues));
            }
            catch (Exception ex)
            {
                // Every failure, including an ExceptionExtended, is wrapped as an unknown
                // contract-save error here.
                return Json(new ErrorDTO(new ExceptionUnknownContractSave(ex)));
            }
        }

        /// <summary>
        /// Abandons the ASP.NET session, which drops the stored InfoPipe; the null result sends an
        /// empty response, and the action accepts any HTTP verb.
        /// </summary>
        public ActionResult AbortSession()
        {            
            Session.Abandon();
            return null;
        }

        /// <summary>
        /// Persists a UI preference for the current user and returns true.
        /// </summary>
        [HttpPost]
        public ActionResult SaveUserUiPref(UserUiPref item)
        {
            InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
            // UserId and OrganizationIdentifier are always overwritten from the session, so values
            // sent by the client are ignored.
            item.UserId = (int)infoPipe.User.ID;
            item.OrganizationIdentifier = infoPipe.AppPrefs.OrganizationIdentifier;
            item.Save(null);
            return Json(true, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the stored UI preferences for the current user, filtered by page type (1 when
        /// not supplied) and preference name.
        /// </summary>
        [HttpPost]
        public ActionResult GetUserUiInfo(string Name, int Pagetype = 1)
        {
            InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
            var sysTableCommon = new SysTableCommonManager();            
            return Json(SysTableCommonManager.GetUserUiPrefs((int)infoPipe.User.ID, Pagetype, Name));
        }
        [HttpPost]
        public ActionResult GetDashboardDataforPanels(long rootEntityTypeID)
        {
            // Goes through InfoPipeSession, which can turn certain session read failures into a
            // session-timeout exception.
            InfoPipe infoPipe = InfoPipeSession();
            // Without a valid Dashboard module the response is always the license-expired error,
            // whatever the actual license problem is.
            if (infoPipe.AppLicense.IsVaildModule(enmLicenceModule.Dashboard))
            {
                string userName = "Unknown";

                try
                {
                    // userName is set before anything else that can fail, so the catch can name
                    // the user; if FullName itself throws, the log shows "Unknown".
                    userName = infoPipe.User.FullName;

                    Logger.WriteGeneralInformation("DashboardController - GetDashboardDataforPanels()", "User #{0} requested dashboard Elements"
                    , infoPipe.User.ID);


                    var sysTableCommon = new SysTableCommonManager();
                    // Loads the dashboard panel table for the user, root entity type and session
                    // culture; the result is serialized as is.
                    var result = sysTableCommon.GetDashboardTable((int)infoPipe.User.ID, rootEntityTypeID, infoPipe.CultureIdentifier, false, false, false);


                    return Json(result);
                }
                catch (Exception ex)
                {
                    if (ex is ExceptionExtended)
                    {
                        Logger.WriteGeneralWarning("DashboardController - GetDashboardDataforPanels()", ex, "Dashboard initialization operation had been rejected by the system for user {0}", userName);

                        return Json(new ErrorDTO(ex as ExceptionExtended));
                    }

                    Logger.WriteExceptionError("DashboardController - GetDashboardDataforPanels()", ex, "Dashboard initialization operation is failed for user {0}", userName);
                    return Json(new ErrorDTO(new ExceptionUnknownContractInit(ex)));
                }
            }
            else
            {
                return Json(new ErrorDTO(new ExceptionDataContractReadLicenseExpired()));
            }

            
        }

        /// <summary>
        /// Builds the display data for one dashboard element, i.e. one chart or panel.
        /// </summary>
        [HttpPost]
        public ActionResult GetChartsDatatoDisplay(long DashboardElementID, long rootEntityTypeID)
        {
            DashboardDisplay dashboardElement = null;
            InfoPipe infoPipe = null;
            string userName = "Unknown";
            try
            {
                infoPipe = InfoPipeSession();
                userName = infoPipe.User.FullName;
                // All work happens inside the try; the success response is built only after the
                // catch, once dashboardElement has been set.
                dashboardElement = DashboardResults.PrepareDashboardElement(DashboardElementID, rootEntityTypeID, infoPipe);
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    Logger.WriteGeneralWarning("DashboardController - GetChartsDatatoDisplay()", ex, "Dashboard Element Read operation had been rejected by the system for Element #{0} and User {1} ", DashboardElementID, userName);

                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }

                Logger.WriteExceptionError("DashboardController - GetChartsDatatoDisplay()", ex, "Dashboard Element Read operation is failed for Element #{0} and User {1} ", DashboardElementID, userName);
                return Json(new ErrorDTO(new ExceptionUnknownContractInit(ex)));
            }
            // The requested element ID is sent back with the data so each response states which
            // element it belongs to.
            return Json(new { DashboardDisplayData = dashboardElement, DashboardElementID = DashboardElementID });
        }

        /// <summary>
        /// Saves the dashboard element definitions posted by the client and returns true on
        /// success.
        /// </summary>
        [HttpPost]
        public ActionResult SaveDashBoardElement(List<DashboardDtos> dashboard)
        {
            string userName = "Unknown";
            try
            {
                // Mapping localized placeholders back to original values
                foreach (var dashboardDto in dashboard)
                {
                    foreach (var item in dashboardDto.DashboardElement)
                    {
                        if (item.ScaleFormula != null)
                        {
                            // Each formula gets four fixed localized tokens replaced with
                            // {SystemID}, {Name}, {Status} and {Type}; Replace is ordinal and
                            // replaces every occurrence, and text without these tokens passes
                            // through unchanged.
                            item.ScaleFormula = item.ScaleFormula
                                .Replace("{ההזמ תכרעמ}", "{SystemID}")
                                .Replace("{םש}", "{Name}")
                                .Replace("{סוטטס}", "{Status}")
                                .Replace("{גוס}", "{Type}");
                        }
                        // Display values are optional per element, so a null collection is
                        // skipped, while their formulas are normalized the same way as
                        // ScaleFormula.
                        if (item.DashboardElementDisplayValues != null)
                        {
                            foreach (var item1 in item.DashboardElementDisplayValues)
                            {
                                if (item1.Formula != null)
                                {
                                    item1.Formula = item1.Formula
                                    .Replace("{ההזמ תכרעמ}", "{SystemID}")
                                    .Replace("{םש}", "{Name}")
                                    .Replace("{סוטטס}", "{Status}")
                                    .Replace("{גוס}", "{Type}");
                                }
                            }
                        }
                    }
                }

                // The session is read only after the mapping, so a null dashboard list fails in
                // the loop above and is reported as an unknown save error with user "Unknown".
                InfoPipe infoPipe = InfoPipeSession();
                userName = infoPipe.User.FullName;
                
                
                var sysTableCommon = new SysTableCommonManager();
                

                // The user's existing dashboards are loaded here, but the save below uses only the
                // mapped DTOs.
                var dashboards = sysTableCommon.GetDashboard((int)infoPipe.User.ID, infoPipe.CultureIdentifier, false, false, false);

                // Converts the client DTOs into system-table entries, the form SaveDashboard
                // accepts.
                List<SysTableEntryBaseOfBase> dashboardElements = AlveNia.DasboardTables.DashboardC.GetListFromDto(dashboard);
                Logger.WriteGeneralVerbose("DashboardController - SaveDashBoardElement()", "Dashboard Elements DTO is mapped with main class", userName);

                sysTableCommon.SaveDashboard(infoPipe, dashboardElements);
                Logger.WriteGeneralInformation("DashboardController - SaveDashBoardElement()", "Dashboard Elements is being saved by user {0}", userName);

                return Json(true, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    Logger.WriteGeneralWarning("DashboardController - SaveDashBoardElement()", ex, "The attempt to save Dashboard Elements by user {0} had been rejected by the system.", userName);
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                Logger.WriteExceptionError("DashboardController - SaveDashBoardElement()", ex, "The attempt to save Dashboard Elements by user {0} had failed!", userName);
                return Json(new ErrorDTO(new ExceptionUnknownContractSave(ex)));
            }
        }

        /// <summary>
        /// Creates a new, empty dashboard with a name and description for a root entity type and
        /// returns its new ID as JSON.
        /// </summary>
        [HttpPost]
        public ActionResult SaveDashBoardNew(string name, string description, long rootEntityTypeID)
        {
            string userName = "Unkown";
            try
            {
                InfoPipe infoPipe = InfoPipeSession();
                userName = infoPipe.User.FullName;

                long newDashboardId = -1;
                newDashboardId = DashboardResults.SaveDashboard(infoPipe, name, description, rootEntityTypeID);

                // DashboardResults.SaveDashboard signals failure with -1 rather than an exception.
                if (newDashboardId == -1)
                {
                    Exception exception = new Exception("Contract creation failed");
                    Logger.WriteExceptionError("DashboardController - SaveDashBoardNew()", exception, "New Dashboard creation failed of unknown reason; name: {0}"
                         , name);
                    return Json(new ErrorDTO(new ExceptionUnknownContractSave(exception)));
                }

                Logger.WriteGeneralInformation("DashboardController - SaveDashBoardNew()", "New Dashboard is being created for user {0} dashboardId #{1}"
                    , userName, newDashboardId);
                return Json(newDashboardId); 
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    Logger.WriteGeneralWarning("DashboardController - SaveDashBoardNew()", ex, "The attempt to create Dashboard for user {0} had been rejected by the system.", userName);
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                Logger.WriteExceptionError("DashboardController - SaveDashBoardNew()", ex, "The attempt to create Dashboard for user {0} had failed!", userName);
                return Json(new ErrorDTO(new ExceptionUnknownContractSave(ex)));
            }                        
        }

        /// <summary>
        /// Returns the saved searches usable when configuring dashboard elements for a root entity
        /// type.
        /// </summary>
        [HttpPost]
        public ActionResult GetElementConfigData(long rootEntityTypeID)
        {
            try
            {
                var sysTableCommon = new SysTableCommonManager();
                InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
                List<SaveSearchDtos> savedsearchtable = sysTableCommon.GetSaveSearchTable(infoPipe.User, rootEntityTypeID, infoPipe, false, false, false, true);
                // A JavaScriptSerializer with the maximum length is used because its default limit
                // (2,097,152 characters) would throw on a large saved-search list; the result is
                // written directly as JSON content.
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                serializer.MaxJsonLength = Int32.MaxValue;
                ContentResult content = new ContentResult
                {
                    Content = serializer.Serialize(savedsearchtable),
                    ContentType = "application/json"
                };

                return content;
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                return Json(new ErrorDTO(new ExceptionUnknownContractInit(ex)));
            }

        }

        /// <summary>
        /// Returns the field groups visible to the session user.
        /// </summary>
        [HttpPost]
        public ActionResult GetGroupData()
        {
            try
            {
                var sysTableCommon = new SysTableCommonManager();
                InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
                List<FieldGroupDto> groupData = sysTableCommon.GetFieldGroupTable(infoPipe, false, false, false);
                return Json(groupData);
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                return Json(new ErrorDTO(new ExceptionUnknownContractInit(ex)));
            }
        }

        /// <summary>
        /// Returns the selectable values of a selector field, wrapped in an Options property, for
        /// use in formula editing.
        /// </summary>
        [HttpPost]
        public ActionResult GetSelectorFieldValuesForFormula(long FieldId)
        {
            try
            {
                InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
                return Json(new { Options = SysTableCommonManager.GetSelectorFieldValuesForFormula(FieldId, infoPipe) });
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                return Json(new ErrorDTO(new ExceptionUnknownContractInit(ex)));
            }
        }
        //Get Mapped fieldGroupId based on contractTypeID
        [HttpPost]
        public ActionResult GetMappedFieldGroupId(long contractTypeId)
        {
            // Returns the field group mapped to a contract type, with its description in the
            // session culture.
            try
            {
                InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
                CyleFen.FieldGroupsContractTypesMAP fieldGroupMap = new CyleFen.FieldGroupsContractTypesMAP();
                fieldGroupMap = ContractField.GetMappedFieldGroupIdwithContractTypeId(contractTypeId);
                // CultureId is trimmed before comparing, so padded stored values still match; if
                // no language row matches, the resulting null reference ends in the catch as a
                // generic admin error.
                string fieldGroupDesc = fieldGroupMap.FieldGroup.FieldGroupsLNGs.FirstOrDefault(t => t.CultureId.Trim() == infoPipe.CultureIdentifier).DescShort;
                // FieldGroupFlipDesc is filled only for right-to-left cultures and is null
                // otherwise.
                return Json(new
                {
                    FieldGroupDesc = fieldGroupDesc,
                    FieldGroupId = fieldGroupMap.FieldGroupID,
                    FieldGroupFlipDesc = infoPipe.CultureInfo.TextInfo.IsRightToLeft ? AlveNia.Utilities.FlipRTLCharAndUnify(fieldGroupDesc) : null
                });
            }
            catch (Exception ex)
            {
                // Unlike most handlers in this controller, every failure is logged before it is
                // classified.
                Logger.WriteExceptionError("DashboardController class - GetMappedFieldGroupId", ex, "Get groupFieldId mapped with contractTypeID");
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                return Json(new ErrorDTO(new ExceptionUnknownAdminSave("Failed while fetching the mapped groupFieldId", ex)));
            }
        }

        /// <summary>
        /// Reads InfoPipe from session; a missing key simply yields null.
        /// </summary>
        public InfoPipe InfoPipeSession()
        {
            InfoPipe infoPipe = null;
            try
            {
                HttpSessionStateBase session = HttpContext.Session;
                infoPipe = (InfoPipe)session["InfoPipe"];
               
            }
            catch (Exception ex)
            {
                // Only failures that carry a second-level inner exception are examined, and any
                // other failure is swallowed, leaving null as the result.
                if (ex.InnerException.InnerException != null)
                {
                    // A null-reference message at that depth is treated as an expired session and
                    // reported as ExceptionDataSessionOut.
                    if (ex.InnerException.InnerException.Message.Contains("Object reference not set to an instance of an Object"))
                    {
                        throw new ExceptionDataSessionOut();
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            return infoPipe;
        }
        
        /// <summary>
        /// Logs an error reported by client script and echoes it back as an ErrorDTO.
        /// </summary>
        [HttpPost]
        public ActionResult HandleClientSideError(string errorCode, string errorThrown, string errorMsg, string fileName, string functionName)
        {
            Exception ex = new Exception(errorMsg);
            // For example, errorMsg "x", code "500", file "PrefsViewModel", function "save" gives
            // "x. Error Code = 500 File Name = PrefsViewModel and Method Name = save".
            string user_message = errorMsg + string.Format(". Error Code = {0} File Name = {1} and Method Name = {2}", errorCode, fileName, functionName);
            Logger.WriteExceptionError("DashboardController - HandleClientSideError", ex, "{0}", user_message);
            ExceptionExtended ex1 = new ExceptionUnknownUnknownClientSide(user_message, ex);
            // The file name is compared case-insensitively; errors from the two admin view models
            // are classified as admin client-side errors, and all others remain unknown
            // client-side errors.
            if (fileName.ToLower() == "prefsviewmodel")
            {
                ex1 = new ExceptionUnknownAdminClientSide(user_message, ex);
            }
            if (fileName.ToLower() == "entityviewmodel")
            {
                ex1 = new ExceptionUnknownAdminClientSide(user_message, ex);
            }

            return Json(new ErrorDTO(ex1));
        }
        /// <summary>
        /// Bundles reference data into one response: the current advanced search, cache time flags,
        /// saved searches, document template names, and newly constructed search objects.
        /// </summary>
        [HttpPost]
        public ActionResult GetCachedData()
        {
            try
            {
                InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
                return Json(new
                {
                    AdvanceSearchPhrase = new ContractSearchResults(HttpContext, "").AdvancedSearch,
                    CacheTimeFlags = AlbeRio.Utils.GetCacheTimeFlags(),
                    SavedSearches = ApplicationCachedData.SavedSearches,
                    WordTemplates = AlbeRio.Utils.GetDocTemplatesName(),
                    NewSearch = new AdvanceSearchPhrase(),
                    NewSearchItem = new BelneVio.FieldSearchItem()
                });
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                return Json(new ErrorDTO(new ExceptionUnknownContractInit(ex)));
            }
        }
        /// <summary>
        /// Returns the same cache time flags as GetCachedData, on their own.
        /// </summary>
        [HttpPost]
        public ActionResult GetCacheTimeFlags()
        {
            return Json(AlbeRio.Utils.GetCacheTimeFlags());
        }

        /// <summary>
        /// Runs a stored search and returns info for the contracts it finds.
        /// </summary>
        [HttpPost]
        public ActionResult GetDataForAddContractRecord(long SearchID, long FieldGroupID)
        {
            InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
            if (infoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.Dashboard))
            {
                var sysTableCommon = new SysTableCommonManager();
                // The saved search is stored as a JSON string and is turned back into a search
                // phrase object before it can be run.
                var searchPhrase = BelneVio.Utilities.ReflectSearchPhraseJsonToObject(sysTableCommon.GetSavedSearchPhraseString(SearchID));
                var finder = new ContractFinder();
                // A default AdvancedSearchPagingModel is passed, and the contract list in
                // results.Key is used for the info lookup.
                var results = finder.FindContracts(searchPhrase, infoPipe.User.ID.Value, infoPipe.User.DefaultCultureIdentifier, new AdvancedSearchPagingModel());
                var manager = new ContractManager();

                // There is no catch in this action, so failures reach MVC's error handling instead
                // of becoming an ErrorDTO.
                return Json(manager.GetContractsInfo(results.Key));
            }
            else
            {
                return Json(new ErrorDTO(new ExceptionDataContractReadLicenseExpired()));
            }
        } 

        /// <summary>
        /// Returns one contract, loaded unpaged, together with the role and permissions the load
        /// reports for the session user.
        /// </summary>
        [HttpPost]
        public ActionResult GetContractByID(long ContractID)
        {
            InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
            if (infoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.Dashboard))
            {
                try
                {
                    var sectionPaging = new ContractSectionPaging().SetDontPage();
                    Role role = null;
                    Permissions permissions = null;

                    var contract = ContractManager.GetContract(ContractID, infoPipe, sectionPaging, out role, out permissions);
                

                    return Json(new { contract = contract, permissions = permissions, role = role });
                }
                catch (Exception ex)
                {
                    // The log source names the Contract controller, although this action belongs
                    // to the dashboard controller.
                    Logger.WriteGeneralWarning("Contract controller - GetData", ex, "InitContract operation failed");

                    if (ex is ExceptionExtended)
                    {
                        return Json(new ErrorDTO(ex as ExceptionExtended));
                    }

                    return Json(new ErrorDTO(new ExceptionUnknownContractRead(ex)));
                }
            }
            else
            {
                return Json(new ErrorDTO(new ExceptionDataContractReadLicenseExpired()));
            }

        }
    }
}
