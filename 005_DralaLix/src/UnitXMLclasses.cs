/*
 * Holds the organization table as a tree of Unit records built from UnitDto objects, with methods
 * to turn units back into DTOs and to create new or test units. Each Unit copies its name and
 * description into the short and long descriptions and recurses into child units. The whole
 * hierarchy is therefore built in one constructor call.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BelneVio;
using AlveNia;
using YAXLib;

namespace DralaLix
{
    #region Organization

    [Serializable]
    [XmlRoot("Organization")]
    public class Organization : SystemTableBase
    {
        /// <summary>
        /// A null records argument leaves Records empty, and each DTO is converted with the
        /// recursive Unit constructor.
        /// </summary>
        public Organization(string CultureIdentifier, List<UnitDto> records = null) : base(CultureIdentifier)
        {
            Records = new List<Unit>();
            if (records != null)
            {
                foreach (UnitDto rec in records)
                {
                    Records.Add(new Unit(rec));
                }
            }
        }
        public List<Unit> Records;
        public Organization()
        {
            Records = new List<Unit>();
        }
        /// <summary>
        /// Only the entries of Records are mapped, each with one EntryTexts item built from the
        /// unit's long and short descriptions.
        /// </summary>
        public List<UnitDto> GetDtoList()
        {
            List<UnitDto> ReturnList = new List<UnitDto>();
            foreach (var op in Records)
            {
                var record = new UnitDto()
                {
                    Deleted = op.Deleted,
                    DisplayOrder = op.DisplayOrder,
                    ExternalID = op.ExternalID,
                    ID = op.ID,
                    Inactive = op.Inactive,
                    Locked = op.Locked,
                    New = op.New,
                    EntryTexts = new List<SysTableEntryText> { new SysTableEntryText { DescLong = op.LongDescription, DescShort = op.ShortDescription } },
                };
                ReturnList.Add(record);
            }
            return ReturnList;
        }
    }

    public class Unit : SystemTableRecord
    {
        /// <summary>
        /// Stays null when the DTO has no children and is created on the first child, so an empty
        /// child list also leaves it null.
        /// </summary>
        public List<Unit> Units;

        #region Constructors
        public Unit()
        {
        }

        public Unit(UnitDto BaseDtoRecord) : base(BaseDtoRecord)
        {
            // UnitName and UnitDescription are assigned after the base constructor has run, so
            // these values replace any descriptions it set.
            ShortDescription = BaseDtoRecord.UnitName;
            LongDescription = BaseDtoRecord.UnitDescription;
            if (BaseDtoRecord.Units != null)
            {
                foreach (UnitDto unit in BaseDtoRecord.Units)
                {
                    if (Units == null)
                    {
                        Units = new List<Unit>();
                    }
                    // Each child goes through this same constructor, which builds the subtree
                    // depth first.
                    Units.Add(new Unit(unit));
                }
            }
        }
        #endregion
        #region public Methods for creating new records or test records
        /// <summary>
        /// Returns a new Unit from explicit values without changing the instance it is called on;
        /// the new unit's Units stays null.
        /// </summary>
        public Unit PrepareUnit(
            string ShortDesc, 
            string LongDesc, 
            bool Deleted, 
            bool New, 
            int DisplayOrder, 
            string ExternalID,
            bool Inactive = false,
            bool Locked = false)
        {
            return new Unit()
            {
                Deleted = Deleted,
                New = New,
                DisplayOrder = DisplayOrder,
                ExternalID = ExternalID,
                Inactive = Inactive,
                Locked = Locked,
                LongDescription = LongDesc,
                ShortDescription = ShortDesc,
            };
        }
        /// <summary>
        /// Produces a new test Unit with New true and Deleted false. DisplayOrder is random in 1 to
        /// 999, ExternalID is made unique with a Guid, and both descriptions carry the current time
        /// to the millisecond.
        /// </summary>
        public Unit PrepareUnitForTest(
            bool Locked = false, bool Inactive = false)
        {
            string MyIdentifier = Tests.GetCallerIdentity();
            var rec = new Unit();
            var DteStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            var rnd = new Random();
            rec.Deleted = false;
            rec.New = true;
            rec.DisplayOrder = rnd.Next(1, 1000);
            rec.ExternalID = "External ID " + Guid.NewGuid();
            rec.Inactive = Inactive;
            rec.Locked = Locked;
            rec.LongDescription = "Long Description " + DteStamp;
            rec.ShortDescription = "Unit from " + MyIdentifier + " created at " + DteStamp;
            return rec;
        }
        #endregion
    }
    #endregion
}
