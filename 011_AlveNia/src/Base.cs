/*
 * Builds organization-unit trees and user lists from a data context, and turns incoming unit DTO
 * trees back into flat entry lists. A Unit built from a database row loads its own child units by
 * matching ParentUnitID against its ID, recursing into each child, and then loads the unit's
 * non-robot users. Units.Get builds a Unit for every organization row, while Organization starts
 * only from rows without a parent. Every loader takes either an existing context or a value handed
 * to Utilities.getTestEnvName to open a new one. GetListFromDto walks DTO trees depth-first and
 * passes a deleted flag down to descendants.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlveNia
{
    namespace SystemTables
    {
        /// <summary>
        /// An organization unit entry that adds a level, an optional parent ID, child units and
        /// member users to the base system table entry.
        /// </summary>
        public class Unit : BelneVio.SysTableEntryBase
        {

            private string[] unitMapName;
            private int[] unitMapID;
            /// <summary>
            /// Set to 1 by the database constructor and raised by one in setUnits when this unit
            /// has at least one child row.
            /// </summary>
            private byte iterationLevel;

            public byte UnitLevel { get; set; }
            /// <summary>
            /// A null value marks a root unit; Organization builds its trees only from such rows.
            /// </summary>
            public int? ParentUnitID { get; set; }
            /// <summary>
            /// Stays null when the unit has no children, because setUnits creates the list only
            /// inside its loop, so callers must null-check it. Users, by contrast, is never null
            /// after database construction.
            /// </summary>
            public List<Unit> Units { get; set; }
            public List<User> Users { get; set; }

            public Unit()
            {
            }

            /// <summary>
            /// The base constructor copies the shared fields. Level and parent are copied only when
            /// the DTO really is a UnitDto; otherwise they keep 0 and null. Child DTOs are not
            /// visited here, since FlattenUnitTree handles them.
            /// </summary>
            public Unit(BelneVio.SysTableEntryBaseDto sysTableEntryDto) : base(sysTableEntryDto)
            {
                if (sysTableEntryDto is UnitDto)
                {
                    UnitLevel = (sysTableEntryDto as UnitDto).UnitLevel;
                    ParentUnitID = (sysTableEntryDto as UnitDto).ParentUnitID;
                }
            }

            /// <summary>
            /// Copies the row's shared fields and texts, then builds the whole subtree below it and
            /// its users. The same context and culture are threaded through every recursive call.
            /// </summary>
            public Unit(ref CyleFen.TopContractsV01Entities context, CyleFen.Organization efOrganization, ref string CultureIdentifier)
            {
                this.DisplayOrder = efOrganization.DisplayOrder;
                this.ExternalID = efOrganization.ExternalID;
                this.ID = efOrganization.UnitID;
                this.Inactive = efOrganization.Inactive;
                this.Locked = efOrganization.Locked;
                // Sorts rows whose language is locked first, then keys each text by its trimmed
                // culture ID. ToDictionary throws if two rows trim to the same culture ID.
                this.EntryTexts = efOrganization.OrganizationLNGs
                                                .OrderByDescending(lngent => lngent.Language.Locked)
                                                .ToDictionary(k => k.CultureId.Trim(), e => new BelneVio.SysTableEntryText()
                                                {
                                                    DescLong = e.DescLong,
                                                    DescShort = e.DescShort
                                                });
                this.OrganizationIdentifier = efOrganization.OrganizationIdentifier;
                this.UnitLevel = efOrganization.UnitLevel;
                this.ParentUnitID = ((efOrganization.ParentUnitID == null) ? (int?)null : (int?)efOrganization.ParentUnitID);

                iterationLevel = 1;
                // Children are built before users, so the entire subtree, with its own queries per
                // unit, is loaded before this unit's users are read.
                setUnits(ref context, efOrganization, ref CultureIdentifier);
                setUsers(ref context, efOrganization, ref CultureIdentifier);
            }

            private void setUnits(ref CyleFen.TopContractsV01Entities context, CyleFen.Organization efOrganization, ref string CultureIdentifier)
            {
                
                // When no row names this unit as parent, Units stays null and iterationLevel stays
                // 1.
                if (context.Organizations.Any(org => org.ParentUnitID == this.ID))
                {
                    foreach (CyleFen.Organization ctp in context.Organizations.Where(org => org.ParentUnitID == this.ID))
                    {
                        if (this.Units == null)
                        {
                            this.Units = new List<Unit>();
                        }

                        // Recursion follows ParentUnitID links, so these links must form a tree. A
                        // unit that is its own ancestor would recurse without end.
                        var unit = new Unit(ref context, ctp, ref CultureIdentifier);
                        // Each child is narrowed to the requested culture as soon as its own
                        // subtree is built. A root unit is narrowed later by its caller
                        // (Organization), if at all.
                        if (CultureIdentifier != null)
                        {
                            unit.FilterData(CultureIdentifier);
                        }
                        this.Units.Add(unit);
                    }
                    iterationLevel += 1;
                }
            }

            private void setUsers(ref CyleFen.TopContractsV01Entities context, CyleFen.Organization efOrganization,  ref string CultureIdentifier)
            {
                if (this.Users == null)
                {
                    this.Users = new List<User>();
                }
                
                // Keeps users whose IsRobot is false or null, so only rows explicitly marked true
                // are dropped. The remaining users are those of this unit, ordered by first name.
                foreach (CyleFen.User ctp in context.Users
                                                         .Where(x => x.IsRobot == false || x.IsRobot == null)
                                                         .Where(p => p.UnitID == this.ID)
                                                         .OrderBy(l => l.FirstName))
                {
                    this.Users.Add(new User(ctp, null));
                }
            }

            /// <summary>
            /// Produces a pre-order list in which each unit comes before its descendants. Example:
            /// roots A and C, with B under A and D under B, give A, B, D, C. The top level starts
            /// as not deleted.
            /// </summary>
            public static List<BelneVio.SysTableEntryBaseOfBase> GetListFromDto(List<UnitDto> list, object contextOrConnectionString = null)
            {
                List<BelneVio.SysTableEntryBaseOfBase> resultList = new List<BelneVio.SysTableEntryBaseOfBase>();

                FlattenUnitTree(list, resultList, false, contextOrConnectionString);

                return resultList;
            }

            private static void FlattenUnitTree(List<UnitDto> dataList, List<BelneVio.SysTableEntryBaseOfBase> targetList, bool parentDeleted, object contextOrConnectionString = null)
            {
                foreach (UnitDto singleEntry in dataList)
                {
                    // The flag is only ever set, never cleared. Because the recursion passes
                    // singleEntry.Deleted, a deleted A marks B and D deleted even if their DTOs
                    // said otherwise.
                    if (parentDeleted)
                    {
                        singleEntry.Deleted = parentDeleted;
                    }

                    // New entries get the full language list even when they already had one, and
                    // so do entries without a list. Languages.Get is queried once for each such
                    // entry.
                    if (singleEntry.New || singleEntry.Languages == null)
                    {
                        Languages LanguagesList = AlveNia.Languages.Get(null, contextOrConnectionString);
                        singleEntry.Languages = new List<string>();
                        singleEntry.Languages.AddRange(LanguagesList.Entries.Select(entry => entry.CultureId));
                    }

                    // Added before its children are visited, which gives the pre-order shown
                    // above.
                    targetList.Add(new Unit(singleEntry));

                    if (singleEntry.Units != null && singleEntry.Units.Count > 0)
                    {
                        FlattenUnitTree(singleEntry.Units, targetList, singleEntry.Deleted, contextOrConnectionString);
                    }
                }
            }
        }

        public class Units : BelneVio.SysTableFull<Unit>
        {
            /// <summary>
            /// Builds a Unit with its full subtree for every organization row, so a non-root unit
            /// appears both as its own entry and nested under its parent. ToList reads all rows
            /// first, so the nested queries each Unit issues do not run while this result is still
            /// open.
            /// </summary>
            public static Units Get(bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
            {
                Units units = new Units();
                units.Entries = new List<Unit>();

                // Reuses a context passed in; any other value, including null, is handed to
                // Utilities.getTestEnvName to open a new one.
                CyleFen.TopContractsV01Entities context = (contextOrConnectionString is CyleFen.TopContractsV01Entities ?
                                                                        (CyleFen.TopContractsV01Entities)contextOrConnectionString
                                                                            :
                                                                        new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
                
                units.Entries.AddRange(context.Organizations.ToList().Select(ctp => new Unit(ref context, ctp, ref CultureIdentifier)));

                units.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);

                return units;
            }

            /// <summary>
            /// Declared with new rather than override, so only calls made through a Units-typed
            /// reference, as in Get, reach this version.
            /// </summary>
            protected new void FilterData(bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null)
            {
                base.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);

                foreach (AlveNia.SystemTables.Unit unit in Entries)
                {
                }
            }
        }

        /// <summary>
        /// Holds only the root units, each carrying its whole subtree, so every unit appears once
        /// in the tree.
        /// </summary>
        public class Organization : BelneVio.SysTableFull<Unit>
        {
            public Organization(bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
            {
                CyleFen.TopContractsV01Entities context = (contextOrConnectionString is CyleFen.TopContractsV01Entities 
                                                                        ?
                                                                        (CyleFen.TopContractsV01Entities)contextOrConnectionString
                                                                            :
                                                                        new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));

                // When no root rows exist, Entries is never created and stays null.
                if (context.Organizations.Any(org => org.ParentUnitID == null))
                {
                    foreach (CyleFen.Organization ctp in context.Organizations.Where(org => org.ParentUnitID == null))
                    {
                        if (this.Entries == null)
                        {
                            this.Entries = new List<Unit>();
                        }

                        this.Entries.Add(new Unit(ref context, ctp, ref CultureIdentifier));
                    }

                    // The root list is filtered only when a culture is given, and then always with
                    // inactive entries kept and display order used. Children were already filtered
                    // in setUnits.
                    if (CultureIdentifier != null)
                    {
                        base.FilterData(true, true, IncludeAllLanguages, CultureIdentifier);
                    }
                }
            }
        }

        public class Users : BelneVio.SysTableUnique<User>
        {
            /// <summary>
            /// Unlike setUsers, no robot filter is applied, so every user row is returned, ordered
            /// by first name.
            /// </summary>
            public static Users Get(string ForcedLanguageIdentifier = null, object contextOrConnectionString = null)
            {
                Users users = new Users();
                users.Entries = new List<User>();

                CyleFen.TopContractsV01Entities context = (contextOrConnectionString is CyleFen.TopContractsV01Entities ?
                                                                        (CyleFen.TopContractsV01Entities)contextOrConnectionString
                                                                            :
                                                                        new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
                
                users.Entries.AddRange(context.Users
                                              .OrderBy(u => u.FirstName)
                                              .ToList()
                                              .Select(ctp => new User(ctp, ForcedLanguageIdentifier)));

                return users;
            }

            /// <summary>
            /// Returns users whose ID is in the list, in whatever order the store yields, since no
            /// ordering is applied. An empty list gives no users.
            /// </summary>
            public static Users GetMultipleUsersByID(List<long> UserIDs, string ForcedLanguageIdentifier = null, object contextOrConnectionString = null)
            {
                Users users = new Users();
                users.Entries = new List<User>();

                CyleFen.TopContractsV01Entities context = (contextOrConnectionString is CyleFen.TopContractsV01Entities ?
                                                                        (CyleFen.TopContractsV01Entities)contextOrConnectionString
                                                                            :
                                                                        new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
                
                users.Entries.AddRange(context.Users
                                              .Where(us => UserIDs.Contains(us.UserID))
                                              .ToList()
                                              .Select(ctp => new User(ctp, ForcedLanguageIdentifier)));

                return users;
            }

            /// <summary>
            /// Matches on AccessIdentifier. IDs that match no row are skipped silently.
            /// </summary>
            public static Users GetMultipleUsersByAccessIdentifier(List<string> UserAccessIdentifiers, string ForcedLanguageIdentifier = null, object contextOrConnectionString = null)
            {
                Users users = new Users();
                users.Entries = new List<User>();

                CyleFen.TopContractsV01Entities context = (contextOrConnectionString is CyleFen.TopContractsV01Entities ?
                                                                        (CyleFen.TopContractsV01Entities)contextOrConnectionString
                                                                            :
                                                                        new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));

                users.Entries.AddRange(context.Users
                                              .Where(us => UserAccessIdentifiers.Contains(us.AccessIdentifier))
                                              .ToList()
                                              .Select(ctp => new User(ctp, ForcedLanguageIdentifier)));

                return users;
            }

            /// <summary>
            /// Includes robot users, unlike the per-unit lists built by setUsers, and applies no
            /// ordering.
            /// </summary>
            public static Users GetUsersByUnitID(long UnitID, string ForcedLanguageIdentifier = null, object contextOrConnectionString = null)
            {
                Users users = new Users();
                users.Entries = new List<User>();

                CyleFen.TopContractsV01Entities context = (contextOrConnectionString is CyleFen.TopContractsV01Entities ?
                                                                        (CyleFen.TopContractsV01Entities)contextOrConnectionString
                                                                            :
                                                                        new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
                
                users.Entries.AddRange(context.Users
                                              .Where(us => us.UnitID == UnitID)
                                              .ToList()
                                              .Select(ctp => new User(ctp, ForcedLanguageIdentifier)));

                return users;
            }

            /// <summary>
            /// Same as GetUsersByUnitID but for a set of units. Each matching user appears once
            /// even if its unit is listed twice.
            /// </summary>
            public static Users GetUsersOfMultipleUnits(List<long> UnitIDs, string ForcedLanguageIdentifier = null, object contextOrConnectionString = null)
            {
                Users users = new Users();
                users.Entries = new List<User>();

                CyleFen.TopContractsV01Entities context = (contextOrConnectionString is CyleFen.TopContractsV01Entities ?
                                                                        (CyleFen.TopContractsV01Entities)contextOrConnectionString
                                                                            :
                                                                        new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
                
                users.Entries.AddRange(context.Users
                                              .Where(us => UnitIDs.Contains(us.UnitID))
                                              .ToList()
                                              .Select(ctp => new User(ctp, ForcedLanguageIdentifier)));

                return users;
            }
        }
    }
}
