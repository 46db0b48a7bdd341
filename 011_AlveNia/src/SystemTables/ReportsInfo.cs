/*
 * Maps report rows (ReprotsInfo entities) to and from a flat object that stores ReportID as a Guid
 * string. Reading goes through initDataFields: the Guid overload queries the row, and the entity
 * overload copies its fields and builds UserName. CreateNew inserts a row, Update copies a passed
 * item onto the stored row, and Save copies this instance; each opens its own default context. A
 * further constructor and getListFromDto build instances from DTOs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using BelneVio;
using CyleFen;

namespace AlveNia.SystemTables
{
    public class ReportsInfo : SysTableEntryBaseOfBase
    {
        public string ReportID { get; set; }
        public int? UserId { get; set; }
        public byte Type { get; set; }
        public string Name { get; set; }
        public string Data { get; set; }
        public DateTime UpdateDate { get; set; }
        public int? UpdateUserID { get; set; }
        public bool? Shared { get; set; }
        public bool? Locked { get; set; }
        public bool? ExternalReport { get; set; }
        public Guid OrganizationIdentifier { get; set; }
        public string UserName { get; internal set; }

        public ReportsInfo() {}

        /// <summary>
        /// Fills the fields from an entity that is already loaded; a null entity leaves every field
        /// at its default.
        /// </summary>
        public ReportsInfo(ReprotsInfo efReportInfo, object contextOrConnectionString = null)
        {
            initDataFields(efReportInfo, contextOrConnectionString);
        }

        /// <summary>
        /// Inserts a row under a freshly generated ReportID and ignores Item.ReportID. The creator
        /// becomes both UserId and UpdateUserID, UpdateDate is the current local time, and Shared,
        /// Locked and ExternalReport start false.
        /// </summary>
        public void CreateNew(ReportsInfo Item)
        {
            using (TopContractsV01Entities ent = new TopContractsV01Entities())
            {
                ReprotsInfo repI = new ReprotsInfo()
                {
                    ReportID = Guid.NewGuid(),
                    Type = Item.Type,
                    Name = Item.Name,
                    UpdateUserID = Item.UserId,
                    UserId = Item.UserId,
                    Data = Item.Data,
                    UpdateDate = DateTime.Now,
                    OrganizationIdentifier = Item.OrganizationIdentifier,
                    Shared = false,
                    Locked = false,
                    ExternalReport = false,
                };
                ent.ReprotsInfoes.Add(repI);
                ent.SaveChanges();
            }
        }

        /// <summary>
        /// Finds the row by Item.ReportID read as a Guid and overwrites its fields with Item's
        /// values, stamping UpdateDate with the current time. When no row matches, nothing changes
        /// and SaveChanges has nothing to write.
        /// </summary>
        public void Update(ReportsInfo Item)
        {
            using (TopContractsV01Entities ent = new TopContractsV01Entities())
            {
                // SingleOrDefault throws if more than one row has this ID.
                ReprotsInfo repI = ent.ReprotsInfoes.Where(rep => rep.ReportID == new Guid(Item.ReportID)).SingleOrDefault();
                if (repI != null)
                {
                    repI.Type = Item.Type;
                    repI.Name = Item.Name;
                    repI.UpdateUserID = Item.UpdateUserID;
                    repI.UserId = Item.UserId;
                    repI.Data = Item.Data;
                    repI.UpdateDate = DateTime.Now;
                    repI.Shared = Item.Shared;
                    repI.Locked = Item.Locked;
                    repI.ExternalReport = Item.ExternalReport;
                    repI.OrganizationIdentifier = Item.OrganizationIdentifier;
                }
                ent.SaveChanges();
            }
        }

        /// <summary>
        /// Works like Update but takes the values from this instance and keeps its own UpdateDate,
        /// so an instance that is loaded and saved unchanged keeps its date.
        /// </summary>
        public void Save()
        {
            using (TopContractsV01Entities ent = new TopContractsV01Entities())
            {
                ReprotsInfo repI = ent.ReprotsInfoes.Where(rep => rep.ReportID == new Guid(this.ReportID)).SingleOrDefault();
                if (repI != null)
                {
                    repI.Type = this.Type;
                    repI.Name = this.Name;
                    repI.UpdateUserID = this.UpdateUserID;
                    repI.UserId = this.UserId;
                    repI.Data = this.Data;
                    repI.UpdateDate = this.UpdateDate;
                    repI.Shared = this.Shared;
                    repI.Locked = this.Locked;
                    repI.ExternalReport = this.ExternalReport;
                    repI.OrganizationIdentifier = this.OrganizationIdentifier;
                }
                ent.SaveChanges();
            }
        }
        
        /// <summary>
        /// Uses the passed object as the context when it is one, and otherwise creates a context
        /// from the environment name. The matching row, or null, is handed to the entity overload
        /// together with that same context.
        /// </summary>
        private void initDataFields(Guid ReportID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities ent = contextOrConnectionString is TopContractsV01Entities ? ((TopContractsV01Entities)contextOrConnectionString) : (new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
            var repI = ent.ReprotsInfoes.Where(ri => ri.ReportID == ReportID).SingleOrDefault();
            initDataFields(repI, ent);
        }

        private void initDataFields(ReprotsInfo efReportInfo, object contextOrConnectionString = null)
        {
            if (efReportInfo != null)
            {
                this.Data = efReportInfo.Data;
                this.ExternalReport = efReportInfo.ExternalReport;
                this.Locked = efReportInfo.Locked;
                this.Name = efReportInfo.Name;
                // The Guid becomes its default string form, 32 hex digits in hyphenated groups,
                // which Update and Save turn back into a Guid.
                this.ReportID = efReportInfo.ReportID.ToString();
                this.Shared = efReportInfo.Shared;
                this.Type = efReportInfo.Type;
                this.UpdateDate = efReportInfo.UpdateDate;
                this.UpdateUserID = (int?)(efReportInfo.UpdateUserID);
                this.UserId = (int?)(efReportInfo.UserId);
                this.OrganizationIdentifier = efReportInfo.OrganizationIdentifier;
                // UserName joins the first and last names with one space; with no linked user it
                // is null.
                if (efReportInfo.User != null)
                    this.UserName = efReportInfo.User.FirstName + " " + efReportInfo.User.LastName;
                else
                    this.UserName = null;
            }
        }

        /// <summary>
        /// Returns an instance even when no row has the ID. In that case its fields stay at their
        /// defaults and ReportID is null.
        /// </summary>
        public static ReportsInfo GetReportInfoByGUID(Guid ReportID, object contextOrConnectionString = null)
        {
            ReportsInfo returnedObj = new ReportsInfo();
            returnedObj.initDataFields(ReportID, contextOrConnectionString);
            return returnedObj;
        }

        /// <summary>
        /// True when at least one row has the ID, counted through the passed context or a new one
        /// built as in initDataFields.
        /// </summary>
        public static bool ReportInfoExists(Guid ReportID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities ent = contextOrConnectionString is TopContractsV01Entities ? ((TopContractsV01Entities)contextOrConnectionString) : (new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
            return (ent.ReprotsInfoes.Count(u => u.ReportID == ReportID) > 0);
        }
        
        /// <summary>
        /// Builds the instance from a system-table DTO through the base constructor. When the DTO
        /// is not a ReportsInfoDto only the base part is filled, and UserName is never set here.
        /// </summary>
        public ReportsInfo(SysTableEntryBaseOfBaseDto sysTableEntryDto)
            : base(sysTableEntryDto)
        {
            var repDto = sysTableEntryDto as ReportsInfoDto;
            if (repDto != null)
            {
                this.Data = repDto.Data;
                this.ExternalReport = repDto.ExternalReport;
                this.Locked = repDto.Locked;
                this.Name = repDto.Name;
                this.ReportID = repDto.ReportID.ToString();
                this.Shared = repDto.Shared;
                this.Type = repDto.Type;
                this.UpdateDate = repDto.UpdateDate;
                this.UpdateUserID = repDto.UpdateUserID;
                this.UserId = repDto.UserId;
                this.OrganizationIdentifier = repDto.OrganizationIdentifier;
            }
        }
        
        /// <summary>
        /// Converts each DTO, in order, into a ReportsInfo typed as the base class; a null list
        /// yields an empty list.
        /// </summary>
        public static List<SysTableEntryBaseOfBase> getListFromDto(List<ReportsInfoDto> list)
        {
            List<SysTableEntryBaseOfBase> ret = new List<SysTableEntryBaseOfBase>();
            if (list != null)
            {
                foreach (var item in list)
                {
                    var di = new ReportsInfo(item);
                    ret.Add(di);
                }
            }
            return ret;
        }
    }
}
