/*
 * Maps Status entries into serializable objects holding an all-categories flag and a list of
 * category IDs. The category IDs are loaded with one lookup per status. The static helper first
 * runs the base-level batch routine over the whole list, and then builds each object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using BelneVio;

namespace AlveNia.SystemTables
{
    [Serializable]
    public class StatusDto : SysTableEntryBaseDto
    {
        public bool IsMappedToAll { get; set; }
        /// <summary>
        /// Null when the entry is not a Status, or when the parameterless constructor is used.
        /// </summary>
        public List<Int64> Categories { get; set; }

        public StatusDto()
        { }
        
        /// <summary>
        /// The base constructor fills the common data first. Other SysTableEntryBase subtypes get
        /// nothing else.
        /// </summary>
        public StatusDto(SysTableEntryBase baseEntry)
            : base(baseEntry)
        {
            if (baseEntry is AlveNia.SystemTables.Status)
            {
                AlveNia.SystemTables.Status contract = (AlveNia.SystemTables.Status)baseEntry;
                this.IsMappedToAll = contract.IsMappedToAll;
                // One StatusesCategoryMap.Get call per status. ID must have a value, or ID.Value
                // throws InvalidOperationException.
                this.Categories = StatusesCategoryMap.Get(contract.ID.Value);
            }
        }

        #region Static functions

        public static List<StatusDto> CreateListFromStatus(List<AlveNia.SystemTables.Status> list)
        {
            List<SysTableEntryBaseOfBase> baseList = list.Cast<SysTableEntryBaseOfBase>().ToList();

            //Get the entry texts in one go, to save DB calls
            SysTableEntryBaseDto.CreateListFromSysTableEntryBase(baseList);

            List<StatusDto> returnList = new List<StatusDto>();

            foreach (AlveNia.SystemTables.Status contract in list)
            {
                StatusDto baseObj = new StatusDto(contract);
                returnList.Add(baseObj);
            }

            return returnList;
        }

        #endregion Static functions
    }
}
