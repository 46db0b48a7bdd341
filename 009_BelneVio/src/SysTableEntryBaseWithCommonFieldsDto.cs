/*
 * Adds the inactive, locked, external-ID and display-order fields to the ID DTO. It converts whole
 * lists in both directions, one item at a time, through the single-entry constructors of this DTO
 * and of SysTableEntryBaseWithCommonFields.
 */
using System.Collections.Generic;

namespace BelneVio
{
    public class SysTableEntryBaseWithCommonFieldsDto : SysTableEntryBaseWithIDDto
    {
        public bool Inactive { get; set; }
        public bool Locked { get; set; }
        public string ExternalID { get; set; }
        public int? DisplayOrder { get; set; }

        public SysTableEntryBaseWithCommonFieldsDto()
        { }

        /// <summary>
        /// The base constructor copies ID first, and this body then copies the four common fields.
        /// </summary>
        public SysTableEntryBaseWithCommonFieldsDto(SysTableEntryBaseWithCommonFields baseEntry) : base(baseEntry)
        {
            Locked = baseEntry.Locked;
            Inactive = baseEntry.Inactive;
            ExternalID = baseEntry.ExternalID;
            DisplayOrder = baseEntry.DisplayOrder;
        }

        /// <summary>
        /// Returns a new list of the same length and order, so an empty input gives an empty list.
        /// </summary>
        public static List<SysTableEntryBaseWithCommonFieldsDto> CreateListFromSysTableEntryBase(List<SysTableEntryBaseWithCommonFields> list)
        {
            var newList = new List<SysTableEntryBaseWithCommonFieldsDto>();

            foreach (var item in list)
            {
                var newItemDto = new SysTableEntryBaseWithCommonFieldsDto(item);
                newList.Add(newItemDto);
            }

            return newList;
        }

        /// <summary>
        /// Each DTO is handed to the SysTableEntryBaseWithCommonFields constructor, which builds
        /// the entry from it.
        /// </summary>
        public static List<SysTableEntryBaseWithCommonFields> GetListSysTableEntryBase(List<SysTableEntryBaseWithCommonFieldsDto> list)
        {
            var newList = new List<SysTableEntryBaseWithCommonFields>();

            foreach (var item in list)
            {
                var newItem = new SysTableEntryBaseWithCommonFields(item);
                newList.Add(newItem);
            }

            return newList;
        }
    }
}
