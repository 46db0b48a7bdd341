/*
 * Models a user record with contact details, permission flags, and a default culture, role and
 * unit, and offers several ways to fill one. A constructor copies the fields from a UserDto.
 * prepareLimitedUser and prepareNonlimitedUser build a new User from explicit values, with the
 * five permission flags all false or all true respectively. The ForTest variants do the same but
 * take identity and contact fields from the private prepareUserForTest, which fills them with
 * generated values. The prepare methods neither read nor change the instance they are called on.
 */
using System;
using BelneVio;
using AlveNia;

namespace DralaLix
{
    public class User : SystemTableRecord
    {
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
        public Int64 UnitID { get; set; }
        public bool AddContracts { get; set; }
        public bool DeleteContracts { get; set; }
        /// <summary>
        /// Nullable here; the prepare methods always give it a value from their int parameter.
        /// </summary>
        public int? DefaultRoleID { get; set; }

        public User()
        {

        }
        public User(UserDto BaseDtoRecord)
        {
            // Deleted, New and ID belong to the SystemTableRecord base and are copied before the
            // user-specific fields. A null BaseDtoRecord throws NullReferenceException at this
            // first access.
            Deleted = BaseDtoRecord.Deleted;
            New = BaseDtoRecord.New;
            ID = BaseDtoRecord.ID;

            this.AccessIdentifier = BaseDtoRecord.AccessIdentifier;
            this.eMail1 = BaseDtoRecord.eMail1;
            this.eMail2 = BaseDtoRecord.eMail2;
            this.FirstName = BaseDtoRecord.FirstName;
            this.LastName = BaseDtoRecord.LastName;
            this.MiddleName = BaseDtoRecord.MiddleName;
            this.Phone1 = BaseDtoRecord.Phone1;
            this.Phone2 = BaseDtoRecord.Phone2;
            this.Title = BaseDtoRecord.Title;
            this.SysAdmin = BaseDtoRecord.SysAdmin;
            this.SuperAdmin = BaseDtoRecord.SuperAdmin;
            this.Unrestricted = BaseDtoRecord.Unrestricted;
            this.DefaultCultureIdentifier = BaseDtoRecord.DefaultCultureIdentifier;
            this.UnitID = BaseDtoRecord.UnitID;
            this.AddContracts = BaseDtoRecord.AddContracts;
            this.DeleteContracts = BaseDtoRecord.DeleteContracts;
            this.DefaultRoleID = BaseDtoRecord.DefaultRoleID;
        }

        /// <summary>
        /// Builds a new restricted user. AddContracts, DeleteContracts, SuperAdmin, SysAdmin and
        /// Unrestricted are forced to false, and every other field comes from the arguments.
        /// Inactive and Locked default to false when omitted.
        /// </summary>
        public User prepareLimitedUser(
            string AccessIdentifier,
            string eMail1,
            string eMail2,
            string FirstName,
            string MiddleName,
            string LastName,
            string Phone1,
            string Phone2,
            string Title,
            string ExternalID,
            string DefaultCultureIdentifier,
            int DefaultRoleID,
            Int64 UnitID,
            bool New,
            bool Deleted,
            bool Inactive = false,
            bool Locked = false)
        {
            return new User
            {
                AddContracts = false,
                DeleteContracts = false,
                DefaultCultureIdentifier = DefaultCultureIdentifier,
                DefaultRoleID = DefaultRoleID,
                SuperAdmin = false,
                SysAdmin = false,
                Unrestricted = false,
                UnitID = UnitID,

                AccessIdentifier = AccessIdentifier,
                eMail1 = eMail1,
                eMail2 = eMail2,
                FirstName = FirstName,
                LastName = LastName,
                MiddleName = MiddleName,
                Phone1 = Phone1,
                Phone2 = Phone2,
                Title = Title,
                ExternalID = ExternalID,

                New = New,
                Deleted = Deleted,
                Inactive = Inactive,
                Locked = Locked
            };
        }
        /// <summary>
        /// Mirror of prepareLimitedUser with the five permission flags forced to true; when a
        /// property is added, keep the two initializer lists in step.
        /// </summary>
        public User prepareNonlimitedUser(
            string AccessIdentifier,
            string eMail1,
            string eMail2,
            string FirstName,
            string MiddleName,
            string LastName,
            string Phone1,
            string Phone2,
            string Title,
            string ExternalID,
            string DefaultCultureIdentifier,
            int DefaultRoleID,
            Int64 UnitID,
            bool New,
            bool Deleted,
            bool Inactive = false,
            bool Locked = false)
        {
            return new User
            {
                AddContracts = true,
                DeleteContracts = true,
                DefaultCultureIdentifier = DefaultCultureIdentifier,
                DefaultRoleID = DefaultRoleID,
                SuperAdmin = true,
                SysAdmin = true,
                Unrestricted = true,
                UnitID = UnitID,

                AccessIdentifier = AccessIdentifier,
                eMail1 = eMail1,
                eMail2 = eMail2,
                FirstName = FirstName,
                LastName = LastName,
                MiddleName = MiddleName,
                Phone1 = Phone1,
                Phone2 = Phone2,
                Title = Title,
                ExternalID = ExternalID,

                New = New,
                Deleted = Deleted,
                Inactive = Inactive,
                Locked = Locked
            };
        }

        /// <summary>
        /// Overwrites the identity and contact fields of the given user and marks it as new and not
        /// deleted, changing the object in place. Permission, culture, role, unit, Inactive and
        /// Locked fields are left untouched.
        /// </summary>
        private void prepareUserForTest(ref User User)
        {
            // A local-time stamp with millisecond precision (year-month-day
            // hours:minutes:seconds.milliseconds) is appended to the name, phone and title fields.
            // Two users made in the same millisecond therefore share these strings.
            // AccessIdentifier, both mail addresses and ExternalID use fresh GUIDs instead.
            string suffix = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            User.AccessIdentifier = System.Guid.NewGuid().ToString();
            // The GUID with its hyphens removed leaves 32 hex digits, which are followed by a
            // fixed mail domain.
            User.eMail1 = System.Guid.NewGuid().ToString().Replace("-", "") + "@gmail.com";
            User.eMail2 = System.Guid.NewGuid().ToString().Replace("-", "") + "@gmail.com";
            User.FirstName = "FirstName" + suffix;
            User.LastName = "LastName" + suffix;
            User.MiddleName = "MiddleName" + suffix;
            User.Phone1 = "Phone1-" + suffix;
            User.Phone2 = "Phone2-" + suffix;
            User.Title = "Title-" + suffix;
            User.ExternalID = "External ID " + Guid.NewGuid().ToString();

            User.New = true;
            User.Deleted = false;
        }

        public User prepareLimitedUserForTest(
            string DefaultCultureIdentifier,
            int DefaultRoleID,
            Int64 UnitID,
            bool Inactive = false,
            bool Locked = false)
        {
            // Starts from an empty User and sets the permission flags explicitly. Where
            // prepareUserForTest is called in this sequence does not matter, because it touches
            // none of the fields set here.
            User User = new User();

            User.AddContracts = false;
            User.DeleteContracts = false;
            User.DefaultCultureIdentifier = DefaultCultureIdentifier;
            User.DefaultRoleID = DefaultRoleID;
            // This call also sets New to true and Deleted to false, so unlike prepareLimitedUser,
            // the caller cannot choose them.
            prepareUserForTest(ref User);
            User.SuperAdmin = false;
            User.SysAdmin = false;
            User.Unrestricted = false;
            User.UnitID = UnitID;
            User.Inactive = Inactive;
            User.Locked = Locked;
            return User;
        }

        public User prepareNonlimitedUserForTest(
            string DefaultCultureIdentifier,
            int DefaultRoleID,
            Int64 UnitID,
            bool Inactive = false,
            bool Locked = false)
        {
            // Same steps as prepareLimitedUserForTest, except that all five permission flags are
            // set to true.
            User User = new User();

            User.AddContracts = true;
            User.DeleteContracts = true;
            User.DefaultCultureIdentifier = DefaultCultureIdentifier;
            User.DefaultRoleID = DefaultRoleID;
            prepareUserForTest(ref User);
            User.SuperAdmin = true;
            User.SysAdmin = true;
            User.Unrestricted = true;
            User.UnitID = UnitID;
            User.Inactive = Inactive;
            User.Locked = Locked;
            return User;
        }
    }
}
