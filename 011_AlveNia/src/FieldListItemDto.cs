/*
 * Wraps a single option of a list-type field: besides the base entry data it keeps only the owning
 * FieldID, and CreateListFromFields maps a list of FieldListItem entries in order. FieldDto builds
 * these when it converts a single-select list field.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using AlveNia.SystemTables;
using BelneVio;

namespace AlveNia
{
    public class FieldListItemDto : SysTableEntryBaseDto
    {

        public long FieldID { get; set; }
        /// <summary>
        /// Same lookup as in FieldDto: the index of "he-IL" among the trimmed Languages picks the
        /// EntryTexts item at that index, and null comes back when he-IL is absent.
        /// </summary>
        public string FieldNameRTLForFormula
        {
            get
            {
                var langs = Languages.Select(x => x.Trim()).ToList();
                var index = langs.IndexOf("he-IL");
                if (index >= 0)
                {
                    var fldName = this.EntryTexts[index].DescShort;
                    fldName = Utilities.FlipRTLCharAndUnify(fldName);
                    return fldName;
                }
                return null;
            }
        } 

        public FieldListItemDto()
            : base()
        {
        }
        public FieldListItemDto(SysTableEntryBase baseEntry)
            : base(baseEntry)
        {
            // For any other entry type FieldID stays 0.
            if (baseEntry is AlveNia.SystemTables.FieldListItem)
            {
                AlveNia.SystemTables.FieldListItem entry = (AlveNia.SystemTables.FieldListItem)baseEntry;

                this.FieldID = entry.FieldID;
            }
        }

        public static List<FieldListItemDto> CreateListFromFields(List<AlveNia.SystemTables.FieldListItem> list)
        {
            var BaseList = list.Cast<SysTableEntryBaseOfBase>().ToList();
            SysTableEntryBaseDto.CreateListFromSysTableEntryBase(BaseList);

            var resList = new List<FieldListItemDto>();
            FieldListItemDto entry;
            foreach (AlveNia.SystemTables.FieldListItem entryOrg in list)
            {
                entry = new FieldListItemDto(entryOrg);
                resList.Add(entry);
            }
            return resList;
        }

    }
}
