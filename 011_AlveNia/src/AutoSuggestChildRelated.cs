/*
 * Carries one category's ID together with its singular and plural names.
 */
using System;
using System.Web;

namespace AlveNia
{
    public class AutoSuggestChildRelated
    {
        public Int64 CategoryID { get; set; }
        public String CategoryNameSingle { get; set; }
        public String CategoryNamePlural { get; set; }
    }
}
