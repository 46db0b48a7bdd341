/*
 * Moves categories and catalogs between the system and JSON files. An export builds a JSON string,
 * strips characters that are illegal in file names from the name, and has DataExportManager write
 * the file. A catalog export then goes straight to DownloadExportedJSON, which looks for that name
 * under StorageManager's temporary gallery path, reads it into memory, deletes it and sends it as
 * an attachment. An import reads an uploaded file's text through DataImportManager and passes it,
 * with the session's InfoPipe, to the category service or the catalog importer. Export failures
 * are logged and returned as an ErrorDTO; import failures are not caught here.
 */
using System;
using System.IO;
using System.Web.Hosting;
using System.Web.Mvc;
using AlbeRio;
using AlbeRio.Service;
using TopContractsBLBase;
using BelneVio.Diagnostics;
using AlveNia;
using LandaTra;
using ValriBex;
using TopContractsStorage;
using CyleFen;
using BelneVio;

namespace DaltaLor.Controllers
{
    /// <summary>
    /// exchange and import of the system content. 
    /// </summary>
    public class ExportImportController : Controller
    {
        #region global variable
        /// <summary>
        /// Created once per controller instance; ImportCategory is its only user.
        /// </summary>
        private readonly CategoryService _categoryService;
        #endregion

        #region Constructor
        /// <summary>
        /// class constructor
        /// </summary>
        public ExportImportController()
        {
            _categoryService = new CategoryService();
        }
        #endregion

        #region ExportCategory
        /// <summary>
        /// Create Export file
        /// </summary>
        /// <param name="categoryID"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public JsonResult ExportCategory(long categoryID, string FileName)
        {
            try
            {
                CategoryExport CategoryExport = new CategoryExport();
                CategoryExport.Load(categoryID);

                DataExportManager DataExport = new DataExportManager();

                // Removes every character the platform forbids in file names, so "Q1/Q2" becomes
                // "Q1Q2". A null FileName throws here and ends in the error DTO below.
                foreach (char invalidChar in Path.GetInvalidFileNameChars())
                {
                    FileName = FileName.Replace(invalidChar.ToString(), string.Empty);
                }

                string exportFile = CategoryExport.ToJSON();

                // With an empty export string no file is written, but the cleaned name is still
                // returned.
                if (!string.IsNullOrEmpty(exportFile))
                {
                    DataExport.CreateFileFromString(exportFile, FileName, "json");
                }

                return Json(FileName);
            }
            catch (Exception ex)
            {
                Logger.WriteExceptionError("AdminController - ExportCategory()", ex, "The attempt to Export Category had failed!");

                // Extended exceptions reach the client as they are; any other exception is wrapped
                // first so ErrorDTO always gets an ExceptionExtended.
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                else
                {
                    return Json(new ErrorDTO(new ExceptionUnknownAdminSave(ex)));
                }
            }
        }
        #endregion

        #region ExportCatalogJson
        /// <summary>
        /// export catalog to json file
        /// </summary>
        /// <param name="catalogID"></param>
        /// <param name="isIncludeData"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ExportCatalogJson(long catalogID, bool isIncludeData)
        {
            try
            {
                // For catalog 42 the name is "Catalog-42", which the stripping loop leaves
                // unchanged.
                string FileName = "Catalog-" + catalogID;

                // If the session has no InfoPipe, the cast yields null and the CultureIdentifier
                // read below throws into the catch.
                InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];

                DataExportManager DataExport = new DataExportManager();

                foreach (char invalidChar in Path.GetInvalidFileNameChars())
                {
                    FileName = FileName.Replace(invalidChar.ToString(), string.Empty);
                }


                DataExportManager export = new DataExportManager();
                // The culture identifier is trimmed before it is passed to the export.
                CatalogsXML CatalogsExport = export.GetCatalogXMLData(catalogID, isIncludeData, infoPipe.CultureIdentifier.Trim());

                string exportFile = Newtonsoft.Json.JsonConvert.SerializeObject(CatalogsExport);

                if (!string.IsNullOrEmpty(exportFile))
                {
                    DataExport.CreateFileFromString(exportFile, FileName, "json");
                }

                // Returns the file itself rather than its name; a missing file throws inside this
                // try and becomes an error DTO.
                return DownloadExportedJSON(FileName);
            }
            catch (Exception ex )
            {
                Logger.WriteExceptionError("AdminController - ExportCatalog()", ex, "The attempt to Export Catalog had failed!");

                // AllowGet is needed because this is a GET action and MVC refuses to send JSON to
                // a GET request without it.
                if (ex is ExceptionExtended)
                {
                    return Json(new ErrorDTO(ex as ExceptionExtended), JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new ErrorDTO(new ExceptionUnknownAdminSave(ex)), JsonRequestBehavior.AllowGet);
                }
            }
        }
        #endregion

        #region DownloadExport
        /// <summary>
        /// download file to user pc
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult DownloadExportedJSON(string file)
        {
            StorageManager storageManager = new StorageManager();
            string TempGalleryFilePath = string.Format("{0}{1}{2}.{3}", storageManager.TempGalleryFilePath, Path.DirectorySeparatorChar, file, "json");

            string galleryFolder = Path.GetFullPath(string.Format("{0}{1}", storageManager.TempGalleryFilePath, Path.DirectorySeparatorChar));
            // Both paths are resolved to full form first, so a name such as "..\x" that points
            // outside the temporary folder gets a 404 instead of a file.
            if (!Path.GetFullPath(TempGalleryFilePath).StartsWith(galleryFolder, StringComparison.OrdinalIgnoreCase))
            {
                return HttpNotFound();
            }

            byte[] fileBytes;
            using (FileStream fileStream = new FileStream(TempGalleryFilePath, FileMode.Open, FileAccess.Read))
            {
                fileBytes = new byte[fileStream.Length];
                int numBytesToRead = (int)fileStream.Length;
                int numBytesRead = 0;
                // Loops until every byte is read or Read returns 0 at end of file.
                while (numBytesToRead > 0)
                {
                    // Read may return anything from 0 to numBytesToRead.
                    int n = fileStream.Read(fileBytes, numBytesRead, numBytesToRead);

                    // Break when the end of the file is reached.
                    if (n == 0)
                        break;

                    numBytesRead += n;
                    numBytesToRead -= n;
                }
            }

            // Each exported file can be downloaded only once; a failed delete is ignored so the
            // download still succeeds.
            try { System.IO.File.Delete(TempGalleryFilePath); } catch (Exception e) { }

            return File(fileBytes, "application/json", file + ".json");
        }
        #endregion

        #region ImportCategory
        /// <summary>
        /// import data
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        [HttpPost]
        public JsonResult ImportCategory(string FileName)
        {

            InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];

            DataImportManager Dataimport = new DataImportManager();
            // Reads the text of an uploaded file by its name.
            string fleString = Dataimport.GetStringFromImportedJSON(FileName);
            CategoryService categoryService = new CategoryService();
            // Exceptions from reading or importing go to MVC unhandled; true is returned only when
            // both steps finish.
            _categoryService.CategoryImport(fleString, infoPipe);

            return Json(true, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region ImportCatalogJson
        /// <summary>
        /// import catalog
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="isIncludeData"></param>
        /// <returns></returns>
        [HttpPost]
        public JsonResult ImportCatalogJson(string FileName, bool isIncludeData)
        {
            InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];

            DataImportManager Dataimport = new DataImportManager();

            string fleString = Dataimport.GetStringFromImportedJSON(FileName);

            // Uses the same CatalogsXML type that ExportCatalogJson serializes, so an exported
            // file can be read back in.
            CatalogsXML CatalogsImport = Newtonsoft.Json.JsonConvert.DeserializeObject<CatalogsXML>(fleString);

            int catalogID = Dataimport.ImportCatalogJson(infoPipe, CatalogsImport, isIncludeData);

            // Sends back the int returned by ImportCatalogJson.
            return Json(catalogID, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
