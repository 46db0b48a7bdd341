/*
 * Holds one culture's text for a field list item as plain settable values. DescShort, DescLong and
 * NameInPlural carry the wording, CultureId and FieldListItemID name its culture and owner, and
 * FieldListItem and Language are the linked objects.
 */
namespace CyleFen
{
    using System;
    using System.ComponentModel.DataAnnotations;
    public class FieldListItemsLNG: LngEntryExtension
    {
        public string CultureId
        {
            get;
            set;
        }

        /// <summary>
        /// Set on its own, apart from the FieldListItem reference; nothing here keeps the two in
        /// step.
        /// </summary>
        public long FieldListItemID
        {
            get;
            set;
        }

        public string DescShort
        {
            get;
            set;
        }

        public string DescLong
        {
            get;
            set;
        }

        public byte[] TS
        {
            get;
            set;
        }

        public string NameInPlural
        {
            get;
            set;
        }

        public System.Guid OrganizationIdentifier
        {
            get;
            set;
        }

        public virtual FieldListItem FieldListItem
        {
            get;
            set;
        }

        public virtual Language Language
        {
            get;
            set;
        }
    }
}
