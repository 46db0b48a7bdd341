/*
 * Represents a contract to-do with its alert text, date, message type and recipients, and converts
 * it to and from the AlveNia.ContractTodo data type. The internal constructor and
 * CreateContractTodoList read data records and pass the recipients through ContractTodoRecipient's
 * own list conversion. GetDtoList goes the other way and converts the recipients the same way. ID,
 * New, Deleted and ExternalID are inherited from ContractTableBase and travel with the record. The
 * Prepare methods build new records for callers and tests.
 */
using System;
using System.Collections.Generic;

namespace DralaLix
{
    [Serializable]
    public class ContractTodo : ContractTableBase
    {
        public int? ActivityID
        {
            get;
            set;
        }

        public string AlertTitle
        {
            get;
            set;
        }

        public Int64 MsgTypeID
        {
            get;
            set;
        }

        public DateTime? TodoDate
        {
            get;
            set;
        }

        public bool Done
        {
            get;
            set;
        }

        public string AlertDescription
        {
            get;
            set;
        }

        public List<ContractTodoRecipient> ContractTodoRecipients { get; set; }

        /// <summary>
        /// Starting with an empty recipient list means GetDtoList can convert a to-do that was
        /// never given recipients.
        /// </summary>
        public ContractTodo()
        {
            ContractTodoRecipients = new List<ContractTodoRecipient>();

        }

        /// <summary>
        /// The data record's EntryId is narrowed to int to fill ID. The empty recipient list set
        /// first is replaced at the end by the converted recipients.
        /// </summary>
        internal ContractTodo(AlveNia.ContractTodo contractTodo)
        {
            this.ContractTodoRecipients = new List<ContractTodoRecipient>();

            this.ActivityID = contractTodo.ActivityID;
            this.AlertTitle = contractTodo.AlertTitle;
            this.MsgTypeID = contractTodo.MsgTypeID;
            this.TodoDate = contractTodo.TodoDate;
            this.Done = contractTodo.Done;
            this.ID = (int)contractTodo.EntryId;
            this.New = contractTodo.New;
            this.Deleted = contractTodo.Deleted;
            this.ExternalID = contractTodo.ExternalID;
            this.AlertDescription = contractTodo.AlertDescription;

            // Recipients are converted in order. A null recipient list on the data record throws,
            // because the conversion loop has no null check.
            this.ContractTodoRecipients = new ContractTodoRecipient().CreateContractTodoRecipientList(contractTodo.ContractTodoRecipients);
        }

        /// <summary>
        /// Returns one to-do per data record, in order. A null list throws when enumerated.
        /// </summary>
        public List<ContractTodo> CreateContractTodoList(List<AlveNia.ContractTodo> records)
        {
            List<ContractTodo> recordsList = new List<ContractTodo>();
            foreach (AlveNia.ContractTodo record in records)
            {
                recordsList.Add(new ContractTodo(record));
            }

            return recordsList;
        }


        /// <summary>
        /// A null list gives an empty list. A to-do without an ID is sent with EntryId 0, for
        /// example a record built by PrepareContractTodo. Recipients go through
        /// ContractTodoRecipient.GetDtoList, which has no null check, so every record needs a
        /// non-null ContractTodoRecipients.
        /// </summary>
        public static List<AlveNia.ContractTodo> GetDtoList(List<ContractTodo> records)
        {
            List<AlveNia.ContractTodo> dtos = new List<AlveNia.ContractTodo>();
            if (records != null)
            {
                foreach (ContractTodo record in records)
                {
                    AlveNia.ContractTodo dto = new AlveNia.ContractTodo();
                    dto.Deleted = record.Deleted;
                    dto.ExternalID = record.ExternalID;
                    dto.New = record.New;
                    dto.EntryId = record.ID != null ? record.ID.Value : 0;
                    dto.AlertTitle = record.AlertTitle;
                    dto.ActivityID = record.ActivityID;
                    dto.MsgTypeID = record.MsgTypeID;
                    dto.TodoDate = record.TodoDate;
                    dto.Done = record.Done;
                    dto.AlertDescription = record.AlertDescription;
                    dto.ContractTodoRecipients = ContractTodoRecipient.GetDtoList(record.ContractTodoRecipients);
                    dtos.Add(dto);
                }
            }
            return dtos;
        }

        /// <summary>
        /// ID is left unset, so GetDtoList later sends this record with EntryId 0. The recipient
        /// list passed in is used as given, not copied.
        /// </summary>
        public ContractTodo PrepareContractTodo(bool Deleted,
                                                bool New,
                                                string ExternalID,
                                                string AlertDescription,
                                                int ActivityID,
                                                Int64 MsgTypeID,
                                                DateTime TodoDate,
                                                bool Done,
                                                List<ContractTodoRecipient> recipients
            )
        {
            return new ContractTodo
            {
                Deleted = Deleted,
                New = New,
                ExternalID = ExternalID,
                ActivityID = ActivityID,
                MsgTypeID = MsgTypeID,
                TodoDate = TodoDate,
                Done = Done,
                ContractTodoRecipients = recipients,
                AlertDescription = AlertDescription
            };
        }

        public ContractTodo PrepareContractTodoForTest(int ActivityID,
                                                       string AlertDescription,
                                                       Int64 MsgTypeID,
                                                       bool Done,
                                                       List<ContractTodoRecipient> recipients
            )
        {
            var record = new ContractTodo();

            record.Deleted = false;
            record.New = true;
            record.ExternalID = "External ID " + Guid.NewGuid().ToString();
            record.ActivityID = ActivityID;
            record.MsgTypeID = MsgTypeID;
            record.TodoDate = DateTime.Now;
            record.Done = Done;
            record.ContractTodoRecipients = recipients;
            record.AlertDescription = AlertDescription;

            return record;
        }
    }
}
