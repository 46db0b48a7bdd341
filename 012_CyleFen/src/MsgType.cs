namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    public class MsgType : SysTableEntryExtension<MsgTypesLNG>
    {
        /// <summary>
        /// Reads and writes MsgTypeID directly, so both always hold the same value.
        /// </summary>
        public override Int64 EntryIdentifier
        {
            get
            {
                return this.MsgTypeID;
            }
            set
            {
                this.MsgTypeID = value;
            }
        }

        /// <summary>
        /// Five sets are created here, one for each collection property; the AppSetting and User
        /// references stay null until assigned.
        /// </summary>
        public MsgType()
        {
            this.ContractTodos = new HashSet<ContractTodo>();
            this.DoneTodos = new HashSet<DoneTodo>();
            this.EventTypesAutoAlerts = new HashSet<EventTypesAutoAlert>();
            this.MsgTypesContractTypesMAPs = new HashSet<MsgTypesContractTypesMAP>();
            this.MsgTypesLNGs = new HashSet<MsgTypesLNG>();
        }

        public long MsgTypeID
        {
            get;
            set;
        }

        public System.Guid OrganizationIdentifier
        {
            get;
            set;
        }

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

        /// <summary>
        /// A byte, so 0 to 255; no meaning or check is attached to it here.
        /// </summary>
        public byte ContractTypesVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// The Include and LinkIn flags come in Subject/Body pairs, and each is a separate
        /// Nullable&lt;bool&gt;. Setting one of a pair leaves the other untouched, and null stays
        /// distinct from false.
        /// </summary>
        public Nullable<bool> IncludeSysCodeSubject
        {
            get;
            set;
        }

        public Nullable<bool> IncludeSysCodeBody
        {
            get;
            set;
        }

        public Nullable<bool> IncludeID1Subject
        {
            get;
            set;
        }

        public Nullable<bool> IncludeID1Body
        {
            get;
            set;
        }

        public Nullable<bool> IncludeID2Subject
        {
            get;
            set;
        }

        public Nullable<bool> IncludeID2Body
        {
            get;
            set;
        }

        public Nullable<bool> IncludeNameSubject
        {
            get;
            set;
        }

        public Nullable<bool> IncludeNameBody
        {
            get;
            set;
        }

        public Nullable<bool> LinkInSubject
        {
            get;
            set;
        }

        public Nullable<bool> LinkInBody
        {
            get;
            set;
        }

        /// <summary>
        /// Plain strings with no length or content check; null and empty are both accepted and
        /// remain different values.
        /// </summary>
        public string MsgSubjectPrefix
        {
            get;
            set;
        }

        public string MsgBodyPrefix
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

        /// <summary>
        /// DateCreated, UpdateDate and UpdateUserID are never filled in by this class.
        /// </summary>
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

        public virtual AppSetting AppSetting
        {
            get;
            set;
        }

        public virtual ICollection<ContractTodo> ContractTodos
        {
            get;
            set;
        }

        /// <summary>
        /// ContractTodos and DoneTodos hold different item types and are independent sets.
        /// </summary>
        public virtual ICollection<DoneTodo> DoneTodos
        {
            get;
            set;
        }

        public virtual ICollection<EventTypesAutoAlert> EventTypesAutoAlerts
        {
            get;
            set;
        }

        public virtual User User
        {
            get;
            set;
        }

        public virtual ICollection<MsgTypesContractTypesMAP> MsgTypesContractTypesMAPs
        {
            get;
            set;
        }

        public virtual ICollection<MsgTypesLNG> MsgTypesLNGs
        {
            get;
            set;
        }
    }
}
