/*
 * Builds display-ready lists from system tables. Every lookup goes through one shared static
 * SysTableCommonManager with the same three trailing flags, then wraps each entry in a display
 * type. The file also holds a parameter model whose properties carry a jQuery DataTables request,
 * and an HtmlHelper extension that renders an image wrapped in a link to a controller action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AlveNia;
using AlveNia.SystemTables;
using BelneVio;
using AlbeRio;
using TopContractsBLBase;

namespace DaltaLor.Infrastructure
{
    /// <summary>
    /// List data of common system use for populating Display Type lists
    /// </summary>
    public class CommonDataSvc
    {
        /// <summary>
        /// A single static instance, created when the class is first used, serves every request and
        /// every lookup method below.
        /// </summary>
        private static SysTableCommonManager systableMng = new SysTableCommonManager();

        /// <summary>
        /// Each entry is projected into a SysTableEntryDisplayBase. Passing the projection to the
        /// List constructor runs the query at once, so the caller gets a fixed list rather than a
        /// deferred sequence.
        /// </summary>
        public static List<SysTableEntryDisplayBase> GetContractTypes(InfoPipe InfoPipe)
        {
            var SysTblList = systableMng.GetSystemTableAsSysAdmin(SysTables.ContractTypes, InfoPipe, false, false, true);
            return new List<SysTableEntryDisplayBase>(SysTblList.Select(ent => new SysTableEntryDisplayBase(ent)));
        }

        /// <summary>
        /// Same as the overload above, but passes categoryID through so the manager can narrow the
        /// table to that category.
        /// </summary>
        public static List<SysTableEntryDisplayBase> GetContractTypes(InfoPipe InfoPipe, long categoryID)
        {
            var SysTblList = systableMng.GetSystemTableAsSysAdmin(SysTables.ContractTypes, InfoPipe, categoryID, false, false, true);
            return new List<SysTableEntryDisplayBase>(SysTblList.Select(ent => new SysTableEntryDisplayBase(ent)));
        }

        public static List<SysTableEntryDisplayBase> GetCurrencies(InfoPipe InfoPipe)
        {
            var SysTblList = systableMng.GetSystemTableAsSysAdmin(SysTables.Currencies, InfoPipe, false, false, true);
            return new List<SysTableEntryDisplayBase>(SysTblList.Select(ent => new SysTableEntryDisplayBase(ent)));
        }
        public static List<SysTableEntryDisplayBase> GetEventTypes(InfoPipe InfoPipe)
        {
            var SysTblList = systableMng.GetSystemTableAsSysAdmin(SysTables.EventTypes, InfoPipe, false, false, true);
            return new List<SysTableEntryDisplayBase>(SysTblList.Select(ent => new SysTableEntryDisplayBase(ent)));
        }

        /// <summary>
        /// Entries are cast with "as Role", so an entry that is not a Role reaches the RoleDisplay
        /// constructor as null instead of throwing here.
        /// </summary>
        public static List<SysTableEntryDisplayBase> GetRoles(InfoPipe InfoPipe)
        {
            var SysTblList = systableMng.GetSystemTableAsSysAdmin(SysTables.Roles, InfoPipe, false, false, true);
            return new List<SysTableEntryDisplayBase>(SysTblList.Select(ent => new RoleDisplay(ent as Role)));
        }
        public static List<SysTableEntryDisplayBase> GetStatuses(InfoPipe InfoPipe)
        {
            var SysTblList = systableMng.GetSystemTableAsSysAdmin(SysTables.Statuses, InfoPipe, false, false, true);
            return new List<SysTableEntryDisplayBase>(SysTblList.Select(ent => new SysTableEntryDisplayBase(ent)));
        }

        public static List<SysTableEntryDisplayBase> GetStatuses(InfoPipe InfoPipe, long categoryID)
        {
            var SysTblList = systableMng.GetSystemTableAsSysAdmin(SysTables.Statuses, InfoPipe, categoryID, false, false, true);
            return new List<SysTableEntryDisplayBase>(SysTblList.Select(ent => new SysTableEntryDisplayBase(ent)));
        }
        public static List<SysTableEntryDisplayBase> GetMsgTypes(InfoPipe InfoPipe)
        {
            var SysTblList = systableMng.GetSystemTableAsSysAdmin(SysTables.MsgTypes, InfoPipe, false, false, true);
            return new List<SysTableEntryDisplayBase>(SysTblList.Select(ent => new SysTableEntryDisplayBase(ent)));
        }
        public static List<SysTableEntryDisplayBase> GetUsers(InfoPipe InfoPipe)
        {
            var SysTblList = systableMng.GetSystemTableAsSysAdmin(SysTables.Users, InfoPipe, false, false, true);
            // Uses the same "as" pattern as GetRoles, so a non-User entry reaches UserDisplay as
            // null.
            return new List<SysTableEntryDisplayBase>(SysTblList.Select(ent => new UserDisplay(ent as User)));
        }


        public static List<SysTableEntryDisplayBase> GetFieldGroups(InfoPipe InfoPipe)
        {
            var SysTblList = systableMng.GetSystemTableAsSysAdmin(SysTables.Fields, InfoPipe, false, false, true);
            return new List<SysTableEntryDisplayBase>(SysTblList.Select(ent => new SysTableEntryDisplayBase(ent as FieldGroup)));
        }

        public static List<ApplicationsDisplay> GetApplications(InfoPipe InfoPipe)
        {
            var SysTblList = systableMng.GetSystemTableAsSysAdmin(SysTables.Applications, InfoPipe, false, false, true);
            // Unlike the "as" casts above, this direct cast throws InvalidCastException if any
            // entry is not an Application.
            return new List<ApplicationsDisplay>(SysTblList.Select(ent => new ApplicationsDisplay((Application)ent)));
        }
    }

    /// <summary>
    /// parameter sent from jQuery Datatable
    /// </summary>

    public class jQueryDataTableParamModel
    {
        /// <summary>
        /// Request sequence number sent by DataTable,
        /// same value must be returned in response
        /// </summary>       
        public string sEcho { get; set; }
        /// <summary>
        /// Text used for filtering
        /// </summary>
        public string sSearch { get; set; }
        /// <summary>
        /// Number of records that should be shown in table
        /// </summary>
        public int iDisplayLength { get; set; }
        /// <summary>
        /// First record that should be shown(used for paging)
        /// </summary>
        public int iDisplayStart { get; set; }
        /// <summary>
        /// Number of columns in table
        /// </summary>
        public int iColumns { get; set; }
        /// <summary>
        /// Number of columns that are used in sorting
        /// </summary>
        public int iSortingCols { get; set; }
        /// <summary>
        /// Comma separated list of column names
        /// </summary>
        public string sColumns { get; set; }
    }

    /// <summary>
    /// Needed for Imaged ActionLink
    /// </summary>
    public static class MyHtmlHelpers
    {
        /// <summary>
        /// Builds an img tag, then nests its markup inside an anchor whose href comes from the
        /// action name and route values. Width and height are written only when they have a value.
        /// </summary>
        public static MvcHtmlString ActionImage(this HtmlHelper html, string action, object routeValues, string imagePath, string alt, int? width, int? height)
        {
            var url = new System.Web.Mvc.UrlHelper(html.ViewContext.RequestContext);

            var img = new System.Web.Mvc.TagBuilder("img");
            // url.Content resolves an application-relative path, so "~/Images/a.png" under an app
            // at /app becomes "/app/Images/a.png".
            img.MergeAttribute("src", url.Content(imagePath));
            img.MergeAttribute("alt", alt);
            // The alt text is reused as the title, so the same text also appears as a hover
            // tooltip.
            img.MergeAttribute("title", alt);
            if (width != null)
            {
                img.MergeAttribute("width", width.ToString());
            }
            if (height != null)
            {
                img.MergeAttribute("height", height.ToString());
            }
            img.MergeAttribute("border", "0");
            // SelfClosing renders the tag as "<img ... />", with no closing tag.
            var imgHtml = img.ToString(System.Web.Mvc.TagRenderMode.SelfClosing);

            var link = new System.Web.Mvc.TagBuilder("a");
            link.MergeAttribute("href", url.Action(action, routeValues));
            // InnerHtml is assigned without encoding, so the img markup stays as markup inside the
            // anchor.
            link.InnerHtml = imgHtml;
            var anchor = link.ToString(System.Web.Mvc.TagRenderMode.Normal);

            // Wrapping the result in MvcHtmlString stops Razor from HTML-encoding the anchor a
            // second time.
            return MvcHtmlString.Create(anchor);
        }

        public static MvcHtmlString ActionImage(this HtmlHelper html, string action, object routeValues, string imagePath, string alt)
        {
            //overload to make null work
            return ActionImage(html, action, routeValues, imagePath, alt, null, null);
        }

    }
}
