using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Linq;
using BelneVio.Configuration;
using BelneVio.Diagnostics;
using BelneVio.Configuration.Sections;

namespace TopContractsStorage
{
    /// <summary>
    /// IStorage that lists a contract's files from the external system over a cookie-based web
    /// session. Save, copy and search throw NotSupportedException, and the path and URL members
    /// forward to LocalStorage.
    /// </summary>
    public class QuareraStorage : IStorage
    {
        #region Quarera-Urls

        private const string urlFolder = @"http://www.w3schools.com/xml/note.xml?kuku={0}";
        private const string urlConnect = @"http://203.0.113.13:90/kotevsystem/quarera_cgi.dll/NmAndPssw?QUARERA_OPTIONS=2&DOC_COTERET={0}&DOC_PASSWORD={1}&QUARERA_SID=-10";
        private const string urlDisconnect = "http://203.0.113.13:90/kotevsystem/quarera_cgi.dll/logoff?DOC_ID=-24&DOC_IDSUG=0&QUARERA_LOGOFF=1";
        private const string urlSearchForFiles = "http://203.0.113.13:90/kotevsystem/quarera_cgi.dll/dosearch?DOC_TMPLTFN=gnrl/InfoFilesQuaryWord.xml&ID=&DOC_T214={0}&QUARERA_SEARCH_ORAND=0&QUARERA_ID_CURRENT=823367&QUARERA_CRRNT_SEARCHCHILD=0&QUARERA_SUGSEARCH=0&QUARERA_FIELDSQUERY=DOC_DATE1,DOC_S109,DOC_VIRTUAL_TEXT,DOC_ATTACH,DOC_T30,DOC_T214";

        private const string _TestUrlFiles = "http://localhost/QuareraXmlForTopContracts/XML/testXML_ContractWithFiles.xml";
        private const string _TestUrlAuth = "http://localhost/QuareraXmlForTopContracts/XML/testXML_Auth.xml";
        private const string _TestCookiePage = "http://localhost/QuareraXmlForTopContracts/CookieTester.aspx";

        #endregion Quarera-Urls

        #region Fields/Properties

        /// <summary>
        /// Target of every path and URL member below, so they follow the local folder layout.
        /// </summary>
        private LocalStorage localStorage;

        private string _Password { get; set; }
        private string _UserIdentifier { get; set; }
        private bool _RunTestsOnly { get; set; }

        /// <summary>
        /// Set by each GetFileInfos call and read again by endRequest, so it is shared by all calls
        /// on one instance.
        /// </summary>
        private int _Timeout { get; set; }
        #endregion Fields/Properties




        #region Constructors
        public QuareraStorage()
        {
            localStorage = new LocalStorage();
            // Credentials and the test flag are read once here; configuration changes after
            // construction do not reach this instance.
            _UserIdentifier = ConfigurationProvider.Default.Storage.User;
            _Password = ConfigurationProvider.Default.Storage.Password;
            _RunTestsOnly = ConfigurationProvider.Default.Storage.IsTestEnvironment;
        }
        #endregion Constructors


        #region Operational-Functions



        /// <summary>
        /// Execute external GET-request that returns the requested contact's file information
        /// page, process its output and parse it into files.
        /// </summary>
        /// <param name="ContractID">Identifier of the contract to fetch files for</param>
        /// <param name="Timeout">Timeout value, of how long would the request live</param>
        public ExternalFilesResponse GetFileInfos(long ContractID, int Timeout = 30000)
        {
            // Runs three steps in order: log in for a cookie, fetch the listing with that cookie,
            // then log off. Exceptions inside the first two steps become a status and return at
            // once, without logging off.
            Logger.WriteGeneralVerbose(
                $@"QuareraStorage - GetFileInfos",
                $@"Initiating Quarera GetFileInfos with contract #{{0}} and timeout {{1}}", ContractID, Timeout);

            _Timeout = Timeout;

            var filesResponse = new ExternalFilesResponse();
            var authenticationCookie = "";
            var authenticationUrl = "";

            //authenticate with quarera and retrieve the cookie
            if (_RunTestsOnly) { authenticationUrl = AtServer(_TestUrlAuth); }
            else { authenticationUrl = AtServer(string.Format(urlConnect, _UserIdentifier, _Password)); }

            try
            {
                // The password is masked in the log; the test URL carries no credentials and is
                // logged as-is.
                Logger.WriteGeneralVerbose(
                    $@"QuareraStorage - GetFileInfos",
                    $@"authenticating with URL = #{{0}}",
                    _RunTestsOnly ? authenticationUrl : AtServer(string.Format(urlConnect, _UserIdentifier, "*****")));

                // Timeout is in milliseconds, so the default 30000 is 30 seconds.
                var request = WebRequest.Create(authenticationUrl);
                request.Timeout = _Timeout;
                using (var response = request.GetResponse())
                {
                    var xmlDoc = new XmlDocument();
                    request.Timeout = _Timeout;
                    using (var resp = request.GetResponse())
                    {
                        var responseStream = response.GetResponseStream();
                        xmlDoc.Load(responseStream);
                        Logger.WriteGeneralVerbose(
                            $@"QuareraStorage - GetFileInfos",
                            $@"Loaded authentication XML: {{0}}", xmlDoc.OuterXml);

                        // The login reply is XML whose COOKIE element must hold "QuareraCookie="
                        // followed by the value. The checks below reject a missing element, text
                        // shorter than that 14-character prefix, or a different prefix.
                        var COOKIE = xmlDoc.SelectSingleNode("//COOKIE");

                        if (COOKIE == null) { throw new Exception("Cookie not found in XML returned from authentication URL"); }
                        // Needed before Substring(0, 14), which throws on text shorter than 14
                        // characters.
                        if (COOKIE.InnerText.Length < 14) { throw new Exception("Too-short cookie found in XML returned from authentication URL"); }
                        if (COOKIE.InnerText.Substring(0, 14) != "QuareraCookie=") { throw new Exception("Cookie found with wrong structure in XML returned from authentication URL"); }

                        // Replace removes every occurrence of the prefix, not just the leading
                        // one; "QuareraCookie=abc" gives "abc".
                        authenticationCookie = COOKIE.InnerText.Replace("QuareraCookie=", "");
                    }
                    Logger.WriteGeneralVerbose(
                        $@"QuareraStorage - GetFileInfos",
                        $@"Quarera authentication succeeded, continuing to get files for contract #{{0}}", ContractID);
                }
            }
            catch (WebException timeoutError)
            {
                // Any WebException is mapped to FailedRequestTimedOut with a fixed Hebrew message.
                // Other exceptions get FailedUnknownReason and the exception text.
                filesResponse.ResponseStatus.Status= ExternalFilesStatus.ResponseStatus.FailedRequestTimedOut;
                filesResponse.ResponseStatus.ErrorMessage = "נכשל בנסיון להתחבר אל השרת";

                Logger.WriteExceptionCritical($@"QuareraStorage - GetFileInfos", timeoutError,
                    $@"Quarera authentication timed-out" );
                // Returns without calling endRequest, so no log-off is sent after a failed login.
                return filesResponse;
            }
            catch (Exception ex)
            {
                filesResponse.ResponseStatus.Status = ExternalFilesStatus.ResponseStatus.FailedUnknownReason;
                filesResponse.ResponseStatus.ErrorMessage = Logger.GetErrorsText(ex);

                Logger.WriteExceptionCritical($@"QuareraStorage - GetFileInfos", ex, $@"Quarera authentication failed");
                return filesResponse;
            }


            //now start communication with search-results string
            try
            {
                var responseDoc = new XmlDocument();
                WebRequest webRequest;
                Uri uri;

                // In test mode the cookie goes to a local echo page, and the listing itself is
                // read from a static XML file further down.
                if (_RunTestsOnly) 
                {
                    webRequest = WebRequest.Create(AtServer(_TestCookiePage));
                    uri = new Uri(AtServer(_TestCookiePage));
                }
                else { 
                    Logger.WriteGeneralVerbose($@"QuareraStorage - GetFileInfos", 
                        $@"initiating external file request Quarera with contract {{0}} and URL {{1}}", 
                        ContractID, AtServer(string.Format(urlSearchForFiles, ContractID.ToString())));

                    // The contract id fills the DOC_T214 query field of the search URL.
                    webRequest = WebRequest.Create(AtServer(string.Format(urlSearchForFiles, ContractID.ToString())));
                    // Only Host is read from this Uri, for the cookie domain. The host part has no
                    // placeholder, so the unformatted template gives the same host.
                    uri = new Uri(AtServer(urlSearchForFiles));
                }

                // The cookie can only be attached to HTTP requests; any other WebRequest kind is
                // sent without it.
                var httpRequest = webRequest as HttpWebRequest;
                if (httpRequest != null)
                {
                    if (httpRequest.CookieContainer == null)
                    {
                        httpRequest.CookieContainer = new CookieContainer();
                    }
                    // CookieContainer only sends a cookie whose Domain matches the request host.
                    httpRequest.CookieContainer.Add(new Cookie("QuareraCookie", authenticationCookie) { Domain = uri.Host });

                    Logger.WriteGeneralVerbose($@"QuareraStorage - GetFileInfos", $@"Cookie added successfully to webRequest");
                }
                // Set again because webRequest is a new object, not the login request.
                webRequest.Timeout = _Timeout;
                
                using (var framentDownloadResponse = webRequest.GetResponse())
                {
                    XmlNode curNode = null;
                    Stream responseStream;

                    if (_RunTestsOnly)
                    {
                        var responseStream_ = framentDownloadResponse.GetResponseStream();
                        var respStreamReader = new StreamReader(responseStream_, Encoding.UTF8);
                        string content = respStreamReader.ReadToEnd();
                        Logger.WriteGeneralVerbose(
                            $@"QuareraStorage - GetFileInfos",
                            $@"content of cookie-checked test-page: {{0}}", content);

                        // The echo page content is only logged; the test listing comes from this
                        // second request.
                        webRequest = WebRequest.Create(AtServer(_TestUrlFiles));

                        webRequest.Timeout = _Timeout;
                        var response = webRequest.GetResponse();

                        responseStream = response.GetResponseStream();
                    }
                    else
                    {
                        responseStream = framentDownloadResponse.GetResponseStream();
                    }
                    responseDoc.Load(responseStream);

                    Logger.WriteGeneralVerbose(
                        $@"QuareraStorage - GetFileInfos",
                        $@"Loaded XML file: {{0}}", responseDoc.OuterXml);

                    // Numbers files 1, 2, 3… in listing order. The numbers are only unique within
                    // this one response.
                    long UniqueID = 0;

                    // The listing is flat. Each file starts at a DOC_DATE1 element and takes the
                    // following siblings up to the next DOC_DATE1 or a QUARERA_DATAINFO element.
                    foreach (XmlNode node in responseDoc.SelectNodes("//DOC_DATE1"))
                    {
                        string DOC_DATE1 = (node == null ? DateTime.MinValue.ToString("dd/MM/yyyy") : node.InnerText);
                        // Expects dd/MM/yyyy: day at 0–1, month at 3–4, year at 6–9. Shorter or
                        // non-numeric text throws, which fails the whole call as
                        // FailedUnknownReason while keeping the files already added.
                        var UpdateDate = new DateTime(int.Parse(DOC_DATE1.Substring(6, 4)),
                                                        int.Parse(DOC_DATE1.Substring(3, 2)), int.Parse(DOC_DATE1.Substring(0, 2)));
                        string DOC_S109 = null;
                        string DOC_VIRTUAL_TEXT = null;
                        string DOC_ATTACH = "";
                        long DOC_T30 = 0;
                        string FileName = null;

                        UniqueID++;

                        // A DOC_DATE1 with no following sibling ends parsing, and that entry is
                        // not added.
                        curNode = node.NextSibling;
                        if (curNode == null)
                            break;

                        Logger.WriteGeneralVerbose(
                            $@"QuareraStorage - GetFileInfos",
                            $@"Processing File # {{0}}", UniqueID);

                        // curNode is non-null on entry. Element names not listed in the switch are
                        // skipped.
                        do
                        {
                            switch (curNode.Name)
                            {
                                case "DOC_S109":
                                    DOC_S109 = curNode.InnerText;
                                    break;
                                case "DOC_VIRTUAL_TEXT":
                                    DOC_VIRTUAL_TEXT = curNode.InnerText;
                                    // The file name is the text after the last '/'; "a/b/c.pdf"
                                    // gives "c.pdf", and a trailing '/' gives an empty string.
                                    FileName = DOC_VIRTUAL_TEXT.Split(new char[] { '/' }).LastOrDefault();
                                    break;
                                case "DOC_ATTACH":
                                    DOC_ATTACH = curNode.InnerText;
                                    break;
                                case "DOC_T30":
                                    // Multiplied by 1000, so "12" is stored as 12000. Non-numeric
                                    // text throws and fails the whole call.
                                    DOC_T30 = long.Parse(curNode.InnerText) * 1000;
                                    break;
                            }

                            curNode = curNode.NextSibling;

                        } while (curNode != null && curNode.Name != "DOC_DATE1" && curNode.Name != "QUARERA_DATAINFO");

                        var fileInfo = new ExternalFileInfo();
                        fileInfo.UpdateDate = UpdateDate;
                        fileInfo.UpdateUserName = DOC_S109;
                        fileInfo.UrlToFile = DOC_VIRTUAL_TEXT;
                        fileInfo.DocName = DOC_ATTACH;
                        // Stored as the plain number, not formatted by GetFileSize; it is "0" when
                        // DOC_T30 is absent.
                        fileInfo.FileSize = DOC_T30.ToString();
                        fileInfo.DocFolderName = "";
                        fileInfo.FileName = FileName;
                        fileInfo.UniqueID = UniqueID;
                        // OK is set only once a file is added, so an empty listing leaves Status
                        // null.
                        filesResponse.ResponseStatus.Status = ExternalFilesStatus.ResponseStatus.OK;

                        filesResponse.Files.Add(fileInfo);

                        Logger.WriteGeneralVerbose(
                            $@"QuareraStorage - GetFileInfos",
                            $@"File added with url {{0}}", fileInfo.UrlToFile);
                    }
                }
            }
            catch (WebException timeoutError)
            {
                // Same mapping as at login: any WebException counts as a timeout.
                filesResponse.ResponseStatus.Status = ExternalFilesStatus.ResponseStatus.FailedRequestTimedOut;
                filesResponse.ResponseStatus.ErrorMessage = "נכשל בנסיון להביא קבצים של החוזה";

                Logger.WriteExceptionCritical($@"QuareraStorage - GetFileInfos",
                    timeoutError, $@"Quarera timed-out in obtaining files for contract #{{0}}", ContractID);
                return filesResponse;
            }
            catch (Exception ex)
            {
                filesResponse.ResponseStatus.Status = ExternalFilesStatus.ResponseStatus.FailedUnknownReason;
                filesResponse.ResponseStatus.ErrorMessage = Logger.GetErrorsText(ex);

                Logger.WriteExceptionCritical($@"QuareraStorage - GetFileInfos", ex,
                    $@"Quarera failed in obtaining files for contract #{{0}}", ContractID);
                return filesResponse;
            }

            // Log-off runs only after a successful listing, and its failure can replace OK while
            // Files stays filled.
            return endRequest(filesResponse);
        }




        /// <summary>
        /// Sends the log-off request, except in test mode. Failures only change the status and are
        /// logged as warnings; the same response object is always returned.
        /// </summary>
        private ExternalFilesResponse endRequest(ExternalFilesResponse response)
        {
            if (!_RunTestsOnly)
            {
                try
                {
                    var webRequest = WebRequest.Create(AtServer(urlDisconnect));
                    webRequest.Timeout = _Timeout;
                    using (var framentDownloadResponse = webRequest.GetResponse())
                    {
                        Logger.WriteGeneralVerbose($@"QuareraStorage - GetFileInfos", 
                            $@"Ending external file request Quarera");
                    }
                }
                catch (WebException timeoutError)
                {
                    response.ResponseStatus.Status = ExternalFilesStatus.ResponseStatus.FailedRequestTimedOut;
                    response.ResponseStatus.ErrorMessage = $@"נכשל בנסיון להתנתק מהשרת";
                    Logger.WriteGeneralWarning($@"QuareraStorage - CTOR", timeoutError,
                        $@"Quarera time-dout while trying to disconnect");
                }
                catch (Exception ex)
                {
                    response.ResponseStatus.Status = ExternalFilesStatus.ResponseStatus.FailedUnknownReason;
                    response.ResponseStatus.ErrorMessage = Logger.GetErrorsText(ex);
                    Logger.WriteGeneralWarning($@"QuareraStorage - CTOR", ex,
                        $@"Quarera failed while trying to disconnect");
                }
            }
            return response;
        }












        #endregion Operational-Functions



        #region Storage-API-Functions

        /// <summary>
        /// Saving files is not supported when working with the Quarera Files-App
        /// </summary>
        /// <param name="basePath">Save destination path</param>
        /// <param name="fileName">Destination file name</param>
        /// <param name="fileData">Full file-data as array-of-bytes</param>
        public void SaveFile(string basePath, string fileName, byte[] fileData)
        {
            throw new NotSupportedException("Files cannot be saved when working with Quarera Files-App");
        }

        /// <summary>
        /// Copying files is not supported when working with the Quarera Files-App
        /// </summary>
        /// <param name="fromBucket">path from where should we copy</param>
        /// <param name="fromFile">file to copy</param>
        /// <param name="toBucket">path to copy to</param>
        /// <param name="toFile">file name to copy to</param>
        public void CopyFile(string fromBucket, string fromFile, string toBucket, string toFile)
        {
            throw new NotSupportedException("Files cannot be copied when working with Quarera Files-App");
        }



        /// <summary>
        /// Build root-path on local-storage for requested contract
        /// </summary>
        /// <param name="contractId">Contract-Identification string</param>
        /// <returns>Path to contract's base-storage-directory (i.e. r:\Storage\1234567\)</returns>
        public string BuildRootPath(long contractId)
        {//No use for this function with External-Files implementation right now
            // Path and URL members return LocalStorage values built from the same storage
            // configuration.
            return localStorage.BuildRootPath(contractId);
        }

        /// <summary>
        /// Buil URL to root-path on local-storage for requested contract
        /// </summary>
        /// <param name="contractId">Contract-Identification string</param>
        /// <returns>URL to contract's base-storage-directory (i.e. "http://ServerName/Storage/1234567/")</returns>
        public string BuildRootUrl(long contractId)
        {//No use for this function with External-Files implementation right now
            return localStorage.BuildRootUrl(contractId);
        }

        /// <summary>
        /// Build the output-folder for the gallery
        /// </summary>
        /// <param name="contractId">Current contract-id</param>
        /// <param name="galleryId">Unique gallery identifyer (i.e. date or sequence number)</param>
        /// <returns>local disk path on the storage-server to the gallery's root path</returns>
        public string BuildGalleryRootPath(long contractId, long galleryId)
        {//No use for this function with External-Files implementation right now
            return localStorage.BuildGalleryRootPath(contractId, galleryId);
        }

        /// <summary>
        /// Build the output-folder for the gallery
        /// </summary>
        /// <param name="contractId">Current contract-id</param>
        /// <param name="galleryId">Unique gallery identifyer (i.e. date or sequence number)</param>
        /// <returns>URL to the gallery's root path</returns>
        public string BuildGalleryRootUrl(long contractId, long galleryId)
        {//No use for this function with External-Files implementation right now
            return localStorage.BuildGalleryRootUrl(contractId, galleryId);
        }

        /// <summary>
        /// returns a path for all temporary general contract files accessed from a web page
        /// </summary>
        /// <returns>path to temporary directory with contract file data</returns>
        public string TempFilePath
        {
            get
            {//No use for this function with External-Files implementation right now
                return localStorage.TempFilePath;
            }
        }

        /// <summary>
        /// Get URL to temporary directory with contract file data
        /// </summary>
        public string TempFileUrl
        {
            get
            {//No use for this function with External-Files implementation right now
                return localStorage.TempFileUrl;
            }
        }

        /// <summary>
        /// returns a path for all temporary gallery contract files accessed from a web page
        /// </summary>
        /// <returns>path to temporary directory with contract image data</returns>
        public string TempGalleryFilePath
        {
            get
            {//No use for this function with External-Files implementation right now
                return localStorage.TempGalleryFilePath;
            }
        }

        /// <summary>
        /// Get URL to temporary directory with contract image data
        /// </summary>
        public string TempGalleryFileUrl
        {
            get
            {//No use for this function with External-Files implementation right now
                return localStorage.TempGalleryFileUrl;
            }
        }

        /// <summary>
        /// returns a path for all files related to document creation
        /// </summary>
        /// <returns>A path for all files related to document creation</returns>
        public string DocTemplatesPath
        {
            get
            {//No use for this function with External-Files implementation right now
                return localStorage.DocTemplatesPath;
            }
        }

        /// <summary>
        /// returns a URL for all docTemplates paths (see DocTemplatePath property) related to document creation
        /// </summary>
        /// <returns>A URL for all  docTemplates paths (see DocTemplatePath property)  related to document creation</returns>
        public string DocTemplatesUrl
        {
            get
            {//No use for this function with External-Files implementation right now
                return localStorage.DocTemplatesUrl;
            }
        }

        #endregion Storage-API-Functions


        #region Tools

        private StorageConfig Config => ConfigurationProvider.Default.Storage;

        /// <summary>
        /// A fixed address above with the configured Quarera server (scheme, host and port) in
        /// place of its own.
        /// </summary>
        private string AtServer(string url)
        {
            return Config.QuareraServer.TrimEnd('/') + url.Substring(url.IndexOf('/', url.IndexOf("//") + 2));
        }



        /// <summary>
        /// No use for Quarera-Storage
        /// </summary>
        public List<string> SearchInsideFiles(string searchPhrase, uint contentLocale)
        {
            throw new NotSupportedException("Search-Inside-Files is not supported when working with Quarera Files-App");
        }


        /// <summary>
        /// Formats a byte count in steps of 1024, rounded to one decimal. For example, 1536 gives
        /// "1.5KB" and 1048575 gives "1024KB", because rounding happens after the unit is chosen.
        /// Zero gives an empty string, and the sign is kept: -2048 gives "-2KB". The decimal
        /// separator follows the current culture, and long.MinValue makes Math.Abs throw
        /// OverflowException.
        /// </summary>
        public string GetFileSize(long FileLength)
        {
            string[] sizes = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };
            string len = "";
            if (FileLength != 0)
            {
                long logval = Math.Abs(FileLength);
                var order = Convert.ToInt32(Math.Floor(Math.Log(logval, 1024)));
                var num = Math.Round(logval / Math.Pow(1024, order), 1);
                len = (Math.Sign(FileLength) * num) + sizes[order];
            }

            return len;
        }


        public void CopyBaseContractDocumentToNewContract(long BaseContractID, long TargetContractID)
        {
            throw new NotSupportedException("Copy-Base-Contract-Document-To-New-Contract is not supported when working with Quarera Files-App");
        }


        #endregion Tools

    }
}
