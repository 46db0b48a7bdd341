/*
 * Static helpers that read the contracts database through TopContractsV01Entities. They cover
 * contract users, user display names, the contract-type hierarchy, field groups and per-section
 * visibility flags, plus a text helper that reverses runs of Hebrew letters. Every query method
 * takes an optional object: an existing entities context is used as is, and anything else goes
 * through getTestEnvName to become the constructor argument for a new context. User names are
 * cached in one static list shared by all callers and guarded by a lock. The hierarchy and
 * category queries leave out catalog contract types, and a null IsCatalog counts as not a catalog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using CyleFen;
using System.Web;
using ValriBex;
using BelneVio;

namespace AlveNia
{
    public static class Utilities
    {
        private static long _contractTypeID = 0;
        /// <summary>
        /// Process-wide cache of users already looked up by GetUserNameByUserID. It grows by one
        /// entry on the first lookup of each ID and this class never removes entries.
        /// </summary>
        private static List<AlveNia.SystemTables.User> _users = new List<AlveNia.SystemTables.User>();
        /// <summary>
        /// Shared lock object taken around every read and write of _users.
        /// </summary>
        private static readonly object _usersLock = new object();

        /// <summary>
        /// Returns the ContractUsers rows that link the user to the contract. It returns null, not
        /// an empty list, when UserID is null or no row matches. The filter runs twice against the
        /// database, once with Any and once to load the rows.
        /// </summary>
        public static List<CyleFen.ContractUser> GetContractUsers(long contractID, long? UserID, object contextOrConnectionString = null)
        {
            if (UserID == null)
            {
                return null;
            }

            // A passed-in context is reused; anything else, including null, is resolved by
            // getTestEnvName and a new context is built from the result.
            TopContractsV01Entities _context;
            if (contextOrConnectionString is TopContractsV01Entities)
                _context = (TopContractsV01Entities)contextOrConnectionString;
            else
                _context = new TopContractsV01Entities(getTestEnvName(contextOrConnectionString));

            if (_context.ContractUsers.Any(cu => cu.ContractID == contractID && cu.UserID == UserID))
            {
                return _context.ContractUsers.Where(cu => cu.ContractID == contractID && cu.UserID == UserID).ToList();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns whatever the TopContractsV01Entities constructor is given: the caller's value, or a
        /// TestsEnvironments member.
        /// </summary>
        internal static object getTestEnvName(object contextOrConnectionString = null)
        {
            // A context or a string, such as a connection string, is passed straight through. Null
            // or any other type falls back to the environment.
            if (contextOrConnectionString is TopContractsV01Entities || contextOrConnectionString is string)
            {
                return contextOrConnectionString;
            }
            try
            {
                // The environment name is read from a fixed environment variable; when it is
                // unset, General is used.
                string test_env = (string)Environment.GetEnvironmentVariables()["180BA838-6BEE-40A7-BD21-66C0BBFB5377"];
                if (test_env == null)
                    return TestsEnvironments.General;

                // Enum.Parse is case-sensitive and throws on a name that is not a
                // TestsEnvironments member. The catch below turns that into General as well.
                TestsEnvironments val = (TestsEnvironments)Enum.Parse(typeof(TestsEnvironments), test_env);
                return val;
            }
            catch
            {
                return TestsEnvironments.General;
            }
        }

        /// <summary>
        /// Returns the user's FullName. Repeat lookups are served from _users, so the database is
        /// only queried the first time an ID is asked for.
        /// </summary>
        public static string GetUserNameByUserID(long UserID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities _context;
			if (contextOrConnectionString is TopContractsV01Entities)
                    _context = (TopContractsV01Entities)contextOrConnectionString;
                else
                    _context = new TopContractsV01Entities(getTestEnvName(contextOrConnectionString));

            // The lock serialises the check-then-add on the shared list, so two threads asking for
            // the same new ID cannot both miss and both add it.
            lock (_usersLock)
            {
            if (_users == null)
            {

                _users = (_context.Users.ToList().Select(usr => new SystemTables.User(usr))).ToList();
            }

            if (_users.Any(u => u.ID == UserID))
            {
                // SingleOrDefault would throw if an ID appeared twice in the list; the locked
                // check-then-add keeps each ID in it at most once.
                return _users.SingleOrDefault(u => u.ID == UserID).FullName;
            }
            else
            {
                // On a miss, one user is queried by ID; SingleOrDefault throws if more than one
                // row matches. The new User is added to the cache before its name is returned.
                var usr = _context.Users.SingleOrDefault(u => u.UserID == UserID);
                var newUser = new AlveNia.SystemTables.User(usr);
                _users.Add(newUser);
                return newUser.FullName;
            }
            }
        }


        /// <summary>
        /// Returns the parent type of a non-catalog contract type. IDs of zero or less come back
        /// unchanged, so 0 gives 0 and -3 gives -3 without a query. For a positive ID the call
        /// throws if no non-catalog type has that ID, because FirstOrDefault yields null. It also
        /// throws if that type's ParentContractTypeID is null, because .Value needs a value.
        /// </summary>
        public static long GetParentContractTypeIDByContractTypeID(long contractTypeID, object contextOrConnectionString = null)
        {
            long result = 0;

            TopContractsV01Entities _context;
            if (contextOrConnectionString is TopContractsV01Entities)
                _context = (TopContractsV01Entities)contextOrConnectionString;
            else
                _context = new TopContractsV01Entities(getTestEnvName(contextOrConnectionString));

            if (contractTypeID > 0)
            {
                result = _context.ContractTypes.Where(cu => cu.ContractTypeID == contractTypeID && (cu.IsCatalog == null || cu.IsCatalog == false)).FirstOrDefault().ParentContractTypeID.Value;
            }
            else
            {
                result = contractTypeID;
            }

            return result;
        }

        public static List<long> GetParentContractTypeList(object contextOrConnectionString = null)
        {
            TopContractsV01Entities _context;
            if (contextOrConnectionString is TopContractsV01Entities)
                _context = (TopContractsV01Entities)contextOrConnectionString;
            else
                _context = new TopContractsV01Entities(getTestEnvName(contextOrConnectionString));


            // Top-level types are those with no parent. The result is their IDs, sorted by
            // DisplayOrder, with catalog types excluded.
            return _context.ContractTypes.Where(cu => cu.ParentContractTypeID == null && (cu.IsCatalog == null || cu.IsCatalog == false)).OrderBy(cu => cu.DisplayOrder).Select(x => x.ContractTypeID).ToList();

        }

        public static List<long> GetContractTypeIDsByCategoryID(long categoryID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities _context;
            if (contextOrConnectionString is TopContractsV01Entities)
                _context = (TopContractsV01Entities)contextOrConnectionString;
            else
                _context = new TopContractsV01Entities(getTestEnvName(contextOrConnectionString));

            // A category's children are the non-catalog types whose ParentContractTypeID equals
            // categoryID, returned in no particular order.
            return _context.ContractTypes.Where(cu => cu.ParentContractTypeID == categoryID && (cu.IsCatalog == null || cu.IsCatalog == false)).Select(x => x.ContractTypeID).ToList();

        }

        public static List<long> GetLinkedFieldGroupID(List<long> listItemTypeID, object contextOrConnectionString = null)
        {
            List<long> results = new List<long>();

            TopContractsV01Entities _context;
            if (contextOrConnectionString is TopContractsV01Entities)
                _context = (TopContractsV01Entities)contextOrConnectionString;
            else
                _context = new TopContractsV01Entities(getTestEnvName(contextOrConnectionString));

            // A field group qualifies when it has no contract-type mappings at all, or when any of
            // its mappings names one of the given IDs. Unmapped groups are therefore always
            // included, and an empty list returns only them.
            results = _context.FieldGroups.Where(x => x.FieldGroupsContractTypesMAPs.Any() == false || x.FieldGroupsContractTypesMAPs.Any(y => listItemTypeID.Any(z => z == y.ContractTypeID))).Select(x => x.FieldGroupID).ToList();
            
            return results;
        }

        /// <summary>
        /// Reports whether any non-catalog child type of the category enables the given section.
        /// The section picks which visibility flags are tested, and a flag counts only when it
        /// equals 1. A category with no children, or an enum value that matches no case, gives
        /// false.
        /// </summary>
        public static bool IsItemTypeMap(enmItemTypeMapping itemTypeMapping, long categoryID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities _context;
            if (contextOrConnectionString is TopContractsV01Entities)
                _context = (TopContractsV01Entities)contextOrConnectionString;
            else
                _context = new TopContractsV01Entities(getTestEnvName(contextOrConnectionString));

            bool result = false;
            // The children are loaded into memory once, so the chosen case filters this list
            // instead of querying again.
            List<ContractType> typed_results = _context.ContractTypes.Where(cu => cu.ParentContractTypeID == categoryID && (cu.IsCatalog == null || cu.IsCatalog == false)).ToList();



            switch (itemTypeMapping)
            {
                case enmItemTypeMapping.Summary:
                    // Summary tests only the edit and view flags; every other section also tests a
                    // third, summary-level flag.
                    if(typed_results.Any(x => x.IsVisibleEditSummary == 1 || x.IsVisibleViewSummary == 1))
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.Property:
                    if (typed_results.Any(x => x.IsVisibleSummaryProperty == 1 || x.IsVisibleEditProperty == 1 || x.IsVisibleViewProperty == 1))
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.Events:
                    if (typed_results.Any(x => x.IsVisibleViewEvent == 1 || x.IsVisibleSummaryEvent == 1 || x.IsVisibleEditEvent == 1))
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.Alerts:
                    if (typed_results.Any(x => x.IsVisibleEditAlert == 1 || x.IsVisibleSummaryAlert == 1 || x.IsVisibleViewAlert == 1))
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.AuthorizedUsers:
                    if (typed_results.Any(x => x.IsVisibleViewAuthorization == 1 || x.IsVisibleSummaryAuthorization == 1 || x.IsVisibleEditAuthorization == 1))
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.AttachedDocuments:
                    if (typed_results.Any(x => x.IsVisibleEditDocument == 1 || x.IsVisibleSummaryDocument == 1 || x.IsVisibleViewDocument == 1))
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.Gallery:
                    if (typed_results.Any(x => x.IsVisibleViewGallery == 1 || x.IsVisibleSummaryGallery == 1 || x.IsVisibleEditGallery == 1))
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.Applications:
                    if (typed_results.Any(x => x.IsVisibleEditApplication == 1 || x.IsVisibleSummaryApplication == 1 || x.IsVisibleViewApplication == 1))
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.SpecialInformation:
                    if (typed_results.Any(x => x.IsVisibleViewSpecialField == 1 || x.IsVisibleSummarySpecialField == 1 || x.IsVisibleEditSpecialField == 1))
                    {
                        result = true;
                    }
                    break;
                default:
                    break;
            }


            return result;
        }

        /// <summary>
        /// Applies the same flag tests as IsItemTypeMap to one contract type fetched by ID, without
        /// the catalog filter. If no type has that ID, typed_results is null and every named
        /// section throws when its flags are read.
        /// </summary>
        public static bool IsItemTypeMapByContractTypeID(enmItemTypeMapping itemTypeMapping, long contractTypeID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities _context;
            if (contextOrConnectionString is TopContractsV01Entities)
                _context = (TopContractsV01Entities)contextOrConnectionString;
            else
                _context = new TopContractsV01Entities(getTestEnvName(contextOrConnectionString));

            bool result = false;
            ContractType typed_results = _context.ContractTypes.Where(cu => cu.ContractTypeID == contractTypeID).FirstOrDefault();
            
            switch (itemTypeMapping)
            {
                case enmItemTypeMapping.Summary:
                    if (typed_results.IsVisibleEditSummary == 1 || typed_results.IsVisibleViewSummary == 1)
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.Property:
                    if (typed_results.IsVisibleSummaryProperty == 1 || typed_results.IsVisibleEditProperty == 1 || typed_results.IsVisibleViewProperty == 1)
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.Events:
                    if (typed_results.IsVisibleViewEvent == 1 || typed_results.IsVisibleSummaryEvent == 1 || typed_results.IsVisibleEditEvent == 1)
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.Alerts:
                    if (typed_results.IsVisibleEditAlert == 1 || typed_results.IsVisibleSummaryAlert == 1 || typed_results.IsVisibleViewAlert == 1)
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.AuthorizedUsers:
                    if (typed_results.IsVisibleViewAuthorization == 1 || typed_results.IsVisibleSummaryAuthorization == 1 || typed_results.IsVisibleEditAuthorization == 1)
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.AttachedDocuments:
                    if (typed_results.IsVisibleEditDocument == 1 || typed_results.IsVisibleSummaryDocument == 1 || typed_results.IsVisibleViewDocument == 1)
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.Gallery:
                    if (typed_results.IsVisibleViewGallery == 1 || typed_results.IsVisibleSummaryGallery == 1 || typed_results.IsVisibleEditGallery == 1)
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.Applications:
                    if (typed_results.IsVisibleEditApplication == 1 || typed_results.IsVisibleSummaryApplication == 1 || typed_results.IsVisibleViewApplication == 1)
                    {
                        result = true;
                    }
                    break;
                case enmItemTypeMapping.SpecialInformation:
                    if (typed_results.IsVisibleViewSpecialField == 1 || typed_results.IsVisibleSummarySpecialField == 1 || typed_results.IsVisibleEditSpecialField == 1)
                    {
                        result = true;
                    }
                    break;
                default:
                    break;
            }


            return result;
        }


        /// <summary>
        /// Reverses each maximal run of characters with code points 1488 to 1514 (U+05D0 to U+05EA,
        /// the Hebrew letters) and leaves every other character, and the order of the runs, in
        /// place. For example, with H1 and H2 in range, "1H1H2 x" becomes "1H2H1 x". Null and empty
        /// input is returned as given.
        /// </summary>
        public static string FlipRTLCharAndUnify(string text)
        {
            char[] chars = null;
            string result = "";
            string reverse = "";
            if (text != null && text.Length > 0)
            {
                chars = text.ToCharArray();
                // A string with no character in range skips the rebuild, and the original instance
                // is returned.
                if (chars.Any(ch => (int)ch >= 1488 && (int)ch <= 1514))
                {
                    foreach (char x in chars)
                    {
                        if ((int)x >= 1488 && (int)x <= 1514)
                        {
                            // Prepending each letter builds the current run in reverse order.
                            reverse = x + reverse;
                        }
                        else
                        {
                            // Any other character, including spaces and digits, ends the run, so
                            // each word is reversed on its own and the word order is kept.
                            if (reverse.Length > 0)
                            {
                                result = result + reverse;
                                reverse = "";
                            }
                            result = result + x;
                        }
                    }
                    // Flushes a run that reaches the end of the string, which the loop alone would
                    // drop.
                    if (reverse.Length > 0)
                    {
                        result = result + reverse;
                    }
                    return result;
                }
                else
                    return text;
            }
            else
                return text;

        }

    }

    /// <summary>
    /// Selects the section whose visibility flags IsItemTypeMap and IsItemTypeMapByContractTypeID
    /// test. Values start at 1, so a default value of 0 names no member, falls to the default case
    /// and yields false.
    /// </summary>
    public enum enmItemTypeMapping
    {
        Summary = 1,
        Property = 2,
        Events = 3,
        Alerts = 4,
        AuthorizedUsers = 5,
        AttachedDocuments = 6,
        Gallery = 7,
        Applications = 8,
        SpecialInformation = 9
    }

    /// <summary>
    /// Values start at 1, so the default value 0 matches no member.
    /// </summary>
    public enum enmAuthUserMapping
    {
        OnlyMe = 1,
        AllAuthUsersCurrentItem = 2,
        AllUsersSystem = 3
    }

    /// <summary>
    /// Values start at 1, so the default value 0 matches no member.
    /// </summary>
    public enum enmLinkType
    {
        ChildItem = 1,
        RelatedItem = 2
    }

    /// <summary>
    /// Values start at 1, so the default value 0 matches no member.
    /// </summary>
    public enum enumMSOfficeFileType
    {
        Excel = 1,
        Doc = 2
    }

    /// <summary>
    /// Values start at 1, so the default value 0 matches no member.
    /// </summary>
    public enum enumMSOfficeTemplateType
    {
        Paged = 1,
        Table = 2
    }

}
