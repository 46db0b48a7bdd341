/*
 * Serves the contract pages and their AJAX calls: cached item lookups, opening a contract to read
 * or edit, loading, saving and deleting it, file upload and download, catalog records, batch edits
 * across contracts, a Word merge and a hand-off of documents through a shared signing folder.
 * Contract-level actions keep a ContractOfUser view model in session under "ContractOfUser" and
 * create it when missing. They call InitContract before indexing Managers[contractID], because
 * that entry is what they then read or change. Failures usually come back as JSON:
 * ExceptionExtended is passed on as it is, and other exceptions are wrapped in a generic read or
 * save exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using System.IO;
using System.Diagnostics;
using System.Web;
using System.Resources;

using CyviTo.Licence;

using ObreVia;
using AlbeRio;
using TopContractsBLBase;
using AlveNia;
using AlveNia.SystemTables;
using CyleFen;
using BelneVio;
using BelneVio.Diagnostics;
using ValriBex;
using TopContractsStorage;
using DaltaLor.ViewModels;

namespace DaltaLor.Controllers
{
    /// <summary>
    /// Its actions share the session-backed ContractOfUser property, so a model created by one
    /// request is the one later requests in the same session read and change.
    /// </summary>
    public class ContractController : ControllerWithSysTables
    {
        /// <summary>
        /// Built once per controller instance and used by the three item-lookup actions.
        /// SaveContract and DeleteContract create their own ContractService when they refresh the
        /// cache.
        /// </summary>
        private readonly ContractService _contractService;

        public ContractController()
        {
            _contractService = new ContractService();
        }

        /// <summary>
        /// OutputCache with Location Client lets the browser reuse the JSON for 86400 seconds (24
        /// hours). VaryByParam "*" gives each categoryID and searchText pair its own cached copy,
        /// so a new search text reaches the server but a repeated one does not.
        /// </summary>
        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetItemNamesWithParams(long categoryID, string searchText)
        {         
            // The user ID is read from the InfoPipe stored under Global.InfoPipeKeyName. A missing
            // session entry or a null User gives a NullReferenceException, and a User whose ID has
            // no value throws InvalidOperationException at .Value. AllowGet is required because
            // MVC rejects JSON results on GET requests by default.
            return Json(_contractService.GetItemNamesWithParams(categoryID, ((InfoPipe)HttpContext.Session[Global.InfoPipeKeyName]).User.ID.Value, searchText), JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        [HttpGet]
        public JsonResult GetIDsAndNamesOfItems()
        {
            // The list is scoped by the current user's ID only and has no parameters, so the
            // client keeps a single cached copy for a day.
            return Json(_contractService.GetItemNames(((InfoPipe)HttpContext.Session[Global.InfoPipeKeyName]).User.ID.Value), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetItemDALPropertiesByID(long ID)
        {
            // Each ID gets its own client-cached response, because VaryByParam "*" includes ID in
            // the cache key.
            return Json(_contractService.GetItemDALPropertiesByID(ID, ((InfoPipe)HttpContext.Session[Global.InfoPipeKeyName]).User.ID.Value), JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 86400, VaryByParam = "none", Location = System.Web.UI.OutputCacheLocation.Client)]
        public ActionResult ViewMode(long? ContractID)
        {

            // The message grows through the steps below and is logged once, before the view is
            // returned.
            string messageString = string.Format("Contract #{0} is requested for reading", ContractID);

            ViewModels.ContractOfUser prepopulatedContracts = null;

            // If reading the session throws, for example because the stored object is of another
            // type, prepopulatedContracts stays null and the block below treats it like an empty
            // slot.
            try
            {
                prepopulatedContracts = this.ContractOfUser;
            }
            catch
            {
                // swallow this exception for the sake of later throwing a better cleaner platform-specific error
            }

            if (prepopulatedContracts == null)
            {
                messageString += "; pre-loaded contracts-list was not found in session";

                // The assignment goes through the property setter into the session, so every later
                // read of ContractOfUser in this request returns this new model.
                ContractOfUser = new ViewModels.ContractOfUser(this.HttpContext);
            }
            else
            {
                messageString += "; pre-loaded contracts-list was found in session";
            }

            // Both null checks run before User.ID and FullName are read for the log line, so a
            // missing user ends in this registration exception and not a NullReferenceException.
            if (ContractOfUser.InfoPipe == null)
            {
                throw new ExceptionDataContractReadUserNotRegistered();
            }

            if (ContractOfUser.InfoPipe.User == null)
            {
                throw new ExceptionDataContractReadUserNotRegistered();
            }
            messageString += string.Format("; requested by user #{0} ({1})", ContractOfUser.InfoPipe.User.ID, ContractOfUser.InfoPipe.User.FullName);
            // Read mode. EditMode sets this flag to true and only clears it again for limited
            // roles.
            ContractOfUser.StartEdit = false;

            Logger.WriteGeneralInformation("ContractController - View Mode", messageString);
            // Messages left in session under this key are appended to the model's
            // CompletionMessage once and then removed, so a page refresh does not show them again.
            if (Session["SaveContractCompletionMsgs"] != null)
            {
                if (!string.IsNullOrEmpty((Session["SaveContractCompletionMsgs"].ToString())))
                    ContractOfUser.CompletionMessage += Session["SaveContractCompletionMsgs"].ToString();

                Session.Remove("SaveContractCompletionMsgs");
            }
            // ContractID.Value throws InvalidOperationException when no ContractID was supplied.
            // The user ID is narrowed to int for this call.
            ViewBag.RoleID = AlveNia.Contract.GetRoleIDInContract(ContractID.Value, (int)ContractOfUser.InfoPipe.User.ID, null);
            // The category is looked up through the model here, while EditMode takes it from the
            // loaded contract's ParentContractTypeID.
            ViewBag.CategoryID = ContractOfUser.GetCategoryOfContract(ContractID.Value);

            return View(ContractOfUser);
        }

        [OutputCache(Duration = 86400, VaryByParam = "none", Location = System.Web.UI.OutputCacheLocation.Client)]
        public ActionResult EditMode(long contractID)
        {

            string messageString = string.Format("Contract #{0} is requested for editing", contractID);
            // Unlike ViewMode and GetData, this reads the property without a try/catch, so an
            // exception from the session cast reaches the caller.
            if (this.ContractOfUser == null)
            {

                messageString += "; pre-loaded contracts-list was not found in session";

                this.ContractOfUser = new ViewModels.ContractOfUser(this.HttpContext);
            }
            else
            {
                messageString += "; pre-loaded contracts-list was found in session";
            }

            // RedirectOnError inspects the InfoPipe. A non-null redirect is returned to the
            // browser as it is, and null lets the edit go ahead.
            UtilityController ctrlUtility = new UtilityController();

            RedirectToRouteResult errorRedirect = ctrlUtility.RedirectOnError(this.ContractOfUser.InfoPipe);

            if (errorRedirect != null)
            {
                return errorRedirect;
            }

            // Runs only after RedirectOnError returned null, which this code relies on to have a
            // User to log.
            messageString += string.Format("; requested by user #{0} ({1})", ContractOfUser.InfoPipe.User.ID, ContractOfUser.InfoPipe.User.FullName);
            Logger.WriteGeneralInformation("ContractController - Edit Mode", messageString);

            ContractOfUser.StartEdit = true;

            // Unlike ViewMode's append, the create-completion text replaces CompletionMessage, and
            // the key is removed so the message appears only once.
            if (Session["CreateContractCompletionMsgs"] != null && !string.IsNullOrEmpty(Session["CreateContractCompletionMsgs"].ToString()))
            {
                ContractOfUser.CompletionMessage = Session["CreateContractCompletionMsgs"].ToString();

                Session.Remove("CreateContractCompletionMsgs");
            }
            // role assignment
            ViewBag.RoleID = AlveNia.Contract.GetRoleIDInContract(contractID, (int)ContractOfUser.InfoPipe.User.ID, null);
            // Must run before Managers[contractID] is indexed on the next line, because this call
            // fills that entry for the contract.
            ContractOfUser.InitContract(contractID);
            ViewBag.CategoryID = ContractOfUser.Managers[contractID].SelectedContract.Properties.ParentContractTypeID;
            // A limited role gets the same "ViewMode" view but with StartEdit reset to false, so
            // the contract opens read-only even through the edit route.
            if (AlveNia.SystemTables.Role.IsRoleLimited(ViewBag.RoleID))
            {
                ContractOfUser.StartEdit = false;
            }
            return View("ViewMode", ContractOfUser);
        
        }

        /// <summary>
        /// Returns the loaded contract, the user's permissions on it and a RoleDto, all taken from
        /// the same Managers entry, for the client-side form.
        /// </summary>
        [HttpPost]
        public ActionResult GetData(long contractID)
        {
            ViewModels.ContractOfUser prepopulatedContracts = null;

            try
            {
                prepopulatedContracts = this.ContractOfUser;
            }
            catch
            {
                // swallow this exception for the sake of later throwing a better cleaner platform-specific error
            }

            // Same session fallback as ViewMode, but without logging.
            if (prepopulatedContracts == null)
            {
                //redundant, but without this line there is bug when refreshing contractForm_grfr_general.aspx
                ContractOfUser = new ViewModels.ContractOfUser(this.HttpContext);
            }

            // The property getter reads the session again. If nothing came back, the client gets a
            // security error DTO instead of a NullReferenceException from InitContract.
            if (ContractOfUser == null)
            {
                return Json(new ErrorDTO(new ExceptionSecurityContractReadContractIdMissing()));
            }

            try
            {
                // Any failure while loading, including a contract the user cannot read, lands in
                // the catch below. There it is logged as a warning and returned as an error DTO.
                ContractOfUser.InitContract(contractID);
                // Role is wrapped in RoleDto before serialisation, while the contract and
                // permissions objects are serialised as they are.
                return Json(new
                {
                    Contract = ContractOfUser.Managers[contractID].SelectedContract,
                    Permissions = ContractOfUser.Managers[contractID].UserPermissions,
                    RoleDto = new RoleDto(ContractOfUser.Managers[contractID].Role)

                });
            }
            catch (Exception ex)
            {
                Logger.WriteGeneralWarning("Contract controller - GetData", ex, "InitContract operation failed");
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                // An exception that is not ExceptionExtended is wrapped, so the client always gets
                // the same ErrorDTO shape.
                return Json(new ErrorDTO(new ExceptionUnknownContractRead(ex)));
            }

        }

        /// <summary>
        /// Saves a posted contract and answers with an error DTO, the completion text or true.
        /// </summary>
        [HttpPost]
        public ActionResult SaveContract(AlveNia.Contract contract)
        {
            // Called for its side effects only, and the view it returns is discarded. It makes
            // sure ContractOfUser exists in session, checks the user, consumes any
            // SaveContractCompletionMsgs and logs the request. Because it sits outside the try,
            // its exceptions reach the caller unconverted.
            this.ViewMode(contract.ID);
            // Fallback shown in the log lines when the user's name cannot be read. The empty catch
            // below keeps a failed name lookup from aborting the save.
            string userName = "Unknown";
            try
            {
                try
                {
                    userName = ContractOfUser.InfoPipe.User.FullName;
                }
                catch
                {
                }
                ObreVia.ActionResultsWithID trio = ContractOfUser.SaveContract(contract);

                // A ResultID of -1 is logged as a failure even without errors. The response below
                // still depends only on HasErrors and the completion messages, so in that case the
                // client gets the completion text or true.
                if ((trio.ResultID == -1) || trio.HasErrors)
                {
                    Logger.WriteExceptionError("ContractController - SaveContract()",
                    new Exception("Unknown error"),
                   "The attempt to save contract #{0} by user {1} had failed for an unknown reason!",
                    contract.ID,
                      userName);
                }
                else
                {
                    // The shared contract cache is refreshed only on the success path, so lists
                    // served by ContractService pick up the change.
                    ContractService contractService = new ContractService();
                    contractService.RefreshCache();
                    // The verb depends on the sign of ResultID: 57 logs "saved", while 0 or any
                    // other non-positive value except -1, which took the branch above, logs
                    // "deleted".
                    Logger.WriteGeneralInformation("ContractController - SaveContract()",
                    "Contract #{0} has been {1} by {2}",
                    contract.ID,
                    trio.ResultID > 0 ? "saved" : "deleted",
                    userName);

                }
                // The order of precedence is errors, then non-blank completion messages as a JSON
                // string, then plain true.
                if (trio.HasErrors)
                {
                    return Json(trio.GetSummarizedErrorDTO(), JsonRequestBehavior.AllowGet);
                }
                else if (!String.IsNullOrWhiteSpace(trio.CompletionMessagesText()))
                {
                    return Json(trio.CompletionMessagesText(), JsonRequestBehavior.AllowGet);
                }
                return Json(true, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // ExceptionExtended is treated as a rejection by the system. It is logged as a
                // warning and its own DTO goes back to the client.
                if (ex is ExceptionExtended)
                {
                    Logger.WriteGeneralWarning("ContractController - SaveContract()",
                        ex,
                        "The attempt to save contract #{0} by user {1} had been rejected by the system.",
                        contract.ID,
                        userName);
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                // Date-parse failures are recognised by message text and mapped to a specific
                // invalid-date DTO without logging. The match depends on the English text of the
                // framework's FormatException.
                if (ex.Message.Contains("String was not recognized as a valid DateTime"))
                {
                    return Json(new ErrorDTO(new ExceptionDataContractSaveContractInvalidDate()));
                }
                Logger.WriteExceptionError("ContractController - SaveContract()",
                    ex,
                    "The attempt to save contract #{0} by user {1} had failed!",
                    contract.ID,
                    userName);
                return Json(new ErrorDTO(new ExceptionUnknownContractSave(ex)));
            }
        }

        /// <summary>
        /// Deletes one contract and answers with either an error DTO or the dashboard URL for the
        /// client to navigate to.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteContract(long ContractID)
        {
            string userName = "Unknown";
            try
            {
                try
                {
                    userName = ContractOfUser.InfoPipe.User.FullName;
                }
                catch
                {
                }
                Logger.WriteGeneralInformation("ContractController - DeleteContract()",
                    "Contract #{0} is being deleted by {1}",
                    ContractID,
                    userName);
                ObreVia.Contracts contracts = new ObreVia.Contracts();
                // Deletion goes through ObreVia.Contracts with the session user's InfoPipe. Errors
                // from this call are reported in the result object rather than thrown.
                ActionResultsWithID TrioOfResults = contracts.DeleteContract(ContractOfUser.InfoPipe, ContractID);
                // HasErrors here is treated as a veto from an action extension. It is turned into
                // an exception, logged and returned as a rejection DTO, and the cache is not
                // refreshed.
                if (TrioOfResults.HasErrors)
                {
                    // this is not a report of a problem per se, but rather a 
                    // notification of an expected and legitimate exception
                    Exception objException = TrioOfResults.GetExceptionFromErrors();
                    Logger.WriteExceptionError("ContractController - DeleteContract",
                        objException,
                        "Contract deletion rejected by action extension; ID: {0}",
                        ContractID);
                    return Json(new ErrorDTO(new ExceptionDataContractDeleteActionExtensionReject(objException)));
                }
                ContractService serviceObject = new ContractService();
                serviceObject.RefreshCache();
                // The response is a JSON string holding the URL of Dashboard/Normal, not a
                // redirect result.
                return Json(Url.Action("Normal", "Dashboard"));
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    Logger.WriteGeneralWarning("ContractController - DeleteContract()",
                        ex,
                        "The attempt to delete contract #{0} by user {1} had been rejected by the system.",
                        ContractID,
                        userName);
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                // A foreign-key conflict on FK_SearchResultsContracts_SearchResultsContracts,
                // found in the inner exception's message text, is mapped to a dedicated DTO
                // without logging. Both substrings must be present for this to match.
                if (ex.InnerException != null)
                {
                    string strMessage = ex.InnerException.Message;
                    bool isErrorForDeleteRelationContractSearchResults = strMessage.Contains("DELETE statement conflicted") &&
                                                                        strMessage.Contains("FK_SearchResultsContracts_SearchResultsContracts");
                    if (isErrorForDeleteRelationContractSearchResults)
                    {
                        return Json(new ErrorDTO(new ExceptionDataContractSaveDeleteSearchContract()));
                    }
                }
                Logger.WriteExceptionError("ContractController - DeleteContract()",
                    ex,
                    "The attempt to delete contract #{0} by user {1} had failed!",
                    ContractID,
                    userName);
                return Json(new ErrorDTO(new ExceptionUnknownContractSave(ex)));
            }
        }

      
        #region "Private Properties"
        /// <summary>
        /// Session-backed view model shared by the contract actions. The getter returns null when
        /// the slot is empty and throws InvalidCastException when it holds another type. Each read
        /// and write goes straight to the session, so there is no per-request copy.
        /// </summary>
        private DaltaLor.ViewModels.ContractOfUser ContractOfUser
        {
            get
            {
                var objAppContractOfUser = (DaltaLor.ViewModels.ContractOfUser)HttpContext.Session["ContractOfUser"];
                return objAppContractOfUser;
            }
            set { HttpContext.Session["ContractOfUser"] = value; }
        }
        #endregion

        [HttpPost]
        public ActionResult GetApplications(long ContractID, int ApplicationID)
        {
            try
            {

                // Reads the InfoPipe from the literal session key "InfoPipe", while the item
                // lookups above use Global.InfoPipeKeyName.
                var infopipe = (InfoPipe)(HttpContext.Session["InfoPipe"]);

                var result = ContractManager.GetApplications(ContractID, ApplicationID, infopipe);
                return Json(result);

            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                // Errors that are not ExceptionExtended are reported as an admin read failure
                // carrying the "Failed getting Applications" text.
                return Json(new ErrorDTO(new ExceptionUnknownAdminRead("Failed getting Applications", ex)));
            }
        }


        /// <summary>
        /// Stores an upload in the temporary storage folder under a new GUID-based name and returns
        /// that name and its URL. It accepts either a raw request body named by the qqfile query
        /// value or the first file of a multipart form.
        /// </summary>
        [HttpPost]
        public ActionResult FileUpload()
        {
            // ImageAbsPath ends up as a URL under TempFileUrl, not a disk path, despite its name.
            string FileName = string.Empty;
            string ImageAbsPath = string.Empty;

            string extension = string.Empty;
            string fileNameOriginal;

            try
            {
                StorageManager objStorageManager = new StorageManager();
                string strPath = objStorageManager.TempFilePath;

                //--- the qq-file plugin posts the stream as an 'InputStream'  
                if (!string.IsNullOrEmpty(Request.QueryString["qqfile"]))
                {
                    // The original name comes from Request["qqfile"]. Only its extension is kept,
                    // so "Report.PDF" is stored as "<new guid>.pdf".
                    extension = ExtractFileExtension(fileNameOriginal = Request["qqfile"]);
                    FileName = string.Format("{0}.{1}", Guid.NewGuid().ToString(), extension);

                    // The whole request body is taken as the file content, read with one Read call
                    // into a buffer the length of the stream.
                    var bytesOfReceivedFile = new byte[Request.InputStream.Length];
                    Request.InputStream.Read(bytesOfReceivedFile, 0, bytesOfReceivedFile.Length);

                    // Save File
                    objStorageManager.SaveFile(strPath, FileName, bytesOfReceivedFile);

                    // physicalPath in the response is only the generated file name. relativePath
                    // joins TempFileUrl and that name with a slash.
                    ImageAbsPath = string.Format("{0}/{1}", objStorageManager.TempFileUrl, FileName);

                    Logger.Write(BelneVio.Diagnostics.LogCategory.Tracing, "File Saved", ImageAbsPath, TraceEventType.Information);

                    return Json(new
                    {
                        success = true,
                        physicalPath = FileName,
                        relativePath = ImageAbsPath
                    });

                }
                else if (Request.Files.Count > 0)
                {
                    var file = Request.Files[0];

                    // Path.GetFileName strips any folder part a browser sends with the name before
                    // the extension is taken.
                    extension            = ExtractFileExtension(fileNameOriginal = System.IO.Path.GetFileName(file.FileName));
                    // CreateFileName builds the same "<guid>.<extension>" form as the qqfile
                    // branch.
                    FileName             = CreateFileName(extension);

                    var bytesOfReceivedFile = new byte[Request.Files[0].InputStream.Length];
                    Request.Files[0].InputStream.Read(bytesOfReceivedFile, 0, bytesOfReceivedFile.Length);

                    // Save File
                    objStorageManager.SaveFile(strPath, FileName, bytesOfReceivedFile);

                    ImageAbsPath = string.Format("{0}/{1}", objStorageManager.TempFileUrl, FileName);

                    Logger.Write(BelneVio.Diagnostics.LogCategory.Tracing, "File Saved", ImageAbsPath, TraceEventType.Information);

                    return Json(new
                    {
                        success = true,
                        physicalPath = FileName,
                        relativePath = ImageAbsPath
                    });

                }
            }
            catch (Exception ex)
            {
                // The exception is logged and its message goes back with success = false, so the
                // uploader can show it.
                Logger.Write(ex, TraceEventType.Error);
                return Json(new
                {
                    success = false,
                    message = ex.Message
                });
            }

            // Reached when there is neither a qqfile query value nor a posted file. MVC turns a
            // null result into an empty response.
            return null;

        }

        /// <summary>
        /// Checks that the document belongs to the contract for this user, then redirects to
        /// ViewFile with the stored path passed through Encrypt.
        /// </summary>
        public ActionResult DownloadFile(long contractID, long docID)
        {
            ContractManager manager = new ContractManager();
            InfoPipe infopipe = (InfoPipe)(HttpContext.Session["InfoPipe"]);
            string filePath = null;
            try
            {
                // The lookup's main use here is the out parameter filePath. An exception from it,
                // such as a missing document or no access, skips the redirect and goes to the
                // error page.
                AlveNia.ContractDoc objContractDoc = manager.GetContractDocByDocID(contractID, docID, infopipe, out filePath);

                // The path travels in the query string only in its encrypted form, and ViewFile
                // decrypts it.
                return RedirectToAction("ViewFile", "Contract", new
                {
                    contractID = contractID,
                    filePath = BelneVio.Security.Cryptography.Encrypt(filePath)
                });

            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    // The ErrorDTO object is passed as route values to Error/DisplayError.
                    return RedirectToAction("DisplayError", "Error", new ErrorDTO((ex as ExceptionExtended)));
                }

                return RedirectToAction("DisplayError", "Error", new ErrorDTO(new ExceptionUnknownContractRead(ex)));
            }
        }

        /// <summary>
        /// Streams a stored contract document inline to the browser after decrypting the path made
        /// by DownloadFile.
        /// </summary>
        public void ViewFile(long contractID, string filePath)
        {
            FileInfo fileInfo = new FileInfo(BelneVio.Security.Cryptography.Decrypt(filePath));

            string extension = System.IO.Path.GetExtension(fileInfo.FullName).ToLowerInvariant();
            string mimeType = "";

            // The dictionary is keyed without the dot, so ".PDF" becomes ".pdf" and then "pdf". An
            // extension that is missing or not in the dictionary falls back to "unknown/unknown".
            if ((extension.Length > 0) && (AlveNia.ContractDoc.MIMETypesDictionary.ContainsKey(extension.Remove(0, 1))))
            {
                mimeType = AlveNia.ContractDoc.MIMETypesDictionary[extension.Remove(0, 1)];
            }
            else
            {
                mimeType = "unknown/unknown";
            }

            if (fileInfo.Exists)
            {
                // The stored layout must be <folder ending in a number>/<number>.<ext>. For
                // "...\12\345.pdf", directoryName is 12 and fileName is 345. Any non-numeric part
                // makes long.Parse throw FormatException.
                long directoryName = long.Parse(System.IO.Path.GetDirectoryName(fileInfo.FullName).Split(System.IO.Path.DirectorySeparatorChar).Last());
                long fileName = long.Parse(fileInfo.Name.Split('.').First());

                InfoPipe infopipe = (InfoPipe)(HttpContext.Session["InfoPipe"]);
                ContractManager manager = new ContractManager();
                string tempFilePath = null;
                // The numeric file name is used as the document ID for this contract. The lookup
                // runs before any header is written, so if it throws, no file content is sent.
                AlveNia.ContractDoc doc = manager.GetContractDocByDocID(contractID, fileName, infopipe, out tempFilePath);

                // Clears anything already buffered so the body is only the file.
                Response.ClearContent();
                // inline asks the browser to display the file rather than save it. The filename is
                // the stored numeric name, not the original upload name.
                Response.AddHeader("Content-Disposition", "inline; filename=" + fileInfo.Name);
                Response.AddHeader("Content-Length", fileInfo.Length.ToString());

                Response.ContentType = mimeType.ToLower();

                // TransmitFile writes the file from disk without loading it into memory.
                // Response.End then ends the request at once, which in ASP.NET is done by raising
                // ThreadAbortException.
                Response.TransmitFile(fileInfo.FullName);
                Response.End();

                return;
            }


            // Reached only when the decrypted path points at no file.
            throw new ExceptionDataContractReadFileNotFound();
        }


        #region "Integration"


        [HttpPost]
        public ActionResult GetOrganization()
        {
            try
            {
                // Preferences loads the organisation units into TableEntries through
                // InitOrganization, and every entry is then cast to Unit. An entry of another type
                // makes the Cast throw InvalidCastException, which ends up as the generic admin
                // error.
                var vmodel = new Preferences(HttpContext);

                vmodel.InitOrganization(false);

                var liDTO = UnitDto.CreateListFromUnits(vmodel.TableEntries.Cast<AlveNia.SystemTables.Unit>().ToList());
                return Json(liDTO);

            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                return Json(new ErrorDTO(new ExceptionUnknownAdminRead("Failed getting Organization", ex)));
            }
        }

        #endregion

        /// <summary>
        /// Takes the text after the last dot and lower-cases it: "a.b.DOCX" gives "docx". With no
        /// dot, LastIndexOf returns -1, so the start index is 0 and the whole name is returned, for
        /// example "README" gives "readme".
        /// </summary>
        private string ExtractFileExtension(string fileName)
        {
            var extension = fileName.Substring(fileName.LastIndexOf('.') + 1);
            return extension.ToLower();
        }

        private static void ValidateFileType(string extension)
        {
            if (false == System.Text.RegularExpressions.Regex.IsMatch(extension, @"(.*?)(jpg|jpeg|gif|png)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                throw new Exception("Wrong file format.\nJpg, Gif or Png files allowed");
            }
        }

        /// <summary>
        /// A new GUID makes every stored name distinct however many uploads share an original name.
        /// </summary>
        private string CreateFileName(string extension)
        {
            return string.Format("{0}.{1}", Guid.NewGuid().ToString(), extension);
        }

        /// <summary>
        /// GetFullPath resolves "..", "." and relative parts before the comparison. The trailing
        /// separator stops a sibling with a longer name from matching: the folder "C:\tmp" becomes
        /// "C:\tmp\", so "C:\tmp2\x" fails while "C:\tmp\x" passes. The comparison ignores case.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            string folderFull = System.IO.Path.GetFullPath(folder);
            if (!folderFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                folderFull += System.IO.Path.DirectorySeparatorChar;
            }
            return System.IO.Path.GetFullPath(path).StartsWith(folderFull, StringComparison.OrdinalIgnoreCase);
        }

        #region "Integration"


        [HttpPost]
        public ActionResult GetSelectorFieldValues(long FieldId)
        {            
            // Selector values are localised with the session InfoPipe's CultureIdentifier.
            InfoPipe infopipe = (InfoPipe)(HttpContext.Session["InfoPipe"]);
            return Json(new
            {
                FieldsAndTypes = SysTableCommonManager.GetSelectorFieldValues(FieldId, infopipe.CultureIdentifier)
            });
        }

        [HttpPost]
        public ActionResult GetSelectorEntityFieldValues(long ContractID, long FieldGroupID)
        {

            // Returns the selector values for one field group in the context of a given contract.
            return Json(new
            {
                FieldsAndTypes = SysTableCommonManager.GetSelectorEntityFieldValues(ContractID, FieldGroupID)
            });
        }

        [HttpPost]
        public JsonResult GetFieldNameByIDs(long[] FieldIDs)
        {
            // Takes an array of field IDs in one post and returns their names.
            return Json(SysTableCommonManager.GetFieldNameByIDs(FieldIDs));
        }

        [HttpPost]
        public JsonResult GetEntityRecordsByContractID(long SystemID)
        {
            return Json(SysTableCommonManager.GetEntityRecordsByContractID(SystemID));
        }


        [HttpPost]
        public JsonResult GetCatalogWithFields(long FieldID)
        {
            InfoPipe infopipe = (InfoPipe)(HttpContext.Session["InfoPipe"]);
            // Looks up the catalog (a FieldGroup) that the field points to. Its ID, converted to
            // long, selects both the search fields and the key of the search phrase.
            AlveNia.SystemTables.FieldGroup fg = SysTableCommonManager.GetCatalogWithFields(FieldID);
            return Json(new
            {
                CatalogRecord = fg,
                Fields = new CatalogRecordsSearchPhrase(ContractFinder.GetCatalogFieldsForSearch(Convert.ToInt64(fg.ID), infopipe.User.DefaultCultureIdentifier), Convert.ToInt64(fg.ID))
            });
        }

        [HttpPost]
        public JsonResult GetEmptyCatalogRecordWithFields(long FieldID)
        {
            InfoPipe infopipe = (InfoPipe)(HttpContext.Session["InfoPipe"]);
            // Returns the catalog plus a fresh, unsaved Contract the client can fill as a new
            // catalog record. It is typed by the first entry of ContractTypeIDsVisible, so an
            // empty list throws ArgumentOutOfRangeException.
            AlveNia.SystemTables.FieldGroup fg = SysTableCommonManager.GetCatalogWithFields(FieldID);

            return Json(new
            {
                CatalogRecord = fg,
                Fields = new AlveNia.Contract(fg.OrganizationIdentifier, "", Convert.ToInt64(fg.ContractTypeIDsVisible[0]), 1/*Initialized*/, infopipe.User.ID.Value, 0/*Process*/, null)
            });
        }


        [HttpPost]
        public JsonResult SaveNewCatalogRecord(AlveNia.Contract newContractCatalogRecord)
        {
            InfoPipe infopipe = (InfoPipe)(HttpContext.Session["InfoPipe"]);
            try
            {
                // A negative ID marks a record not yet stored. It first gets a real ID from
                // CreateEntityRecord and is marked not new before the full save below.
                if (newContractCatalogRecord.ID < 0)
                {
                    newContractCatalogRecord.ID = AlbeRio.ContractManager.CreateEntityRecord(
                                                        (InfoPipe)HttpContext.Session["InfoPipe"],
                                                        "",
                                                        (int)newContractCatalogRecord.Properties.ContractTypeID,
                                                        newContractCatalogRecord.Properties.StatusID);
                    newContractCatalogRecord.New = false;
                }
                AlbeRio.ContractManager.SaveCatalogRecord(newContractCatalogRecord, infopipe);
                CatalogService catalogService = new CatalogService();
                // The catalog cache for this contract type is refreshed before it is read back, so
                // the returned list includes the save.
                catalogService.RefreshCache(newContractCatalogRecord.Properties.ContractTypeID);
                List<KeyValuePair<long, CatalogValueForCache>> catalog = catalogService.GetSelectorFieldList(newContractCatalogRecord.Properties.ContractTypeID, "", false);
                // Returns the last entry of the refreshed selector list. If the list is empty,
                // this is a default KeyValuePair with key 0 and a null value.
                return Json(catalog.LastOrDefault(), JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                // Same message-text match for date-parse failures as in SaveContract.
                if (ex.Message.Contains("String was not recognized as a valid DateTime"))
                {
                    return Json(new ErrorDTO(new ExceptionDataContractSaveContractInvalidDate()));
                }
                return Json(new ErrorDTO(new ExceptionUnknownContractSave(ex)));
            }
        }

        [HttpPost]
        public JsonResult GetCatalogRecordSearchResults(CatalogRecordsSearchPhrase catalogsSearchPhrase)
        {
            InfoPipe infopipe = (InfoPipe)(HttpContext.Session["InfoPipe"]);
            ContractFinder finder = new ContractFinder();

            // The search is run for the session user's InfoPipe, and the matching records come
            // back as full Contract objects.
            List<AlveNia.Contract> results = finder.RunCatalogRecordsSearch(catalogsSearchPhrase, infopipe);

            return Json(results);
        }


        [HttpPost]
        public ActionResult GetAllUsersOfContract(long ContractID)
        {
            InfoPipe infopipe = (InfoPipe)(HttpContext.Session["InfoPipe"]);
            var manager = new ContractManager();
            // The user list is localised with the InfoPipe's CultureIdentifier.
            return Json(manager.GetAllContractUsers(ContractID, infopipe.CultureIdentifier));
        }

        #endregion

        /// <summary>
        /// Builds the batch-operation partial view, narrowed to one category when a positive ID is
        /// given.
        /// </summary>
        public ActionResult BatchOperation(long? categoryID)
        {
            var model = new BaseModelWithContracts(HttpContext);

            // With a lifted comparison, null > 0 is false, so a null or zero categoryID keeps the
            // unfiltered model built above.
            if (categoryID > 0 && categoryID != null)
            {
                model = new BaseModelWithContracts(HttpContext, (long)categoryID);
            }

            // The view gets 0 instead of null.
            ViewBag.CategoryID = categoryID == null ? 0 : categoryID;
            UserService service = new UserService();
            // The user cache's last-change time is passed to the view.
            ViewBag.UserCacheKeyTime = service.GetLastTime();

            return PartialView(model);
        }

        /// <summary>
        /// Changes one contract's status and reports success or failure for that single contract.
        /// It answers GET as well as POST, since the action has no verb attribute.
        /// </summary>
        public ActionResult BatchOperationChangeStatus(long contractID, int statusID)
        {
            var result = new ViewModels.BatchOperationResultModel();
            try
            {

                // Creates the session model when absent so InitContract below has an object to
                // fill.
                if (ContractOfUser == null)
                {
                    ContractOfUser = new ViewModels.ContractOfUser(this.HttpContext);
                    if (ContractOfUser == null)
                    {
                        new ExceptionSecurityContractReadContractIdMissing();
                    }
                }

                ContractOfUser.InitContract(contractID);
                AlveNia.Contract contractToUpdate = ContractOfUser.Managers[contractID].SelectedContract;

                // The result is rebuilt only after the contract loads, so a failure inside
                // InitContract is reported without an ID or name.
                result = new ViewModels.BatchOperationResultModel() { ContractID = contractID, Name = contractToUpdate.Properties.Name };

                contractToUpdate.Properties.StatusID = statusID;
                contractToUpdate.Properties.UpdateUserID = ContractOfUser.InfoPipe.User.ID.Value;

                // Only an exception marks this item as failed. The object returned by SaveContract
                // is not read here, and the updater is the session user.
                ContractOfUser.SaveContract(contractToUpdate);

                result.IsSuccess = true;
                result.Message = "Success";
            }
            catch (Exception ex)
            {
                Logger.WriteGeneralWarning("Contract controller - BatchOperationChangeStatus ", ex, "Change state operation failed");
                result.IsSuccess = false;

                // ExceptionExtended contributes its ErrCause. Other exceptions are shown as the
                // localised unknown-error prefix followed by the raw message.
                if (ex is ExceptionExtended)
                    result.Message = (ex as ExceptionExtended).ErrCause;
                else
                    result.Message = RscErrorMessages.UnKnownErrorOccuredDetails + ex.Message;
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Like BatchOperation, but it also passes the status cache's last-change time for the
        /// user's default culture.
        /// </summary>
        public ActionResult BatchOperationChangeStatusDialog(long? categoryID)
        {
            var model = new BaseModelWithContracts(HttpContext);
            if (categoryID > 0 && categoryID != null)
            {
                model = new BaseModelWithContracts(HttpContext, (long)categoryID);
            }
            ViewBag.CategoryID = categoryID == null ? 0 : categoryID;

            UserService userService = new UserService();
            ViewBag.UserCacheKeyTime = userService.GetLastTime();

            StatusService statusService = new StatusService();
            ViewBag.StatusesCacheKeyTime = statusService.GetLastTime(model.InfoPipe.User.DefaultCultureIdentifier);

            return PartialView(model);
        }

        /// <summary>
        /// A dialog without a model. The user and role cache times are passed to the view, the
        /// roles for the user's default culture.
        /// </summary>
        public ActionResult UpdateAuthorizedUserDialog()
        {

            InfoPipe infopipe = (InfoPipe)(HttpContext.Session["InfoPipe"]);

            UserService userService = new UserService();
            ViewBag.UserCacheKeyTime = userService.GetLastTime();

            RoleService roleService = new RoleService();
            ViewBag.RolesCacheKeyTime = roleService.GetLastTime(infopipe.User.DefaultCultureIdentifier);

            return PartialView();
        }

        /// <summary>
        /// Adds one user with a role to a contract. When roleID is omitted, the user's
        /// DefaultRoleID is used.
        /// </summary>
        public ActionResult BatchOperationAddUser(long contractID, long userID, long? roleID)
        {

            var result = new ViewModels.BatchOperationResultModel();
            try
            {

                if (ContractOfUser == null)
                {
                    ContractOfUser = new ViewModels.ContractOfUser(this.HttpContext);
                    if (ContractOfUser == null)
                    {
                        new ExceptionSecurityContractReadContractIdMissing();
                    }
                }

                ContractOfUser.InitContract(contractID);
                AlveNia.Contract contractToUpdate = ContractOfUser.Managers[contractID].SelectedContract;

                result = new ViewModels.BatchOperationResultModel() { ContractID = contractID, Name = contractToUpdate.Properties.Name };

                // A user already on the contract, matched by EntryId, gives a failure result and
                // nothing is saved.
                var LuserInContract = contractToUpdate.ContractUsers.Where(x => x.EntryId == userID);
                if (LuserInContract.Any())
                {
                    result.IsSuccess = false;
                    result.Message = RscErrorMessages.UserAlreadyExistOnThisContract;
                    return Json(result, JsonRequestBehavior.AllowGet);
                }


                if (roleID == null)
                {
                    UserService us = new UserService();
                    // When the user is not found in GetUserDtos, FirstOrDefault returns null and
                    // the property access throws. The catch turns that into the unknown-error
                    // message.
                    roleID = us.GetUserDtos().FirstOrDefault(x => x.ID == userID).DefaultRoleID;
                }

                // New = true marks the entry for insertion when the contract is saved.
                AlveNia.ContractUser newUser = new AlveNia.ContractUser
                {
                    EntryId = userID,
                    RoleID = (long)roleID,
                    New = true
                };

                contractToUpdate.ContractUsers.Add(newUser);

                contractToUpdate.Properties.UpdateUserID = ContractOfUser.InfoPipe.User.ID.Value;

                ContractOfUser.SaveContract(contractToUpdate);

                result.IsSuccess = true;
                result.Message = "Success";
            }
            catch (Exception ex)
            {
                Logger.WriteGeneralWarning("Contract controller - BatchOperationAddUser", ex, "Batch Operation Add User failed");
                result.IsSuccess = false;

                if (ex is ExceptionExtended)
                    result.Message = (ex as ExceptionExtended).ErrCause;
                else
                    result.Message = RscErrorMessages.UnKnownErrorOccuredDetails + ex.Message;
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Takes oldUserID off a contract and puts newUserID on it, saving both changes in a single
        /// SaveContract call.
        /// </summary>
        public ActionResult BatchOperationReplaceUser(long contractID, long oldUserID, long newUserID, long? roleID)
        {
            var result = new ViewModels.BatchOperationResultModel();
            try
            {

                if (ContractOfUser == null)
                {
                    ContractOfUser = new ViewModels.ContractOfUser(this.HttpContext);
                    if (ContractOfUser == null)
                    {
                        new ExceptionSecurityContractReadContractIdMissing();
                    }
                }

                ContractOfUser.InitContract(contractID);
                AlveNia.Contract contractToUpdate = ContractOfUser.Managers[contractID].SelectedContract;

                result = new ViewModels.BatchOperationResultModel() { ContractID = contractID, Name = contractToUpdate.Properties.Name };

                // remove contract-owner
                if (contractToUpdate.ContractUsers.Any(x => x.EntryId == oldUserID))
                {
                    // The old user is flagged Deleted rather than removed from the list, so the
                    // save sees and applies the removal. If the old user is absent, the method
                    // returns a failure before anything is saved.
                    contractToUpdate.ContractUsers.FirstOrDefault(x => x.EntryId == oldUserID).Deleted = true;
                }
                else
                {
                    result.IsSuccess = false;
                    result.Message = RscErrorMessages.RequestedUserForDeletionWasNotFoundInTheContract;
                    return Json(result, JsonRequestBehavior.AllowGet);
                }

                // If newUserID is already on the contract, only the deletion is saved and the
                // existing role stays. For example, replacing 5 with 7 when 7 is present just
                // removes 5, and roleID is ignored.
                if (false == contractToUpdate.ContractUsers.Any(x => x.EntryId == newUserID))
                {


                    if (roleID == null)
                    {
                        UserService us = new UserService();
                        // Same default-role lookup as BatchOperationAddUser. An unknown newUserID
                        // throws and is reported as an unknown error.
                        roleID = us.GetUserDtos().FirstOrDefault(x => x.ID == newUserID).DefaultRoleID;
                    }

                    contractToUpdate.ContractUsers.Add(new AlveNia.ContractUser
                    {
                        New = true,
                        EntryId = newUserID,
                        RoleID = (long)roleID
                    });
                }

                contractToUpdate.Properties.UpdateUserID = ContractOfUser.InfoPipe.User.ID.Value;

                ContractOfUser.SaveContract(contractToUpdate);

                result.IsSuccess = true;
                result.Message = "Success";
            }
            catch (Exception ex)
            {
                Logger.WriteGeneralWarning("Contract controller - BatchOperationChangeStatus ", ex, "Change state operation failed");
                result.IsSuccess = false;

                if (ex is ExceptionExtended)
                    result.Message = (ex as ExceptionExtended).ErrCause;
                else
                    result.Message = RscErrorMessages.UnKnownErrorOccuredDetails + ex.Message;
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Flags one user Deleted and saves. The save happens only in the branch where the user was
        /// found.
        /// </summary>
        public ActionResult BatchOperationRemoveUser(long contractID, long userID)
        {
            var result = new ViewModels.BatchOperationResultModel();
            try
            {

                if (ContractOfUser == null)
                {
                    ContractOfUser = new ViewModels.ContractOfUser(this.HttpContext);
                    if (ContractOfUser == null)
                    {
                        new ExceptionSecurityContractReadContractIdMissing();
                    }
                }

                ContractOfUser.InitContract(contractID);
                AlveNia.Contract contractToUpdate = ContractOfUser.Managers[contractID].SelectedContract;

                result = new ViewModels.BatchOperationResultModel() { ContractID = contractID, Name = contractToUpdate.Properties.Name };

                // remove contract-owner
                if (contractToUpdate.ContractUsers.Any(x => x.EntryId == userID))
                {
                    contractToUpdate.ContractUsers.FirstOrDefault(x => x.EntryId == userID).Deleted = true;

                    contractToUpdate.Properties.UpdateUserID = ContractOfUser.InfoPipe.User.ID.Value;

                    ContractOfUser.SaveContract(contractToUpdate);

                }
                else
                {
                    // A user not on the contract yields a failure result and nothing is saved.
                    result.IsSuccess = false;
                    result.Message = RscErrorMessages.RequestedUserForDeletionWasNotFoundInTheContract;
                    return Json(result, JsonRequestBehavior.AllowGet);
                }

                result.IsSuccess = true;
                result.Message = "Success";
            }
            catch (Exception ex)
            {
                Logger.WriteGeneralWarning("Contract controller - BatchOperationChangeStatus ", ex, "Change state operation failed");
                result.IsSuccess = false;

                if (ex is ExceptionExtended)
                    result.Message = (ex as ExceptionExtended).ErrCause;
                else
                    result.Message = RscErrorMessages.UnKnownErrorOccuredDetails + ex.Message;
            }

            return Json(result, JsonRequestBehavior.AllowGet);

        }

        public ActionResult BatchOperationResultDialog()
        {
            return PartialView();
        }

        /// <summary>
        /// The copy dialog also needs item types and statuses. Both cache times use the user's
        /// default culture.
        /// </summary>
        public ActionResult BatchOperationCopyContractDialog(long? categoryID)
        {
            var model = new BaseModelWithContracts(HttpContext);
            if (categoryID > 0 && categoryID != null)
            {
                model = new BaseModelWithContracts(HttpContext, (long)categoryID);
            }
            ViewBag.CategoryID = categoryID == null ? 0 : categoryID;

            UserService userService = new UserService();
            ViewBag.UserCacheKeyTime = userService.GetLastTime();

            ItemTypeService itemTypeService = new ItemTypeService();
            ViewBag.ItemTypesCacheKeyTime = itemTypeService.GetLastTime(model.InfoPipe.User.DefaultCultureIdentifier);

            StatusService statusService = new StatusService();
            ViewBag.StatusesCacheKeyTime = statusService.GetLastTime(model.InfoPipe.User.DefaultCultureIdentifier);

            return PartialView(model);
        }

        /// <summary>
        /// Clones a base contract through AlbeRio.ContractManager.CloneContract. A new name is
        /// built from the base name, -1 for type or status keeps the base value, and flags choose
        /// what is copied.
        /// </summary>
        [HttpPost]
        public JsonResult BatchOperationCopyContract(long BaseContractID, string ContractName, int NameActionType,
            int ContractTypeID, int ContractStatusID,
            bool AssignParentContracts, bool CopyUsers, bool CopyEvents,
            bool CopyDocuments, bool CopyFields, bool IsJumpOrginal, int? Interval, int? IntervalType, DateTime? JumpDate, List<int> EventTypeIDs, string NewReplaceName)
        {

            var result = new BatchOperationResultModel();
            try
            {

                if (ContractOfUser == null)
                {
                    ContractOfUser = new ViewModels.ContractOfUser(this.HttpContext);
                    if (ContractOfUser == null)
                    {
                        new ExceptionSecurityContractReadContractIdMissing();
                    }
                }

                ContractOfUser.InitContract(BaseContractID);
                AlveNia.Contract baseContract = ContractOfUser.Managers[BaseContractID].SelectedContract;

                result = new ViewModels.BatchOperationResultModel() { ContractID = BaseContractID, Name = baseContract.Properties.Name };

                var name = baseContract.Properties.Name;

                // Naming example with base "Lease A": AfterAdd with ContractName "Copy" gives
                // "Lease A Copy". Replace with ContractName "A" and NewReplaceName "B" gives
                // "Lease B", and every occurrence is replaced. Replace with text not in the name
                // appends it like AfterAdd. Any other NameActionType keeps the base name.
                if (NameActionType == (int)ContractNameActionType.AfterAdd)
                {
                    name = name + " " + ContractName;
                }
                else if (NameActionType == (int)ContractNameActionType.Replace)
                {
                    if (name.Contains(ContractName))
                    {
                        name = name.Replace(ContractName, NewReplaceName);
                    }
                    else
                    {
                        name = name + " " + ContractName;
                    }
                }



                // -1 means keep the base contract's type, and -1 for status below likewise keeps
                // its status.
                if (ContractTypeID == -1)
                {
                    ContractTypeID = (int)baseContract.Properties.ContractTypeID;
                }

                if (ContractStatusID == -1)
                {
                    ContractStatusID = (int)baseContract.Properties.StatusID;
                }

                // The clone is built under the session InfoPipe. Interval and JumpDate are always
                // passed, while IntervalType is passed only when IsJumpOrginal is true. The flag
                // just before Interval is the inverse of IsJumpOrginal.
                AlbeRio.ContractManager.CloneContract(BaseContractID, (InfoPipe)HttpContext.Session["InfoPipe"],
                            name,
                            ContractTypeID,
                            ContractStatusID,
                            AssignParentContracts,
                            CopyUsers,
                            CopyEvents,
                            CopyDocuments,
                            CopyFields,
                            null,
                            JumpDate,
                            EventTypeIDs,
                            !IsJumpOrginal,
                            Interval,
                            IsJumpOrginal ? IntervalType : null
                            );

                // Success here means CloneContract returned without throwing. The result still
                // names the base contract, not the copy.
                result.IsSuccess = true;
                result.Message = "Success";
            }
            catch (Exception ex)
            {
                Logger.WriteGeneralWarning("Contract controller - BatchOperationCopyContract ", ex, "Copy Contract operation failed");
                result.IsSuccess = false;

                if (ex is ExceptionExtended)
                    result.Message = (ex as ExceptionExtended).ErrCause;
                else
                    result.Message = RscErrorMessages.UnKnownErrorOccuredDetails + ex.Message;
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #region "Microsoft Word Integration for contract"

        /// <summary>
        /// Merges the posted contract into the named Word template. It returns the manager's output
        /// file name as a JSON string, or an error DTO.
        /// </summary>
        [HttpPost]
        public ActionResult MergeContractInWordDoc(AlveNia.Contract contract, string DocTemplate)
        {
            string wordDocFileName = string.Empty;
            try
            {
                InfoPipe infopipe = (InfoPipe)HttpContext.Session["InfoPipe"];

                ContractManager manager = new ContractManager();

                wordDocFileName = manager.MergeContractInWordDoc(infopipe, contract, DocTemplate);

            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO((ex as ExceptionExtended)));
                }
                else
                {
                    return Json(new ErrorDTO(new ExceptionUnknownContractSave(ex)));
                }
            }

            return Json(wordDocFileName);
        }

        [HttpGet]
        public ActionResult DownloadContractWordDoc(string file)
        {
            // Path.Combine returns file unchanged when it is rooted. The IsPathInsideFolder check
            // below is what keeps the read within TempFilePath.
            string fileName = System.IO.Path.Combine(new StorageManager().TempFilePath, file);
            var storageManager = new StorageManager();
            byte[] bytes;

            // Any name that resolves outside the temporary folder gets a 404 before the file is
            // opened.
            if (!IsPathInsideFolder(string.Format("{0}{1}", storageManager.TempFilePath, System.IO.Path.DirectorySeparatorChar), fileName))
            {
                return HttpNotFound();
            }

            // Read may return fewer bytes than asked, so the loop advances until the whole length
            // is read or Read returns 0 at end of file.
            using (var br = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                bytes = new byte[br.Length];
                int numBytesToRead = (int)br.Length;
                int numBytesRead = 0;
                while (numBytesToRead > 0)
                {
                    int n = br.Read(bytes, numBytesRead, numBytesToRead);
                    if (n == 0)
                        break;
                    numBytesRead += n;
                    numBytesToRead -= n;
                }
            }
            try
            {

                // The temporary document is deleted once it is in memory, so each merged file can
                // be downloaded only once. A failed delete is ignored so the download still goes
                // ahead.
                System.IO.File.Delete(fileName);
            }
            catch (Exception)
            {

            }

            // Served with the Word Open XML MIME type, using the requested name as the download
            // file name.
            return File(bytes, "application/vnd.openxmlformats-officedocument.wordprocessingml.document", file);
        }

        #endregion



        #region DigitallySign
        /// <summary>
        /// Copies a contract document into a per-user Signing folder on this machine's
        /// DigitallySign share. It returns that copy's path and a command line built from VendorURI
        /// that names a matching output in the Signed folder.
        /// </summary>
        [HttpPost]
        public ActionResult ElectronicSigningFile(long contractID, long docID)
        {
            InfoPipe infopipe = (InfoPipe)(HttpContext.Session["InfoPipe"]);

            // Without the DigitallySign licence module, a licence-expired DTO comes back before
            // any file work.
            if (!infopipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.DigitallySign))
            {
                return Json(new ErrorDTO(new ExceptionDataContractReadLicenseExpired()));
            }
            try
            {
                List<string> objSignFilePath = new List<string>();
                string filePath = null;
                AlveNia.ContractDoc GetDocDetail = null;
                ContractManager objcontractManager = new ContractManager();
                GetDocDetail = objcontractManager.GetContractDocByDocID(contractID, docID, infopipe, out filePath);
                string serverName = System.Environment.MachineName.ToString();
                char separator = System.IO.Path.DirectorySeparatorChar;
                // A UNC-style root built from the machine name, for example \\HOST\DigitallySign\
                // on Windows. Signing and Signed each get a subfolder per user ID.
                string sharedPath =
                    new string(separator, 2) + serverName + separator + "DigitallySign" + separator;
                if (!Directory.Exists(sharedPath + "Signing" + separator))
                {
                    Directory.CreateDirectory(sharedPath + "Signing");
                }
                if (!(Directory.Exists(sharedPath + "Signing" + separator + infopipe.User.ID + separator)))
                {
                    Directory.CreateDirectory(sharedPath + "Signing" + separator + infopipe.User.ID + separator);
                }
                if (!Directory.Exists(sharedPath + "Signed" + separator))
                {
                    Directory.CreateDirectory(sharedPath + "Signed" + separator);
                }

                if (!(Directory.Exists(sharedPath + "Signed" + separator + infopipe.User.ID + separator)))
                {
                    Directory.CreateDirectory(sharedPath + "Signed" + separator + infopipe.User.ID + separator);
                } System.IO.File.Copy(filePath, (sharedPath + "Signing" + separator + infopipe.User.ID + separator + (GetDocDetail.FileName)));
                // The command's /inp points at the Signing copy and /out at the same file name
                // under Signed. Note the space left inside the closing quote of the /out path.
                string executableFilePath = infopipe.VendorURI + ": /inp \"" + sharedPath + "Signing" + separator + infopipe.User.ID + separator + GetDocDetail.FileName + "\" /out \""
                + sharedPath + "Signed" + separator + infopipe.User.ID + separator + GetDocDetail.FileName + " \" /profile Default";
                // List order matters: index 0 is the Signing copy's path, which
                // CancelElectronicSigningFile later accepts, and index 1 is the command line.
                objSignFilePath.Add(sharedPath + "Signing" + separator + infopipe.User.ID + separator + GetDocDetail.FileName);
                objSignFilePath.Add(executableFilePath);
                return Json(objSignFilePath, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO((ex as ExceptionExtended)));
                }
                else
                {
                    return Json(new ErrorDTO(new ExceptionUnknownContractSave(ex)));
                }
            }
        }
        /// <summary>
        /// Polls for the signed output. When present, it overwrites the stored document at
        /// filePath, deletes the signed copy and returns true. Otherwise it returns false, so the
        /// client can ask again.
        /// </summary>
        [HttpPost]
        public ActionResult ElectronicSignedFile(long contractID, long docID)
        {
            InfoPipe infopipe = (InfoPipe)(HttpContext.Session["InfoPipe"]);
            if (!infopipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.DigitallySign))
            {
                return Json(new ErrorDTO(new ExceptionDataContractReadLicenseExpired()));
            }
            try
            {
                ContractManager objcontractManager = new ContractManager();
                string filePath = null;
                AlveNia.ContractDoc GetDocDetail = null;
                GetDocDetail = objcontractManager.GetContractDocByDocID(contractID, docID, infopipe, out filePath);
                string serverName = System.Environment.MachineName.ToString();
                char separator = System.IO.Path.DirectorySeparatorChar;
                string sharedPath =
                    new string(separator, 2) + serverName + separator + "DigitallySign" + separator;
                if (System.IO.File.Exists(sharedPath + "Signed" + separator + infopipe.User.ID + separator + (GetDocDetail.FileName)))
                {
                    // The overwrite flag is true because the stored original is meant to be
                    // replaced by its signed version.
                    System.IO.File.Copy((sharedPath + "Signed" + separator + infopipe.User.ID + separator + (GetDocDetail.FileName)), filePath, true);
                    System.IO.File.Delete(sharedPath + "Signed" + separator + infopipe.User.ID + separator + (GetDocDetail.FileName));
                    return Json(true, JsonRequestBehavior.AllowGet);
                }
                return Json(false, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO((ex as ExceptionExtended)));
                }
                else
                {
                    return Json(new ErrorDTO(new ExceptionUnknownContractSave(ex)));
                }
            }
        }
        /// <summary>
        /// Deletes a pending Signing copy. A path that does not exist returns true without any
        /// check, while an existing path outside this machine's Signing folder returns false and is
        /// kept.
        /// </summary>
        [HttpPost]
        public ActionResult CancelElectronicSigningFile(string pathOfSigningFile)
        {
            try
            {
                if (System.IO.File.Exists(pathOfSigningFile))
                {
                    char separator = System.IO.Path.DirectorySeparatorChar;
                    string signingFolder = new string(separator, 2) + System.Environment.MachineName.ToString() + separator + "DigitallySign" + separator + "Signing" + separator;
                    // IsPathInsideFolder resolves the full path first, so a ".." segment cannot
                    // step out of the Signing tree.
                    if (!IsPathInsideFolder(signingFolder, pathOfSigningFile))
                    {
                        return Json(false, JsonRequestBehavior.AllowGet);
                    }
                    System.IO.File.Delete(pathOfSigningFile);
                }
                return Json(true, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO((ex as ExceptionExtended)));
                }
                else
                {
                    return Json(new ErrorDTO(new ExceptionUnknownContractSave(ex)));
                }
            }
        }
        #endregion


        /// <summary>
        /// Same category narrowing as BatchOperation, keyed by rootEntityTypeID. The ViewBag gets 0
        /// instead of null.
        /// </summary>
        public ActionResult AddNewContractDialog(long? rootEntityTypeID)
        {
            var model = new BaseModelWithContracts(HttpContext);
            if (rootEntityTypeID > 0 && rootEntityTypeID != null)
            {
                model = new BaseModelWithContracts(HttpContext, (long)rootEntityTypeID);
            }
            ViewBag.rootEntityTypeID = rootEntityTypeID == null ? 0 : rootEntityTypeID;
            return PartialView(model);
        }
    }
}
