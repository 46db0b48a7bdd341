/*
 * Converts table entries to DTOs by copying the inherited common fields and splitting each entry's
 * keyed texts into two parallel lists. It converts DTO lists back by passing each DTO to a
 * SysTableEntryBase constructor.
 */
using System.Collections.Generic;

namespace BelneVio
{
    public class SysTableEntryBaseDto : SysTableEntryBaseWithCommonFieldsDto
    {
        /// <summary>
        /// Parallel to Languages: the text at index i belongs to the language at the same index.
        /// </summary>
        public List<SysTableEntryText> EntryTexts { get; set; }
        public List<string> Languages { get; set; }

        /// <summary>
        /// Leaves EntryTexts and Languages null.
        /// </summary>
        public SysTableEntryBaseDto() : base ()
        { }

        public SysTableEntryBaseDto(SysTableEntryBase baseEntry) : base(baseEntry)
        {
            EntryTexts = new List<SysTableEntryText>();
            Languages = new List<string>();

            foreach (var EntryNameForLanguage in baseEntry.EntryTexts)
            {
                EntryTexts.Add(EntryNameForLanguage.Value);
                Languages.Add(EntryNameForLanguage.Key);
            }
        }

        public static List<SysTableEntryBaseDto> CreateListFromSysTableEntryBase(List<SysTableEntryBaseOfBase> list)
        {
            var newList = new List<SysTableEntryBaseDto>();

            // The explicit element type casts each item, so every element must be a
            // SysTableEntryBase or the loop throws InvalidCastException.
            foreach (SysTableEntryBase item in list)
            {
                var newItemDto = new SysTableEntryBaseDto(item);
                newList.Add(newItemDto);
            }

            return newList;
        }

        public static List<SysTableEntryBase> GetListSysTableEntryBase(List<SysTableEntryBaseDto> list)
        {
            var newList = new List<SysTableEntryBase>();

            foreach (var item in list)
            {
                var newItem = new SysTableEntryBase(item);
                newList.Add(newItem);
            }

            return newList;
        }

    }
}
