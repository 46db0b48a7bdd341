/*
 * Holds a catalog field group id and the field criteria used to search the records of that group.
 */
using System.Collections.Generic;

namespace BelneVio
{
    public class CatalogRecordsSearchPhrase
    {
        #region params
        /// <summary>
        /// visar den fält grupp id
        /// </summary>
        public long CatalogFieldGroupID { get; set; }
        /// <summary>
        /// visar den fält för sökningen
        /// </summary>
        public List<FieldSearchItem> CatalogFields { get; set; }
        #endregion

        #region constructors
        public CatalogRecordsSearchPhrase()
        {
        }

        /// <summary>
        /// Copies the items into a new list, so later changes to the caller's list do not reach
        /// this object; a null argument makes AddRange throw. The parameterless constructor leaves
        /// CatalogFields null.
        /// </summary>
        public CatalogRecordsSearchPhrase(List<FieldSearchItem> CatalogFieldsForSearch, long CatalogFieldGroupID)
        {
            this.CatalogFieldGroupID = CatalogFieldGroupID;
            this.CatalogFields = new List<FieldSearchItem>();
            this.CatalogFields.AddRange(CatalogFieldsForSearch);
        }

        #endregion
    }
}
