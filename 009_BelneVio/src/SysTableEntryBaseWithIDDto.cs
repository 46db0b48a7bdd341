/*
 * Carries an entry's nullable ID as a DTO, with static helpers that map lists of entries to DTOs
 * and back element by element, keeping order.
 */
using System.Collections.Generic;

namespace BelneVio
{
    public class SysTableEntryBaseWithIDDto : SysTableEntryBaseOfBaseDto
    {
        public int? ID { get; set; }

        public SysTableEntryBaseWithIDDto()
        { 
        }

        /// <summary>
        /// Chains to the parameterless constructor rather than passing the entry to a base
        /// constructor, so only ID is copied here.
        /// </summary>
        public SysTableEntryBaseWithIDDto(SysTableEntryBaseWithID baseEntry) : this()
        {
            ID = (int)baseEntry.ID;
        }

        public static List<SysTableEntryBaseWithIDDto> CreateListFromSysTableEntryBase(List<SysTableEntryBaseWithID> list)
        {
            var newList = new List<SysTableEntryBaseWithIDDto>();

            foreach (var item in list)
            {
                var newItemDto = new SysTableEntryBaseWithIDDto(item);
                newList.Add(newItemDto);
            }

            return newList;
        }

        /// <summary>
        /// Each DTO is turned back into an entry through the SysTableEntryBaseWithID constructor.
        /// </summary>
        public static List<SysTableEntryBaseWithID> GetListSysTableEntryBase(List<SysTableEntryBaseWithIDDto> list)
        {
            var newList = new List<SysTableEntryBaseWithID>();

            foreach (var item in list)
            {
                var newItem = new SysTableEntryBaseWithID(item);
                newList.Add(newItem);
            }

            return newList;
        }
    }
}
