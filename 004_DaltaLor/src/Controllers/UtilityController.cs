using System.Web;
using System.Web.Mvc;
using AlveNia.SystemTables;
using AlveNia;
using BelneVio;
using BelneVio.Diagnostics;
using DaltaLor.ViewModels;
using BelneVio.Constants;
using BelneVio.Base;
using BelneVio.DataContracts;
using DaltaLor.Utilities;
using System.Web.Routing;
using LandaTra;
using AlbeRio.Service;
using AlbeRio.ExcelUtilities;
using JalbeLioBackend.Utility;
using TopContractsBLBase;
using AlveNia.Filters;
using AlbeRio;
using AlveNia.FilterForm;
using AlbeRio.GenericField;

namespace DaltaLor.Controllers
{
    public class UtilityController : Controller
    {

        #region Private Fields
        private readonly UtilityService _utilityService;
        #endregion
        #region CTOR
        public UtilityController()
        {
            _utilityService=new UtilityService();
        }

        #endregion

       
        #region Methods
        [HttpPost]
        public JsonResult CompressString(string model)
        {

            string retVal;
            _utilityService.CompressString(model);
            retVal = Url.Encode(_utilityService.CompressString(model));
            return Json(retVal, JsonRequestBehavior.AllowGet);
        }

        public JsonResult DecompressString(string model)
        {

            return Json(_utilityService.DecompressString(model), JsonRequestBehavior.AllowGet);
        }

        //Note: this method is now only used to redirect errors.  It's not used for success redirects

        public RedirectToRouteResult RedirectOnError(InfoPipe infoPipe)
        {
            if ((infoPipe != null) && (infoPipe.AppLicense != null) && (!infoPipe.AppLicense.LicenseValid))
            {
                ExceptionExtended licEx = null;
                if (infoPipe.AppLicense.LicenseErrorReason == License.LicenseErrorReasons.ExpiredOrInactive)
                    licEx = new ExceptionDataContractReadLicenseExpired();
                else if (infoPipe.AppLicense.LicenseErrorReason == License.LicenseErrorReasons.WrongOrganization)
                    licEx = new ExceptionDataContractReadLicenseWrongOrganization();
                else
                    licEx = new ExceptionDataContractReadLicenseWrongEdition();

                return RedirectToAction("DisplayErrorExtended", "Error", new { ErrorModule = licEx.ErrModule, ErrorType = licEx.ErrType, Messages = licEx.Message, ErrorAction = licEx.ErrAction, ErrorCause = licEx.ErrCause, ErrorAdvice = licEx.ErrAdvice });
            }
            else if (infoPipe == null)
            {
                ExceptionExtended ex = new ExceptionDataContractReadUserNotRegistered();
                return RedirectToAction("DisplayErrorExtended", "Error", new { ErrorModule = ex.ErrModule, ErrorType = ex.ErrType, Messages = ex.Message, ErrorAction = ex.ErrAction, ErrorCause = ex.ErrCause, ErrorAdvice = ex.ErrAdvice });
            }
            else if (infoPipe.User == null)
            {
                ExceptionExtended ex = new ExceptionDataContractReadUserNotRegistered();
                return RedirectToAction("DisplayErrorExtended", "Error", new { ErrorModule = ex.ErrModule, ErrorType = ex.ErrType, Messages = ex.Message, ErrorAction = ex.ErrAction, ErrorCause = ex.ErrCause, ErrorAdvice = ex.ErrAdvice });
            }
            return null;
        }

        #endregion
    }
}
