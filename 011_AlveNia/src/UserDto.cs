/*
 * Turns a User entry into a transfer object carrying identity, contact details, admin flags,
 * defaults and display names. It derives from SysTableEntryBaseWithIDDto, so the base copies the
 * ID-bearing entry data first; the full constructor then copies every user field when the entry is
 * a User. InitBaseUserData is a lighter fill on an existing DTO that sets only the ID, first
 * e-mail and full name. CreateListFromUsers converts a list in order, handing the same
 * contextOrConnectionString to every constructor call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

using AlveNia.SystemTables;
using BelneVio;

namespace AlveNia
{
    public class UserDto : SysTableEntryBaseWithIDDto
    {
        #region properties
        public string AccessIdentifier { get; set; }

        public string eMail1 { get; set; }
        public string eMail2 { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Phone1 { get; set; }

        public string Phone2 { get; set; }

        public bool SysAdmin { get; set; }

        public bool SuperAdmin { get; set; }

        public bool Unrestricted { get; set; }

        public string Title { get; set; }

        public string DefaultCultureIdentifier { get; set; }

        public long UnitID { get; set; }

        public Guid OrganizationIdentifier { get; set; }

        public bool AddContracts { get; set; }

        public bool DeleteContracts { get; set; }

        public int? DefaultRoleID { get; set; }

        public string ExternalID { get; set; }

        /// <summary>
        /// This and the name and description properties below are settable only inside this
        /// assembly; the constructor copies them straight from the entry.
        /// </summary>
        public string DefaultLocationName { get; internal set; }

        public string DefaultLanguageName { get; internal set; }
        public string UnitName { get; internal set; }
        public string UnitDescription { get; internal set; }
        public string FullName { get; internal set; }
        public string DefaultRoleName { get; internal set; }
        public string DefaultRoleDescription { get; internal set; }
        /// <summary>
        /// The password flags and NewPassword are plain copies of the entry values; nothing in this
        /// class checks or changes them.
        /// </summary>
        public bool IsResetPassword { get; set; }
        public bool IsRobot { get; set; }
        public string NewPassword { get; set; }
        public bool IsForceUseChange { get; set; }

        #endregion properties

        #region constructors

        public UserDto()
            : base()
        {
        }

        /// <summary>
        /// contextOrConnectionString defaults to null, so callers with no context can pass just the
        /// entry.
        /// </summary>
        public UserDto(SysTableEntryBaseWithID baseEntry, object contextOrConnectionString=null)
            : base(baseEntry)
        {

            // An entry that is not a User still yields a DTO with the base data; its strings stay
            // null, its bools false, UnitID 0 and OrganizationIdentifier Guid.Empty.
            if (baseEntry is User)
            {
                User entry = (User)baseEntry;

                this.eMail1 = entry.eMail1;
                this.eMail2 = entry.eMail2;

                this.FirstName = entry.FirstName;
                this.MiddleName = entry.MiddleName;
                this.LastName = entry.LastName;

                this.Phone1 = entry.Phone1;
                this.Phone2 = entry.Phone2;

                this.SysAdmin = entry.SysAdmin;
                this.Unrestricted = entry.Unrestricted;
                this.SuperAdmin = entry.SuperAdmin;

                this.Title = entry.Title;

                this.DefaultCultureIdentifier = entry.DefaultCultureIdentifier;

                this.UnitID = entry.UnitID;

                this.OrganizationIdentifier = entry.OrganizationIdentifier;

                this.AccessIdentifier = entry.AccessIdentifier;

                this.AddContracts = entry.AddContracts;
                this.DeleteContracts = entry.DeleteContracts;

                this.DefaultRoleID = entry.DefaultRoleID;

                this.ExternalID = entry.ExternalID;

                this.FullName = entry.FullName;
                this.DefaultLanguageName = entry.DefaultLanguageName;
                this.DefaultLocationName = entry.DefaultLocationName;
                this.DefaultRoleName = entry.DefaultRoleName;
                this.DefaultRoleDescription = entry.DefaultRoleDescription;

                this.UnitName = entry.UnitName;
                this.UnitDescription = entry.UnitDescription;

                this.IsResetPassword = entry.IsResetPassword;
                this.IsRobot = entry.IsRobot;
                this.NewPassword = entry.NewPassword;
                this.IsForceUseChange = entry.IsForceUseChange;
            }
        }

        // use only the entry data as we dont have a user
        public void InitBaseUserData(SysTableEntryBaseWithID baseEntry)
        {

            if (baseEntry is User)
            {
                User entry = (User)baseEntry;
                // Overwrites the DTO's ID with the entry's ID cast to int; any other values
                // already on the DTO are left as they were.
                this.ID = (int)entry.ID;

                this.eMail1 = entry.eMail1;

                this.FullName = entry.FullName;
            }
        }

        /// <summary>
        /// One UserDto per entry in input order; a null list throws from Cast.
        /// </summary>
        public static List<UserDto> CreateListFromUsers(List<User> list, object contextOrConnectionString = null)
        {
            var BaseList = list.Cast<SysTableEntryBaseWithID>().ToList();
            SysTableEntryBaseWithIDDto.CreateListFromSysTableEntryBase(BaseList);

            var resList = new List<UserDto>();
            UserDto entry;
            foreach (User entryOrg in list)
            {
                entry = new UserDto(entryOrg, contextOrConnectionString);
                resList.Add(entry);
            }
            return resList;
        }
        #endregion constructors

    }
}
