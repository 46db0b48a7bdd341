/*
 * Request shapes for paged lists: a category listing, an alert listing with filters, and an
 * advanced search. Each has take, skip, page and pageSize plus a list of Sort entries. Nothing
 * here is computed or checked, so keeping skip, page and pageSize consistent is up to the code
 * that reads them.
 */
using System.Collections.Generic;

namespace AlveNia
{
    public class PagingModel
    {
        public int categoryID { get; set; }
        public int take { get; set; }
        public int skip { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }

        public List<Sort> sort { get; set; }

    }

    public class AlertPagingModel
    {
        public bool onlyActiveItems { get; set; }
        public bool includeCreatedForOthers { get; set; }
        public bool SystemAlerts { get; set; }
        public string SearchText { get; set; }
        public int OtherRecipientUserID { get; set; }
        public int take { get; set; }
        public int skip { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }

        public List<Sort> sort { get; set; }
    }

    public class AdvancedSearchPagingModel
    {
        public string AdvancedSearchPhrase { get; set; }
        public string SearchInsideFilesText { get; set; }
        public long rootEntityTypeID { get; set; }
        public int take { get; set; }
        public int skip { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }

        public List<Sort> sort { get; set; }
    }

    /// <summary>
    /// One sort key, made of a field name and its direction, both free text.
    /// </summary>
    public class Sort
    {
        public string field { get; set; }
        public string dir { get; set; }
    }
}
