using System.Collections.Generic;
using System.Linq;

using AlveNia.SystemTables;
using BelneVio;

namespace AlveNia
{
    public class RoleDto : SysTableEntryBaseDto
    {
        #region properties

        /// <summary>
        /// Permission flags are nullable, so a null on the entry is passed through unchanged rather
        /// than turned into false.
        /// </summary>
        public bool? ViewProperties { get; set; }

        public bool? EditProperties { get; set; }


        public bool? ViewActivities { get; set; }

        public bool? EditActivities { get; set; }

        public bool? AddActivities { get; set; }

        public bool? DeleteActivities { get; set; }


        public bool? ViewTodos { get; set; }

        public bool? EditTodos { get; set; }

        public bool? AddTodos { get; set; }

        public bool? DeleteTodos { get; set; }


        public bool? ViewAuth { get; set; }

        public bool? EditAuth { get; set; }


        public bool? ViewDocs { get; set; }

        public bool? EditDocs { get; set; }

        public bool? AddDocs { get; set; }

        public bool? DeleteDocs { get; set; }


        public bool? ViewApps { get; set; }

        public bool? EditApps { get; set; }


        public bool? LimitedRole { get; set; }

        public bool? ViewGallery { get; set; }

        public bool? EditGallery { get; set; }

        public bool? AddGallery { get; set; }

        public bool? DeleteGallery { get; set; }


        /// <summary>
        /// Unlike the nullable flags this is a plain bool, settable only within this assembly; it
        /// stays false when the entry is not a Role.
        /// </summary>
        public bool CanEdit { get; internal set; }
        #endregion properties

        #region constructors
        public RoleDto()
        {
        }

        public RoleDto(SysTableEntryBase baseEntry)
            : base(baseEntry)
        {
            // An entry that is not a Role yields a DTO with only the base data and every nullable
            // flag null.
            if (baseEntry is Role)
            {
                Role entry = (Role)baseEntry;

                this.ViewProperties = entry.ViewProperties;
                this.EditProperties = entry.EditProperties;

                this.ViewActivities = entry.ViewActivities;
                this.EditActivities = entry.EditActivities;
                this.AddActivities = entry.AddActivities;
                this.DeleteActivities = entry.DeleteActivities;

                this.ViewTodos = entry.ViewTodos;
                this.EditTodos = entry.EditTodos;
                this.AddTodos = entry.AddTodos;
                this.DeleteTodos = entry.DeleteTodos;

                this.ViewAuth = entry.ViewAuth;
                this.EditAuth = entry.EditAuth;

                this.ViewDocs = entry.ViewDocs;
                this.EditDocs = entry.EditDocs;
                this.AddDocs = entry.AddDocs;
                this.DeleteDocs = entry.DeleteDocs;

                this.ViewApps = entry.ViewApps;
                this.EditApps = entry.EditApps;

                this.LimitedRole = entry.LimitedRole;

                this.ViewGallery = entry.ViewGallery;
                this.EditGallery = entry.EditGallery;
                this.AddGallery = entry.AddGallery;
                this.DeleteGallery = entry.DeleteGallery;

                this.CanEdit = entry.CanEdit;
            }
        }

        /// <summary>
        /// A null list throws from Cast; an empty list gives an empty result.
        /// </summary>
        public static List<RoleDto> CreateListFromRole(List<Role> list)
        {
            var BaseList = list.Cast<SysTableEntryBaseOfBase>().ToList();
            SysTableEntryBaseDto.CreateListFromSysTableEntryBase(BaseList);

            var resList = new List<RoleDto>();
            RoleDto entry;
            foreach (Role entryOrg in list)
            {
                entry = new RoleDto(entryOrg);
                resList.Add(entry);
            }
            return resList;
        }
        #endregion constructors
    }
}
