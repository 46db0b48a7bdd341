namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    public class Role : SysTableEntryExtension<RolesLNG>
    {
        /// <summary>
        /// Getter and setter go straight to RoleID, so assigning 9 to either makes both read 9.
        /// </summary>
        public override Int64 EntryIdentifier
        {
            get
            {
                return this.RoleID;
            }
            set
            {
                this.RoleID = value;
            }
        }

        /// <summary>
        /// Four sets are created here, one per collection property; AppSetting and User remain null
        /// until assigned.
        /// </summary>
        public Role()
        {
            this.ContractUsers = new HashSet<ContractUser>();
            this.FieldGroupsRolesMAPs = new HashSet<FieldGroupsRolesMAP>();
            this.RolesLNGs = new HashSet<RolesLNG>();
            this.Users = new HashSet<User>();
        }

        public long RoleID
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
        /// Each right is its own Nullable&lt;bool&gt; with three states. Setting EditProperties to
        /// true does not set ViewProperties, so code that checks rights must read each flag it
        /// needs and decide how null counts.
        /// </summary>
        public Nullable<bool> ViewProperties
        {
            get;
            set;
        }

        public Nullable<bool> EditProperties
        {
            get;
            set;
        }

        public Nullable<bool> ViewActivities
        {
            get;
            set;
        }

        public Nullable<bool> EditActivities
        {
            get;
            set;
        }

        public Nullable<bool> AddActivities
        {
            get;
            set;
        }

        public Nullable<bool> DeleteActivities
        {
            get;
            set;
        }

        /// <summary>
        /// The OfOthers flags are separate from the plain ones: ViewActivitiesOfOthers true with
        /// ViewActivities false is a state this class accepts.
        /// </summary>
        public Nullable<bool> ViewActivitiesOfOthers
        {
            get;
            set;
        }

        public Nullable<bool> ModifyActivitiesOfOthers
        {
            get;
            set;
        }

        public Nullable<bool> ViewTodos
        {
            get;
            set;
        }

        public Nullable<bool> EditTodos
        {
            get;
            set;
        }

        public Nullable<bool> AddTodos
        {
            get;
            set;
        }

        public Nullable<bool> DeleteTodos
        {
            get;
            set;
        }

        public Nullable<bool> ViewTodosOfOthers
        {
            get;
            set;
        }

        public Nullable<bool> ModifyTodosOfOthers
        {
            get;
            set;
        }

        public Nullable<bool> ViewAuth
        {
            get;
            set;
        }

        public Nullable<bool> EditAuth
        {
            get;
            set;
        }

        public Nullable<bool> ViewDocs
        {
            get;
            set;
        }

        public Nullable<bool> EditDocs
        {
            get;
            set;
        }

        public Nullable<bool> AddDocs
        {
            get;
            set;
        }

        public Nullable<bool> DeleteDocs
        {
            get;
            set;
        }

        public Nullable<bool> ViewDocsOfOthers
        {
            get;
            set;
        }

        public Nullable<bool> ModifyDocsOfOthers
        {
            get;
            set;
        }

        public Nullable<bool> ViewApps
        {
            get;
            set;
        }

        public Nullable<bool> EditApps
        {
            get;
            set;
        }

        public string ExternalID
        {
            get;
            set;
        }

        /// <summary>
        /// EditFields stands alone, with no matching view flag among the properties.
        /// </summary>
        public Nullable<bool> EditFields
        {
            get;
            set;
        }

        public byte[] TS
        {
            get;
            set;
        }

        public Nullable<bool> ViewGallery
        {
            get;
            set;
        }

        public Nullable<bool> EditGallery
        {
            get;
            set;
        }

        public Nullable<bool> AddGallery
        {
            get;
            set;
        }

        public Nullable<bool> DeleteGallery
        {
            get;
            set;
        }

        public Nullable<bool> ViewGalleryOfOthers
        {
            get;
            set;
        }

        public Nullable<bool> ModifyGalleryOfOthers
        {
            get;
            set;
        }

        /// <summary>
        /// DateCreated, UpdateDate and UpdateUserID are not maintained by this class.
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

        public virtual ICollection<ContractUser> ContractUsers
        {
            get;
            set;
        }

        public virtual ICollection<FieldGroupsRolesMAP> FieldGroupsRolesMAPs
        {
            get;
            set;
        }

        /// <summary>
        /// User is a single reference and Users is a collection of the same type; they are
        /// independent, and adding to Users does not change User.
        /// </summary>
        public virtual User User
        {
            get;
            set;
        }

        public virtual ICollection<RolesLNG> RolesLNGs
        {
            get;
            set;
        }

        public virtual ICollection<User> Users
        {
            get;
            set;
        }
    }
}
