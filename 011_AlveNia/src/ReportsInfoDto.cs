/*
 * Turns a ReportsInfo entry into a transfer object for a saved report. Unlike the other DTOs here
 * it derives from SysTableEntryBaseOfBaseDto and takes a SysTableEntryBaseOfBase, so its list
 * helper also calls that class's CreateListFromSysTableEntryBase. The report fields, including the
 * user name, are copied only when the entry is a ReportsInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AlveNia.SystemTables;
using BelneVio;

namespace AlveNia
{
    public class ReportsInfoDto : SysTableEntryBaseOfBaseDto
    {
        #region properties
        public string ReportID { get; set; }

        public int? UserId { get; set; }

        public byte Type { get; set; }

        public string Name { get; set; }

        public string Data { get; set; }

        /// <summary>
        /// UpdateDate is not nullable, so a DTO built from an entry that is not a ReportsInfo keeps
        /// DateTime.MinValue.
        /// </summary>
        public DateTime UpdateDate { get; set; }

        public int? UpdateUserID { get; set; }

        public bool? Shared { get; set; }

        public bool? Locked { get; set; }

        public bool? ExternalReport { get; set; }

        public Guid OrganizationIdentifier { get; set; }

        /// <summary>
        /// Settable only inside this assembly; filled from the entry by the constructor.
        /// </summary>
        public string UserName { get; internal set; }
        #endregion properties

        #region constructors
        public ReportsInfoDto()
        {
        }

        public ReportsInfoDto(SysTableEntryBaseOfBase baseEntry)
            : base(baseEntry)
        {
            if (baseEntry is ReportsInfo)
            {
                ReportsInfo entry = (ReportsInfo)baseEntry;

                // ReportID is turned into a string with ToString, so the DTO holds the text form
                // of whatever type the entry uses.
                this.ReportID = entry.ReportID.ToString();
                this.Data = entry.Data;
                this.ExternalReport = entry.ExternalReport;
                this.Locked = entry.Locked;
                this.Name = entry.Name;
                this.Shared = entry.Shared;
                this.Type = entry.Type;
                this.UpdateDate = entry.UpdateDate;
                this.UpdateUserID = entry.UpdateUserID;
                this.UserId = entry.UserId;
                this.UserName = entry.UserName;
                this.OrganizationIdentifier = entry.OrganizationIdentifier;
            }
        }

        /// <summary>
        /// Produces one ReportsInfoDto per entry, keeping input order; a null list throws from
        /// Cast.
        /// </summary>
        public static List<ReportsInfoDto> CreateListFromReportsInfoes(List<ReportsInfo> list)
        {
            var BaseList = list.Cast<SysTableEntryBaseOfBase>().ToList();
            SysTableEntryBaseOfBaseDto.CreateListFromSysTableEntryBase(BaseList);

            var resList = new List<ReportsInfoDto>();
            ReportsInfoDto entry;
            foreach (ReportsInfo entryOrg in list)
            {
                entry = new ReportsInfoDto(entryOrg);
                resList.Add(entry);
            }
            return resList;
        }
        #endregion constructors
    }
}
