using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.SessionState;
using DaltaLor.Infrastructure;
using AlbeRio;
using AlbeRio.Service;
using TopContractsBLBase;
using BelneVio;
using ObreVia;
using BelneVio.Diagnostics;
using AlveNia;

namespace DaltaLor.Controllers
{
    [RequireHTTP]
    public class ItemRelationController : Controller
    {
        #region actions

        #region Controller Actions

        /// <summary>
        /// Displays the linking page.
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region AddLinkExistItemDialog
        /// <summary>
        /// show the modul
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public ActionResult AddLinkExistItemDialog(long categoryID)
        {
            // The view reads CategoryID and IsHasChildCategories from ViewBag.
            ViewBag.CategoryID = categoryID;
            ViewBag.IsHasChildCategories =
                new CategoryService().IsHasChildCategoryItems(categoryID);
            return PartialView();
        }
        #endregion

        /// <summary>
        /// gets the Contract list by request type
        /// </summary>
        /// <param name="linkTypeID">The id of the listing to link 1-Child, 2-Reference</param>
        /// <param name="categoryID">Contract's CategoryID </param>
        /// <returns>Strip name list by request</returns>
        [HttpPost]
        public JsonResult GetCategoryItemsByLinkTypeID(int linkTypeID, long categoryID)
        {
            // Only ChildItem uses categoryID. Any other value, including an undefined number,
            // returns every category name.
            if (linkTypeID == (int)enmLinkType.ChildItem)
            {
                var categoryService = new CategoryService();

                return Json(categoryService.GetChildCategoryItems(categoryID),
                    JsonRequestBehavior.AllowGet);
            }
            else
            {
                var categoryService = new CategoryService();

                return Json(categoryService.GetCategoryNames(), JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// gets Link items to pull down by CategoryID
        /// </summary>
        /// <param name="categoryID">The id of the category to which the contract belongs</param>
        /// <returns>Strip name list by request</returns>
        [HttpPost]
        public JsonResult GetLinkItemsByCategoryID(long categoryID)
        {
            return Json(Contract.GetContractsInfo(categoryID), JsonRequestBehavior.AllowGet);
        }

        #region CreateNewLinkItemDialog
        /// <summary>
        /// Displays the modal link to the new item
        /// </summary>
        /// <returns></returns>
        public ActionResult CreateNewLinkItemDialog(long categoryID)
        {
            CategoryService categoryService = new CategoryService();

            // The partial view reads Categories, CategoryID and IsHasChildCategories from ViewBag.
            ViewBag.Categories = categoryService.GetChildCategoryItems(categoryID);
            ViewBag.CategoryID = categoryID;
            ViewBag.IsHasChildCategories =
                categoryService.IsHasChildCategoryItems(categoryID);
            return PartialView();
        }
        #endregion

        #region AddLinkExistItem

        /// <summary>
        /// link exist item
        /// </summary>
        /// <param name="linkTypeID"></param>
        /// <param name="categoryID"></param>
        /// <param name="sourceItemID"></param>
        /// <param name="targetItemID"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult AddLinkExistItem(enmLinkType linkTypeID, long categoryID, long sourceItemID, long targetItemID)
        {
            try
            {
                var infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];

                var contracts = new ObreVia.Contracts();
                // The session InfoPipe is handed to the link call as the acting user's context.
                contracts.AddLinkExistItem(infoPipe, linkTypeID, categoryID, sourceItemID, targetItemID);

                return Json(true, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Failures are logged as critical with both item IDs before the error DTO is
                // returned.
                Logger.WriteExceptionCritical(
                        "ItemRelationController - CreateLinkExistItem()",
                        ex,
                        "The attempt to link sourceItemID #{0} by targetItemID #{1} had been rejected by the system.",
                        new object[] { sourceItemID, targetItemID });

                return Json(new ErrorDTO(ex as ExceptionExtended));
            }
        }
        #endregion

        #region CreateLinkedItem

        /// <summary>
        /// Creates a new contract and link it to the given contract
        /// </summary>
        /// <param name="sourceItemID">principal link contract</param>
        /// <param name="linkTypeID">The type linking (Child/Reference)</param>
        /// <param name="contractName">Contract name</param>
        /// <param name="contractTypeID">The contract type</param>
        /// <param name="authUsersTypeID">The id of the type of permissions</param>
        /// <param name="contractStatusID">The status of the contract</param>
        /// <returns>Returns the JSON result for viewing modal or error in jool</returns>
        [HttpPost]
        public ActionResult CreateNewLinkedItem(
            long sourceItemID,
            enmLinkType linkTypeID,
            string contractName,
            long contractTypeID,
            int authUsersTypeID,
            long contractStatusID,
            List<ContractDoc> contractDocs)
        {
            // Read before the try, so the catch block can still reach the user's culture.
            var infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];

            ObreVia.Contracts contracts = new ObreVia.Contracts();

            try
            {
                // The cast accepts any int, whether or not it names a defined member.
                enmAuthUserMapping authUsersType = (enmAuthUserMapping)authUsersTypeID;

                var createContractResult = contracts.CreateNewLinkedItem(infoPipe,
                    sourceItemID, linkTypeID, contractName, contractTypeID, authUsersType, contractStatusID);

                // Logged only after creation returns, with the new ResultID and the acting user's
                // name.
                Logger.WriteGeneralInformation(
                    "ItemRelationController - CreateNewLinkedItem",
                    "Contract #{0}, named {1}, of type #{2} and status #{3} was created successfully by user {4}.",
                    new object[] { createContractResult.ResultID, contractName, contractTypeID, contractStatusID, infoPipe.User.FullName });

                return Json(true, JsonRequestBehavior.AllowGet);

            }
            catch (Exception ex)
            {
                // ExceptionExtended failures are expected ones: logged as a warning and returned
                // unchanged. All others are logged as errors and wrapped.
                if (ex is ExceptionExtended)
                {
                    Logger.WriteGeneralWarning(
                        "ItemRelationController - CreateNewLinkedItem",
                        ex,
                        "creating a new contract failed. name: {0}, type #{1} status #{2}",
                        new object[] { contractName, contractTypeID, contractStatusID });

                    return Json(new ErrorDTO(ex as ExceptionExtended));
                }
                else
                {
                    Logger.WriteExceptionError(
                        "ItemRelationController - CreateNewLinkedItem",
                        ex,
                        "creating a new contract failed. name: {0}, type #{1} status #{2}",
                        new object[] { contractName, contractTypeID, contractStatusID });

                    Exception extendedException = ex;
                    // Tries to rebuild the exception as the same type, with a (message, inner)
                    // constructor. The message is taken from ex.Data under the user's default
                    // culture; a missing entry passes null. If the type has no such constructor or
                    // anything throws, the original exception is kept.
                    try
                    {
                        extendedException = (Exception)Activator
                            .CreateInstance(ex.GetType(), new object[] { ex.Data[infoPipe.User.DefaultCultureIdentifier], ex });
                    }
                    catch
                    {
                    }

                    return Json(new ErrorDTO(new ExceptionUnknownContractSave(extendedException)));
                }
            }
        }

        #endregion

        #region AutoSuggestChildRelatedItems
        /// <summary>
        /// Gets a list child categories that related to the given contract
        /// </summary>
        /// <param name="contractID">the contract id</param>
        /// <param name="existContractCategoryID">the contract's category id that realted to the given contract</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult AutoSuggestChildRelatedItems(long contractID, long existContractCategoryID)
        {
            try
            {
                var childContracts = new CategoryService().GetAutoSuggestChildRelatedItems
                    (contractID, existContractCategoryID);

                // A successful lookup is logged at information level with both IDs.
                Logger.WriteGeneralInformation(
                    "ItemRelationController - AutoSuggestChildRelatedItems",
                    "contractID #{0}, existContractCategoryID #{1} was get successfully.",
                    new object[] { contractID, existContractCategoryID });

                return Json(childContracts, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Failures are logged only as warnings, and the exception is passed on as
                // ExceptionExtended.
                Logger.WriteGeneralWarning(
                    "ItemRelationController - AutoSuggestChildRelatedItems()",
                    ex,
                    "The attempt to link contractID #{0} by existContractCategoryID #{1} had been rejected by the system.",
                    new object[] { contractID, existContractCategoryID });

                return Json(new ErrorDTO(ex as ExceptionExtended));
            }
        }
        #endregion
        #endregion
    }

}
