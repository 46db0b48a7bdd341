/*
 * Copies a MsgType system-table entry into a transfer object that holds, per message part, which
 * identifiers and links to include and which prefixes to use. The constructor copies the shared
 * data through the base class and then, only for a real MsgType, every flag and prefix one to one;
 * CreateListFromMsgTypes applies it to each entry of a list in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;

using AlveNia.SystemTables;
using BelneVio;

namespace AlveNia
{
    public class MsgTypeDto : SysTableEntryBaseDto
    {
        public byte ContractTypesVisibility { get; set; }

        /// <summary>
        /// The Include and LinkIn flags come in Subject/Body pairs, one flag per message part; they
        /// are nullable, so null is carried through as a state separate from false.
        /// </summary>
        public bool? IncludeSysCodeSubject { get; set; }

        public bool? IncludeSysCodeBody { get; set; }


        public bool? IncludeID1Subject { get; set; }

        public bool? IncludeID1Body { get; set; }


        public bool? IncludeID2Subject { get; set; }

        public bool? IncludeID2Body { get; set; }


        public bool? IncludeNameSubject { get; set; }

        public bool? IncludeNameBody { get; set; }

        public bool? LinkInSubject { get; set; }

        public bool? LinkInBody { get; set; }

        public string MsgSubjectPrefix { get; set; }

        public string MsgBodyPrefix { get; set; }


        public MsgTypeDto()
        {
        }

        public MsgTypeDto(SysTableEntryBase baseEntry)
            : base(baseEntry)
        {
            // For any other entry type the DTO keeps only the base data, with every flag and
            // prefix null and ContractTypesVisibility 0.
            if (baseEntry is MsgType)
            {
                MsgType entry = (MsgType)baseEntry;

                this.ContractTypesVisibility = entry.ContractTypesVisibility;

                this.IncludeSysCodeSubject = entry.IncludeSysCodeSubject;
                this.IncludeSysCodeBody = entry.IncludeSysCodeBody;

                this.IncludeID1Subject = entry.IncludeID1Subject;
                this.IncludeID1Body = entry.IncludeID1Body;

                this.IncludeID2Subject = entry.IncludeID2Subject;
                this.IncludeID2Body = entry.IncludeID2Body;

                this.IncludeNameSubject = entry.IncludeNameSubject;
                this.IncludeNameBody = entry.IncludeNameBody;

                this.LinkInSubject = entry.LinkInSubject;
                this.LinkInBody = entry.LinkInBody;

                this.MsgSubjectPrefix = entry.MsgSubjectPrefix;
                this.MsgBodyPrefix = entry.MsgBodyPrefix;
            }
        }

        /// <summary>
        /// A null list throws from Cast; an empty one returns an empty list.
        /// </summary>
        public static List<MsgTypeDto> CreateListFromMsgTypes(List<MsgType> list)
        {
            var BaseList = list.Cast<SysTableEntryBaseOfBase>().ToList();
            SysTableEntryBaseDto.CreateListFromSysTableEntryBase(BaseList);

            var resList = new List<MsgTypeDto>();
            MsgTypeDto entry;
            foreach (MsgType entryOrg in list)
            {
                entry = new MsgTypeDto(entryOrg);
                resList.Add(entry);
            }
            return resList;
        }
    }

}
