/*
 * Converts a Unit system-table entry, and recursively all its child units, into a serializable
 * tree. Each node gets its level, parent ID, child units, basic user data, and a name and
 * description taken from its entry texts. The static helper runs the base-level batch routine only
 * over the top-level list before building each tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Core;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Migrations;
using System.Data.SqlClient;
using System.Data;

using AlveNia;
using System.Resources;
using AlveNia.SystemTables;
using BelneVio;
using System.Data.Entity.Validation;
using ValriBex;
using System.Net.Mail;

namespace AlveNia
{
    [Serializable]
    public class UnitDto : SysTableEntryBaseDto
    {
        public byte UnitLevel { get; set; }

        public int? ParentUnitID { get; set; }

        /// <summary>
        /// Null when the source unit has no children, including when its child list is empty.
        /// </summary>
        public List<UnitDto> Units { get; set; }
        /// <summary>
        /// Null only when the source's user list is null. An empty source list gives an empty list.
        /// </summary>
        public List<UserDto> Users { get; set; }

        public string UnitName { get; internal set; }
        public string UnitDescription { get; internal set; }

        public UnitDto() { }

        /// <summary>
        /// The base constructor runs first and fills EntryTexts. The name and description below
        /// depend on it.
        /// </summary>
        public UnitDto(SysTableEntryBase baseEntry)
            : base(baseEntry)
        {
            if (baseEntry is SystemTables.Unit)
            {
                SystemTables.Unit unit = (SystemTables.Unit)baseEntry;
                this.UnitLevel = unit.UnitLevel;
                this.ParentUnitID = unit.ParentUnitID;

                if (unit.Units != null)
                {
                    foreach (SystemTables.Unit sUnit in unit.Units)
                    {
                        if (this.Units == null)
                        {
                            this.Units = new List<UnitDto>();
                        }
                        // Recursion: each child passes through this same constructor, base call
                        // included, so the whole subtree below it is converted.
                        this.Units.Add(new UnitDto(sUnit));
                    }
                }

                //Name and description

                if (this.EntryTexts != null && this.EntryTexts.Count == 1)
                {
                    this.UnitName = this.EntryTexts[0].DescShort;
                    this.UnitDescription = this.EntryTexts[0].DescLong;
                }

                //Users

                if (unit.Users != null)
                {
                    if (this.Users == null)
                    {
                        this.Users = new List<UserDto>();
                    }

                    // Each user is converted by InitBaseUserData on a fresh UserDto, with no
                    // context or connection string passed.
                    foreach (SystemTables.User u in unit.Users)
                    {
                        UserDto ud = new UserDto();
                        ud.InitBaseUserData(u);

                        this.Users.Add(ud);
                    }
                }
            }
        }

        #region Static functions

        /// <summary>
        /// Child units reached through the recursion are not in this batch list. Only the top-level
        /// units go through the batch routine.
        /// </summary>
        public static List<UnitDto> CreateListFromUnits(List<SystemTables.Unit> list)
        {
            List<SysTableEntryBaseOfBase> baseList = list.Cast<SysTableEntryBaseOfBase>().ToList();

            //Get the entry texts in one go, to save DB calls
            SysTableEntryBaseDto.CreateListFromSysTableEntryBase(baseList);

            List<UnitDto> returnList = new List<UnitDto>();

            foreach (SystemTables.Unit unit in list)
            {
                UnitDto baseObj = new UnitDto(unit);
                returnList.Add(baseObj);
            }

            return returnList;
        }

        #endregion Static functions
    }
}
