/*
 * Represents one to-do recipient, identified by recepientID, and converts it to and from
 * AlveNia.ContractTodoRecipient. ContractTodo uses CreateContractTodoRecipientList and GetDtoList
 * to carry its recipients across. Only the recipient ID and the New and Deleted flags are sent to
 * the data type.
 */
using System;
using System.Collections.Generic;

namespace DralaLix
{
    [Serializable]
    public class ContractTodoRecipient : ContractTableBase
    {
        public Int64 recepientID { get; set; }

        public ContractTodoRecipient() { }

        /// <summary>
        /// The data record's EntryId fills both recepientID and, narrowed to int, the inherited ID.
        /// </summary>
        internal ContractTodoRecipient(AlveNia.ContractTodoRecipient contractTodoRecipient)
        {
            this.recepientID = contractTodoRecipient.EntryId;
            this.New = contractTodoRecipient.New;
            this.Deleted = contractTodoRecipient.Deleted;

            this.ID = (int)contractTodoRecipient.EntryId;
        }
        
        /// <summary>
        /// Returns one recipient per data record, in order. A null list throws when enumerated.
        /// </summary>
        public List<ContractTodoRecipient> CreateContractTodoRecipientList(List<AlveNia.ContractTodoRecipient> records) 
        {
            List<ContractTodoRecipient> recordsList = new List<ContractTodoRecipient>();
            foreach (AlveNia.ContractTodoRecipient record in records)
            {
                recordsList.Add(new ContractTodoRecipient(record));
            }

            return recordsList;
        }

        /// <summary>
        /// EntryId is taken from recepientID, not from ID, and ExternalID is not carried over. A
        /// null list throws because the loop has no null check.
        /// </summary>
        public static List<AlveNia.ContractTodoRecipient> GetDtoList(List<ContractTodoRecipient> records)
        {
            List<AlveNia.ContractTodoRecipient> dtos = new List<AlveNia.ContractTodoRecipient>();
            foreach (ContractTodoRecipient record in records)
            {
                AlveNia.ContractTodoRecipient dto = new AlveNia.ContractTodoRecipient();
                dto.Deleted = record.Deleted;
                dto.New = record.New;
                dto.EntryId = record.recepientID;
                dtos.Add(dto);
            }
            return dtos;
        }

        /// <summary>
        /// ID stays unset; only recepientID, the two flags and ExternalID are filled.
        /// </summary>
        public ContractTodoRecipient PrepareContractTodoRecipient(bool Deleted,
                                                                  bool New,
                                                                  string ExternalID,
                                                                  int RecepientID
            )
        {
            return new ContractTodoRecipient
            {
                Deleted= Deleted,
                New= New,
                ExternalID= ExternalID,
                recepientID = RecepientID
            };
        }

        /// <summary>
        /// Builds a new, not-deleted recipient with a GUID-based ExternalID that is different on
        /// every call.
        /// </summary>
        public ContractTodoRecipient PrepareContractTodoRecipientForTest(int RecepientID)
        {
            var record = new ContractTodoRecipient();

            record.Deleted = false;
            record.New = true;
            record.ExternalID = "External ID " + Guid.NewGuid().ToString();
            record.recepientID = RecepientID;

            return record;
        }
    }
}
