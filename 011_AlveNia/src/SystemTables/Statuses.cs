/*
 * Builds Statuses lists from the Statuses rows of a TopContractsV01Entities context, copying each
 * row's fields and per-culture texts into Status objects. Both Get overloads pick a context the
 * same way, build each Status the same way, and finish by passing their options to FilterData. The
 * second overload first keeps only statuses mapped to all categories or to the given category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;

namespace AlveNia.SystemTables
{
    public class Statuses : SysTableFull<Status>
    {
        /// <summary>
        /// Loads every status row into memory with ToList before projecting, then filters with the
        /// given options; no category restriction applies.
        /// </summary>
        public static Statuses Get(bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
        {
            Statuses s = new Statuses() { Entries = new List<Status>() };
            TopContractsV01Entities ctx;

            // A context passed in is reused; anything else, null included, goes to
            // Utilities.getTestEnvName to build a new context.
            if (contextOrConnectionString != null && contextOrConnectionString is TopContractsV01Entities)
                ctx = (TopContractsV01Entities)contextOrConnectionString;
            else
                ctx = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));


            // Texts are keyed by CultureId with surrounding spaces trimmed, and rows whose
            // language is locked are ordered first; two rows of one status whose trimmed
            // CultureIds match make ToDictionary throw.
            s.Entries.AddRange(
                ctx.Statuses.ToList().Select(ctp => new Status()
                {
                    DisplayOrder = ctp.DisplayOrder,
                    ExternalID = ctp.ExternalID,
                    IsMappedToAll = ctp.IsMappedToAll,
                    ID = ctp.StatusID,
                    Inactive = ctp.Inactive,
                    Locked = ctp.Locked,
                    OrganizationIdentifier = ctp.OrganizationIdentifier,
                    EntryTexts = ctp.StatusesLNGs.OrderByDescending(lngent => lngent.Language.Locked).ToDictionary(k => k.CultureId.Trim(), e => new SysTableEntryText()
                    {
                        DescLong = e.DescLong,
                        DescShort = e.DescShort
                    })
                }));

            s.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);

            return s;
        }

        /// <summary>
        /// The Where runs before ToList, so only statuses with IsMappedToAll true or with a
        /// StatusesCategoryMaps row whose CategoryID equals rootEntityTypeID are loaded and
        /// projected.
        /// </summary>
        public static Statuses Get(long rootEntityTypeID, bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
        {
            Statuses s = new Statuses() { Entries = new List<Status>() };
            TopContractsV01Entities ctx;

            if (contextOrConnectionString != null && contextOrConnectionString is TopContractsV01Entities)
                ctx = (TopContractsV01Entities)contextOrConnectionString;
            else
                ctx = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            s.Entries.AddRange(
                ctx.Statuses.Where(x => x.IsMappedToAll == true || x.StatusesCategoryMaps.Any(z => z.CategoryID == rootEntityTypeID)).ToList().Select(ctp => new Status()
                {
                    DisplayOrder = ctp.DisplayOrder,
                    ExternalID = ctp.ExternalID,
                    IsMappedToAll = ctp.IsMappedToAll,
                    ID = ctp.StatusID,
                    Inactive = ctp.Inactive,
                    Locked = ctp.Locked,
                    OrganizationIdentifier = ctp.OrganizationIdentifier,
                    EntryTexts = ctp.StatusesLNGs.OrderByDescending(lngent => lngent.Language.Locked).ToDictionary(k => k.CultureId.Trim(), e => new SysTableEntryText()
                    {
                        DescLong = e.DescLong,
                        DescShort = e.DescShort
                    })
                }));

            s.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);

            return s;
        }

    }
}
