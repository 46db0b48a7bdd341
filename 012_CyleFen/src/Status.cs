/*
 * Describes one status as a mutable data object holding its order, flags, display settings and
 * audit values. Virtual links reach auto events, auto users, contracts, auto alerts, category maps
 * and per-culture texts. The constructor starts every collection property as an empty HashSet, and
 * EntryIdentifier mirrors StatusID.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    public class Status : SysTableEntryExtension<StatusesLNG>
    {
        /// <summary>
        /// Both accessors use StatusID directly, so the two never differ.
        /// </summary>
        public override Int64 EntryIdentifier
        {
            get
            {
                return this.StatusID;
            }
            set
            {
                this.StatusID = value;
            }
        }

        /// <summary>
        /// Six sets are created here, one per collection property; AppSetting and User stay null
        /// until assigned.
        /// </summary>
        public Status()
        {
            this.AutoEvents = new HashSet<AutoEvent>();
            this.AutoUsers = new HashSet<AutoUser>();
            this.Contracts = new HashSet<Contract>();
            this.EventTypesAutoAlerts = new HashSet<EventTypesAutoAlert>();
            this.StatusesCategoryMaps = new HashSet<StatusesCategoryMap>();
            this.StatusesLNGs = new HashSet<StatusesLNG>();
        }

        public long StatusID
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

        /// <summary>
        /// Inactive and Locked are plain bools that start false, and no member here reads them.
        /// </summary>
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

        /// <summary>
        /// A plain bool, so it has no null state and a new Status starts at false. Setting it does
        /// not change StatusesCategoryMaps or any other collection.
        /// </summary>
        public bool IsMappedToAll
        {
            get;
            set;
        }

        public virtual AppSetting AppSetting
        {
            get;
            set;
        }

        public virtual ICollection<AutoEvent> AutoEvents
        {
            get;
            set;
        }

        public virtual ICollection<AutoUser> AutoUsers
        {
            get;
            set;
        }

        /// <summary>
        /// Adding a Contract to this set does not set anything on that Contract; both sides must be
        /// linked separately.
        /// </summary>
        public virtual ICollection<Contract> Contracts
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

        public virtual ICollection<StatusesCategoryMap> StatusesCategoryMaps
        {
            get;
            set;
        }

        public virtual ICollection<StatusesLNG> StatusesLNGs
        {
            get;
            set;
        }
    }
}
