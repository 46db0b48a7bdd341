/*
 * Describes one list item tied to a field, holding its order, flags, display settings and audit
 * values, with virtual links to the owning Field, a User and its per-culture texts. The
 * constructor starts FieldListItemsLNGs as an empty HashSet, and EntryIdentifier mirrors
 * FieldListItemID.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    public class FieldListItem : SysTableEntryExtension<FieldListItemsLNG>
    {
        /// <summary>
        /// Both accessors use FieldListItemID directly, so setting either one to 3 makes both read
        /// 3.
        /// </summary>
        public override Int64 EntryIdentifier
        {
            get
            {
                return this.FieldListItemID;
            }
            set
            {
                this.FieldListItemID = value;
            }
        }

        public FieldListItem()
        {
            this.FieldListItemsLNGs = new HashSet<FieldListItemsLNG>();
        }

        public long FieldListItemID
        {
            get;
            set;
        }

        /// <summary>
        /// Held apart from the Field reference; this class copies neither into the other, so code
        /// must set both to agree.
        /// </summary>
        public long FieldID
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so items with no order need their position chosen by whatever sorts them.
        /// </summary>
        public Nullable<int> DisplayOrder
        {
            get;
            set;
        }

        public bool Inactive
        {
            get;
            set;
        }

        public bool Locked
        {
            get;
            set;
        }

        public string ExternalID
        {
            get;
            set;
        }

        public byte[] TS
        {
            get;
            set;
        }

        public System.Guid OrganizationIdentifier
        {
            get;
            set;
        }

        public Nullable<System.DateTime> DateCreated
        {
            get;
            set;
        }

        public Nullable<System.DateTime> UpdateDate
        {
            get;
            set;
        }

        public Nullable<long> UpdateUserID
        {
            get;
            set;
        }

        public string ImageName
        {
            get;
            set;
        }

        public Nullable<Int32> ForeColor
        {
            get;
            set;
        }

        public Nullable<Int32> BackColor
        {
            get;
            set;
        }

        public virtual Field Field
        {
            get;
            set;
        }

        public virtual User User
        {
            get;
            set;
        }

        public virtual ICollection<FieldListItemsLNG> FieldListItemsLNGs
        {
            get;
            set;
        }
    }
}
