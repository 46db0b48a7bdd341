/*
 * Turns dashboard DTOs, or values given at creation, into dashboard table entries. GetListFromDto
 * passes each DTO through the DTO constructor. That constructor copies fields only when the item
 * is a DashboardDtos, and it converts the nested element DTOs through
 * DashboardElement.GetListFromDto. The other constructor fills a new dashboard with defaults and
 * records the creator as its owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;

namespace AlveNia.DasboardTables
{
    public partial class DashboardC : SysTableEntryBaseWithCommonFields
    {
        public string Name { get; set; }
        public string Description { get; set; }

        public long UserId { get; set; }
        public long UpdateUserId { get; set; }

        public DateTime UpdateDate { get; set; }

        public DashboardElements DashboardElement { get; set; }

        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<DashboardDtos> list)
        {
            var e = new List<SysTableEntryBaseOfBase>();
            // A null input gives back an empty list, not null, so callers can enumerate the result
            // without a check.
            if (list != null)
            {
                foreach (var item in list)
                {
                    var c = new DashboardC(item);
                    e.Add(c);
                }
            }

            return e;
        }

        public DashboardC()
        {
        }

        public DashboardC(SysTableEntryBaseWithCommonFieldsDto item)
            : base(item)
        {
            // The element container is created before the type test, so an item that is not a
            // DashboardDtos still yields a non-null DashboardElement while nothing else is copied.
            DashboardElement = new DashboardElements();

            if (item is DashboardDtos)
            {
                var x = item as DashboardDtos;

                Name = x.Name;
                Description = x.Description;

                var list = AlveNia.DasboardTables.DashboardElement.GetListFromDto(x.DashboardElement);

                this.DashboardElement.Entries = new List<DashboardElement>();
                // Cast is lazy, so AddRange throws InvalidCastException if any converted entry is
                // not a DashboardElement.
                this.DashboardElement.Entries.AddRange(list.ToList().Cast<DashboardElement>());

                ID = x.ID;

                UserId = x.UserId;

                UpdateDate = x.UpdateDate;
                UpdateUserId = x.UpdateUserId;
            }
        }
        public DashboardC(Guid OrganizationIdentifier, string name,
                            long userIdCreator, string CultureIdentifier,
                                    string description)
        {
            Name = name;
            Description = description;
            this.OrganizationIdentifier = OrganizationIdentifier;
            UserId = userIdCreator;
            // DateTime.Now records local time, not UTC.
            UpdateDate = DateTime.Now;
            Locked = false;
            Inactive = false;
            ExternalID = null;
            DisplayOrder = 1;
            // On creation the creator is both owner and last updater, and UpdateDate is the
            // creation time.
            UpdateUserId = userIdCreator;
        }
    }
}
