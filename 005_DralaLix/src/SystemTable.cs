/*
 * Holds a named list of system-table records that round-trips between DTO form and XML. The main
 * constructor wraps each incoming DTO in a SystemTableRecord, the XML attributes shape how
 * TableName and Records serialize, and GetDtoList turns each record back into a DTO through the
 * inherited getSysTableEntryBaseDto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelneVio;

namespace DralaLix
{
    [Serializable]
    [XmlInclude(typeof(SystemTableRecord))]
    public class SystemTable : SystemTableBase
    {
        [XmlAttribute("TableName")]
        public string TableName { get; set; }

        /// <summary>
        /// Parameterless constructor used by XmlSerializer; it starts Records as an empty list
        /// rather than null.
        /// </summary>
        public SystemTable()
        {
            Records = new List<SystemTableRecord>();
        }

        public SystemTable(string TableName, string CultureIdentifier, List<SysTableEntryBaseDto> records = null) : base(CultureIdentifier)
        {
            this.TableName = TableName;

            Records = new List<SystemTableRecord>();
            // A null records argument leaves the table empty. Each element must really be a
            // SysTableEntryBaseWithCommonFieldsDto, or the cast throws InvalidCastException when
            // AddRange enumerates the list.
            if (records != null)
                Records.AddRange(records.Select(r =>
                new SystemTableRecord((SysTableEntryBaseWithCommonFieldsDto)r)));
        }
        [XmlArray("Records")]
        [XmlArrayItem("Record")]
        public List<SystemTableRecord> Records { get; set; }

        public List<SysTableEntryBaseDto> GetDtoList()
        {
            var result = new List<SysTableEntryBaseDto>();

            SysTableEntryBaseDto tmpSysTableEntryBaseDto;
            // One DTO per record, in the order of Records; an empty table gives an empty list.
            foreach (SystemTableRecord item in this.Records)
            {
                tmpSysTableEntryBaseDto = getSysTableEntryBaseDto(item);

                result.Add(tmpSysTableEntryBaseDto);
            }

            return result;
        }
    }
}
