/*
 * Maps one user row between the entity model and this system-table entry, and answers existence
 * and lookup queries about users. GetUserByAccessIdentifier and GetUserById create an empty User
 * and call an initData overload, which fetches the row and hands it to initDataFields to copy the
 * columns and resolve unit and role texts in the user's culture. The DTO constructor fills the
 * same properties without a database read. Save writes them back onto the row found by ID. The
 * forced language identifier is the state shared between loading and saving: the load sets it and
 * Save checks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;

namespace AlveNia.SystemTables
{
    /// <summary>
    /// Holds one user's profile, permission flags, culture and resolved display texts; ID comes
    /// from the base class and is the key Save uses to find the row.
    /// </summary>
    public class User : SysTableEntryBaseWithID
    {
        /// <summary>
        /// Null means the stored culture was used. Save compares DefaultCultureIdentifier against
        /// this value, so the result of a Save after a forced load depends on it staying as the
        /// load set it.
        /// </summary>
        private string forcedLanguageIdentifier;

        /// <summary>
        /// Leaves every property at its default; the static getters start from this and then call
        /// initData.
        /// </summary>
        public User() { }

        /// <summary>
        /// The base constructor takes the shared entry fields first; a DTO that is not a UserDto
        /// leaves every user-specific property at its default.
        /// </summary>
        public User(SysTableEntryBaseWithIDDto sysTableEntryDto)
          : base(sysTableEntryDto)
        {
            if (sysTableEntryDto is UserDto)
            {
                UserDto ud = (UserDto)sysTableEntryDto;
                AccessIdentifier = ud.AccessIdentifier;
                eMail1 = ud.eMail1;
                eMail2 = ud.eMail2;
                FirstName = ud.FirstName;
                MiddleName = ud.MiddleName;
                LastName = ud.LastName;
                Phone1 = ud.Phone1;
                Phone2 = ud.Phone2;
                SysAdmin = ud.SysAdmin;
                Unrestricted = ud.Unrestricted;
                SuperAdmin = ud.SuperAdmin;
                Title = ud.Title;
                DefaultCultureIdentifier = ud.DefaultCultureIdentifier;
                UnitID = ud.UnitID;
                OrganizationIdentifier = ud.OrganizationIdentifier;
                AddContracts = ud.AddContracts;
                DeleteContracts = ud.DeleteContracts;
                DefaultRoleID = ud.DefaultRoleID;
                ExternalID = ud.ExternalID;

                // The password reset values are taken only from the DTO; neither initDataFields
                // nor Save reads or writes them.
                IsResetPassword = ud.IsResetPassword;
                NewPassword = ud.NewPassword;
                IsForceUseChange = ud.IsForceUseChange;
            }
        }

        /// <summary>
        /// Builds a user from a row already loaded elsewhere, without opening a context; the
        /// language has to be stored before initDataFields runs, because it reads that value.
        /// </summary>
        internal User(CyleFen.User efUser, string ForcedLanguageIdentifier = null)
        {
            this.forcedLanguageIdentifier = ForcedLanguageIdentifier;

            initDataFields(efUser);
        }

        /// <summary>
        /// Every data-access method here uses the same context rule: a TopContractsV01Entities passed
        /// in is used as is; any other value, including null, is handed to Utilities.getTestEnvName
        /// to open a new context.
        /// </summary>
        internal void initData(string AccessIdentifier, string ForcedLanguageIdentifier = null, Object contextOrConnectionString = null)
        {
            this.forcedLanguageIdentifier = ForcedLanguageIdentifier;
            TopContractsV01Entities cxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString :
               new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // SingleOrDefault means no match leaves this user empty and two rows with the same
            // access identifier throw.
            CyleFen.User efUser = cxt.Users.Where(u => u.AccessIdentifier == AccessIdentifier).SingleOrDefault();

            initDataFields(efUser);
        }

        internal void initData(long UserID, string ForcedLanguageIdentifier = null, Object contextOrConnectionString = null)
        {
            this.forcedLanguageIdentifier = ForcedLanguageIdentifier;
            TopContractsV01Entities cxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString :
              new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // Same lookup rule as above, keyed by UserID instead of access identifier.
            CyleFen.User efUser = cxt.Users.Where(u => u.UserID == UserID).SingleOrDefault();

            initDataFields(efUser);
        }

        /// <summary>
        /// Copies one row into this object. A null row leaves every property as it was, so a lookup
        /// that found nothing returns an unfilled user rather than failing.
        /// </summary>
        private void initDataFields(CyleFen.User efUser)
        {
            if (efUser != null)
            {
                ID = efUser.UserID;
                AccessIdentifier = efUser.AccessIdentifier;
                if (forcedLanguageIdentifier == null)
                {
                    // Trimmed so that it can equal the trimmed CultureId values that the unit and
                    // role lookups below compare against.
                    DefaultCultureIdentifier = efUser.UICutlture.Trim();
                }
                else
                {
                    // A forced language replaces the stored culture for this load only. Save
                    // keeps the stored culture while DefaultCultureIdentifier still holds the
                    // forced value.
                    DefaultCultureIdentifier = forcedLanguageIdentifier;
                }
                eMail1 = efUser.eMail1;
                eMail2 = efUser.eMail2;
                FirstName = efUser.FirstName;
                LastName = efUser.LastName;
                MiddleName = efUser.MiddleName;
                Phone1 = efUser.Phone1;
                Phone2 = efUser.Phone2;
                SuperAdmin = efUser.SuperAdmin;
                SysAdmin = efUser.SysAdmin;
                Unrestricted = efUser.Unrestricted;
                Title = efUser.Title;
                UnitID = efUser.UnitID;
                OrganizationIdentifier = efUser.OrganizationIdentifier;
                AddContracts = efUser.AddContracts;
                DeleteContracts = efUser.DeleteContracts;
                // The row holds the role id as a nullable long; null stays null and any other
                // value is cast to int, the reverse of the conversion in Save.
                DefaultRoleID = efUser.DefaultRoleID == null ? (int?)null : (int)efUser.DefaultRoleID;
                ExternalID = efUser.ExternalID; ;
                // A null IsRobot in the row reads as false.
                IsRobot = efUser.IsRobot.HasValue ? efUser.IsRobot.Value : false;

                // Language and location names come from the user's stored language only; after a
                // forced-language load both are empty strings.
                if (forcedLanguageIdentifier == null)
                {
                    CyleFen.Language defaultLanguage = efUser.Language;
                    this.DefaultLanguageName = defaultLanguage.LanguageNameAtLanguage;
                    this.DefaultLocationName = defaultLanguage.LocationNameAtLanguage;
                }
                else
                {
                    this.DefaultLanguageName = "";
                    this.DefaultLocationName = "";
                }

                // Unit texts come from the organization translation whose trimmed CultureId equals
                // DefaultCultureIdentifier; a row with CultureId "en-US  " matches culture
                // "en-US". No match leaves UnitName and UnitDescription unchanged. A missing
                // organization or two matching rows throw, and the catch sets both texts to empty.
                try
                {
                    CyleFen.OrganizationLNG l = (CyleFen.OrganizationLNG)(efUser.Organization.OrganizationLNGs.Where(o => o.CultureId.Trim() == DefaultCultureIdentifier).SingleOrDefault());

                    if (l != null)
                    {
                        UnitName = l.DescShort;
                        UnitDescription = l.DescLong;
                    }
                }
                catch
                {
                    UnitName = "";
                    UnitDescription = "";
                }

                // Same rule for the default role: its translation in the current culture supplies
                // name and description, and a missing role or duplicate match ends in empty
                // strings.
                try
                {
                    CyleFen.RolesLNG l = (CyleFen.RolesLNG)(efUser.Role.RolesLNGs.Where(o => o.CultureId.Trim() == DefaultCultureIdentifier).SingleOrDefault());

                    if (l != null)
                    {
                        DefaultRoleName = l.DescShort;
                        DefaultRoleDescription = l.DescLong;
                    }
                }
                catch
                {
                    DefaultRoleName = "";
                    DefaultRoleDescription = "";
                }

            }
        }

        /// <summary>
        /// Never returns null. When no row matches, the caller gets an empty User and has to check
        /// ID or AccessIdentifier to tell.
        /// </summary>
        public static User GetUserByAccessIdentifier(string AccessIdentifier, string ForcedLanguageIdentifier = null, Object contextOrConnectionString = null)
        {
            User result = new User();
            result.initData(AccessIdentifier, ForcedLanguageIdentifier, contextOrConnectionString);

            return result;
        }

        public static User GetUserById(long Id, string ForcedLanguageIdentifier = null, Object contextOrConnectionString = null)
        {
            User result = new User();
            result.initData(Id, ForcedLanguageIdentifier, contextOrConnectionString);

            return result;
        }

        /// <summary>
        /// Loads the whole row, including the unit and role lookups, only to read the role id; the
        /// result is null both for a missing user and for one with no default role.
        /// </summary>
        public static int? GetUserDefaultRoleIdById(int UserId, Object contextOrConnectionString = null)
        {
            User result = new User();
            result.initData(UserId, null, contextOrConnectionString);

            return result.DefaultRoleID;
        }

        public static bool UserExists(int Id, Object contextOrConnectionString = null)
        {
            TopContractsV01Entities cxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString :
               new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Counts every matching row instead of stopping at the first; the result is true for
            // one or more.
            return cxt.Users.Count(u => u.UserID == Id) > 0 ? true : false;
        }

        /// <summary>
        /// Method to check if a user with the given default role exists without loading the whole user record
        /// </summary>
        public static bool AnyUserExistsWithDefaultRoleID(long RoleId, Object contextOrConnectionString = null)
        {
            TopContractsV01Entities cxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString :
               new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Any lets the query stop at the first user whose default role matches.
            return cxt.Users.Any(u => u.DefaultRoleID == RoleId);
        }

        public static bool UserExists(string AccessIdentifier, Object contextOrConnectionString = null)
        {
            TopContractsV01Entities cxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString :
               new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Same counting rule as the ID overload, matching the access identifier exactly.
            return cxt.Users.Count(u => u.AccessIdentifier == AccessIdentifier) > 0 ? true : false;
        }

        public string AccessIdentifier { get; set; }
        public string eMail1 { get; set; }
        public string eMail2 { get; set; }

        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }

        public string FullName
        {
            get
            {
                // Joins with single spaces: a null middle name gives "Ann Lee" and a middle name
                // "B" gives "Ann B Lee". A null first or last name joins as an empty string.
                return FirstName + (MiddleName != null ? " " + MiddleName + " " : " ") + LastName;
            }
            set
            {
                if (value == null)
                {
                    FirstName = null;
                    MiddleName = null;
                    LastName = null;
                }
                else if (value.Trim() == "")
                {
                    FirstName = "";
                    MiddleName = "";
                    LastName = "";
                }
                else
                {
                    // Splits the trimmed value on single spaces. "Ann Lee" sets FirstName and
                    // LastName but leaves MiddleName as it was. "Ann B Lee" sets all three, and
                    // words after the third are dropped. A single word sets only FirstName. Two
                    // spaces in a row make an empty part, so "Ann  Lee" sets MiddleName to empty
                    // and LastName to "Lee".
                    string[] tmp = value.Trim().Split(' ');

                    if (tmp.Count() >= 1)
                    {
                        FirstName = tmp[0];
                    }
                    if (tmp.Count() == 2)
                    {
                        LastName = tmp[1];
                    }
                    if (tmp.Count() > 2)
                    {
                        MiddleName = tmp[1];
                        LastName = tmp[2];
                    }
                }
            }
        }

        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public bool SysAdmin { get; set; }
        public bool SuperAdmin { get; set; }
        public bool Unrestricted { get; set; }
        public string Title { get; set; }
        public string DefaultCultureIdentifier { get; set; }
        /// <summary>
        /// These display texts are set only by loading and have internal setters, so callers
        /// outside the assembly can't change them.
        /// </summary>
        public string DefaultLocationName { get; internal set; }
        public string DefaultLanguageName { get; internal set; }
        public long UnitID { get; set; }
        public string UnitName { get; internal set; }
        public string UnitDescription { get; internal set; }
        public bool AddContracts { get; set; }
        public bool DeleteContracts { get; set; }
        public int? DefaultRoleID { get; set; }
        public string DefaultRoleName { get; internal set; }
        public string DefaultRoleDescription { get; internal set; }
        public string ExternalID { get; set; }
        public bool IsRobot { get; set; }

        public bool IsResetPassword { get; set; }
        public string NewPassword { get; set; }
        public bool IsForceUseChange { get; set; }

        /// <summary>
        /// A null list gives an empty list. Each DTO becomes a User through the DTO constructor, so
        /// no database read happens here.
        /// </summary>
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<UserDto> list)
        {
            List<SysTableEntryBaseOfBase> result = new List<SysTableEntryBaseOfBase>();

            if (list != null)
            {
                foreach (UserDto dx in list)
                {
                    User ux = new User(dx);
                    result.Add(ux);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns 0 without writing when no row has this ID, otherwise the count SaveChanges
        /// reports. Only the columns assigned below are written; IsRobot, the password fields and
        /// the display texts are not.
        /// </summary>
        public int Save(Object contextOrConnectionString = null)
        {
            TopContractsV01Entities cxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString :
               new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            CyleFen.User efUser = cxt.Users.Where(u => u.UserID == this.ID).SingleOrDefault();

            if (efUser == null)
            {
                return 0;
            }
            else
            {
                // AccessIdentifier is written like any other column, so a changed value replaces
                // the row's identifier.
                efUser.AccessIdentifier = AccessIdentifier;
                efUser.AddContracts = AddContracts;
                // This writes the culture back to UICutlture untrimmed, as it stands, unless it is
                // still the language forced for the load.
                if (forcedLanguageIdentifier == null || DefaultCultureIdentifier != forcedLanguageIdentifier)
                    efUser.UICutlture = DefaultCultureIdentifier;
                efUser.DeleteContracts = DeleteContracts;
                // Widens the int role id back to the row's nullable long.
                efUser.DefaultRoleID = DefaultRoleID == null ? (long?)null : (long)DefaultRoleID;
                efUser.eMail1 = eMail1;
                efUser.eMail2 = eMail2;
                efUser.FirstName = FirstName;
                efUser.LastName = LastName;
                efUser.MiddleName = MiddleName;
                efUser.OrganizationIdentifier = OrganizationIdentifier;
                efUser.Phone1 = Phone1;
                efUser.Phone2 = Phone2;
                efUser.SuperAdmin = SuperAdmin;
                efUser.SysAdmin = SysAdmin;
                efUser.Unrestricted = Unrestricted;
                efUser.Title = Title;
                efUser.UnitID = UnitID;
                efUser.ExternalID = ExternalID;

                return cxt.SaveChanges();
            }
        }

        /// <summary>
        /// Check if any ContractField is linked to the user by UserId
        /// </summary>
        public static bool UserLinkedToContractField(long UserId, Object contextOrConnectionString = null)
        {
            TopContractsV01Entities cxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString :
               new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // True as soon as any contract field names this user in LinkedUserID.
            if (cxt.ContractFields.Where(cfld => cfld.LinkedUserID == UserId).Any())
            {
                return true;
            }

            return false;
        }

        public static string GetUserExternalID(long UserID, Object contextOrConnectionString = null)
        {
            TopContractsV01Entities cxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString :
               new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Checks that the row exists first, so a missing user gives an empty string rather
            // than an exception from Single.
            if (cxt.Users.Where(et => et.UserID == @UserID).Any())
            {
                return cxt.Users.Where(et => et.UserID == @UserID).Single().ExternalID;
            }

            return string.Empty;
        }

        public static bool CheckUserExistance(string ExternalId, Object contextOrConnectionString = null)
        {
            TopContractsV01Entities cxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString :
            new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Exact match on ExternalID with no trimming, unlike GetUserIDByExternalID.
            return cxt.Users.Any(ro => ro.ExternalID == ExternalId);
        }

        public static bool CheckUserExistance(long UserId, Object contextOrConnectionString = null)
        {
            TopContractsV01Entities cxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString :
            new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Same check as UserExists by ID, but Any stops at the first match instead of
            // counting.
            return cxt.Users.Any(ro => ro.UserID == UserId);
        }

        public static long GetUserIDByExternalID(string ExternalID, Object contextOrConnectionString = null)
        {
            TopContractsV01Entities cxt = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString :
               new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Trims the argument but compares it to the stored value as it is: " X1 " finds a row
            // holding "X1" but not one holding " X1 ". No match returns 0, and two matching rows
            // make Single throw.
            return cxt.Users.Where(ct => ct.ExternalID == ExternalID.Trim()).Any() ? cxt.Users.Where(ct => ct.ExternalID == ExternalID.Trim()).Single().UserID : 0;
        }
    }
}
