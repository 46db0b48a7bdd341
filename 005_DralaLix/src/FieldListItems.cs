/*
 * Converts field list items between serializable records and DTOs. FieldListItems holds a list of
 * FieldListItem records. Its culture constructor builds those records from DTOs through
 * FieldListItem's DTO constructor, and GetDtoList maps them back. FieldListItem adds a FieldID to
 * the base system table record and offers helpers that build items from arguments or with
 * randomized test values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelneVio;
using AlveNia;

namespace DralaLix
{
    [Serializable]
    [XmlRoot(ElementName = "FieldListItems")]
    public class FieldListItems : SystemTableBase
    {
        /// <summary>
        /// Both constructors start this as an empty list, so GetDtoList can iterate it even when no
        /// DTOs were supplied.
        /// </summary>
        public List<FieldListItem> Records;

        public List<FieldListItemDto> GetDtoList()
        {

            List<FieldListItemDto> listOfSetTypeValueDto = new List<FieldListItemDto>();

            FieldListItemDto fieldListItemDto;

            foreach (FieldListItem SetTypeValue in this.Records)
            {
                fieldListItemDto = new FieldListItemDto();
                /*BaseDtoFields*/
                fieldListItemDto.Deleted = SetTypeValue.Deleted;
                fieldListItemDto.DisplayOrder = SetTypeValue.DisplayOrder;
                fieldListItemDto.ExternalID = SetTypeValue.ExternalID;
                fieldListItemDto.ID = SetTypeValue.ID;
                fieldListItemDto.Inactive = SetTypeValue.Inactive;
                fieldListItemDto.Locked = SetTypeValue.Locked;
                fieldListItemDto.New = SetTypeValue.New;

                // The short and long descriptions are packed into a single entry text, so each
                // returned DTO carries exactly one EntryTexts item.
                SysTableEntryText sysTableEntryText = new SysTableEntryText
                {
                    DescLong = SetTypeValue.LongDescription,
                    DescShort = SetTypeValue.ShortDescription
                };
                fieldListItemDto.EntryTexts = new List<SysTableEntryText>
                {
                    sysTableEntryText
                };

                // FieldID is copied separately because it belongs to FieldListItem rather than to
                // the shared record fields set above.
                fieldListItemDto.FieldID = SetTypeValue.FieldID;

                listOfSetTypeValueDto.Add(fieldListItemDto);
            }
            return listOfSetTypeValueDto;


        }
        public FieldListItems(string CultureIdentifier, List<FieldListItemDto> records = null) : base(CultureIdentifier)
        {
            Records = new List<FieldListItem>();

            // A null or omitted DTO list leaves Records empty instead of throwing.
            if (records != null)
            {
                foreach (FieldListItemDto r in records)
                {
                    Records.Add(new FieldListItem(r));
                }
            }
        }

        public FieldListItems()
        {
            Records = new List<FieldListItem>();
        }
    }

    public class FieldListItem : SystemTableRecord
    {
        public long FieldID { get; set; }

        public FieldListItem()
        {

        }

        /// <summary>
        /// Constructor to initialize a FieldListItem from its DTO.
        /// </summary>
        /// <param name="BaseDtoRecord"></param>
        public FieldListItem(FieldListItemDto BaseDtoRecord) : base(BaseDtoRecord)
        {
            // The base constructor receives the DTO first, and only FieldID is assigned here.
            this.FieldID = BaseDtoRecord.FieldID;
        }

        public FieldListItem PrepareFieldListItem(long FieldID, string ShortDesc, string LongDesc, bool Deleted, bool New, int DisplayOrder,
            string ExternalID, bool SingleRecord, bool DisplayIndependent, List<long> ContractTypeIDsVisible = null, List<long> RoleIDsVisible = null,
            List<long> RoleIDsEditable = null, bool Inactive = false, bool Locked = false)
        {
            // The new item is built from the arguments alone; the instance this is called on is
            // neither read nor changed.
            FieldListItem f = new FieldListItem
            {
                Deleted = Deleted,
                New = New,
                DisplayOrder = DisplayOrder,
                ExternalID = ExternalID,
                Inactive = Inactive,
                Locked = Locked,
                LongDescription = LongDesc,
                ShortDescription = ShortDesc,
                FieldID = FieldID
            };

            return f;
        }

        public FieldListItem PrepareFieldListItemForTest(bool Inactive = false, bool Locked = false) {
            string CallerIdentity = BelneVio.Tests.GetCallerIdentity();
            FieldListItem flItem = new FieldListItem();
            // One timestamp feeds both descriptions, so the long and short text of an item show
            // the same moment.
            string timeNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            Random rnd = new Random();
            flItem.Deleted = false;
            flItem.New = true;
            // Random.Next excludes its upper bound, so DisplayOrder falls between 1 and 999.
            flItem.DisplayOrder = rnd.Next(1, 1000);
            // A new GUID on every call keeps ExternalID distinct between test items; FieldID is
            // not set and stays 0.
            flItem.ExternalID = "External ID " + Guid.NewGuid().ToString();
            flItem.Inactive = Inactive;
            flItem.Locked = Locked;
            flItem.LongDescription = "Item Description" + timeNow;
            flItem.ShortDescription = "FieldListItem from " + CallerIdentity + " created at " + timeNow;
            return flItem;
        }
    }
}
