/*
 * Carries completed to-do entries between DoneTodoDto objects and DoneTodo records. DoneTodos
 * wraps the list: its constructor copies each DTO into a DoneTodo, and GetDtoList copies a fixed
 * set of properties back. Unlike the table classes beside it, it takes no culture and has no
 * SystemTableBase parent, so DoneTodo copies every value itself.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using AlveNia;
using AlveNia.SystemTables;

namespace DralaLix
{
    [Serializable]
    [XmlRoot("DoneTodos")]
    public class DoneTodos
    {
        public List<DoneTodo> Records;

        /// <summary>
        /// Calling new DoneTodos() with no arguments binds to the parameterless constructor below,
        /// because C# prefers an overload that needs no default arguments. Both constructors leave
        /// Records empty rather than null.
        /// </summary>
        public DoneTodos(List<DoneTodoDto> records = null)
        {
            Records = new List<DoneTodo>();
            if (records != null)
            {
                foreach (var r in records)
                {
                    Records.Add(new DoneTodo(r));
                }
            }
        }

        public DoneTodos()
        {
            Records = new List<DoneTodo>();
        }

        public List<DoneTodoDto> GetDtoList()
        {
            var listDtos = new List<DoneTodoDto>();

            DoneTodoDto temp_dto;
            foreach (var x in Records)
            {
                // CustomAlertGUID, ContractID, ContractName and EventName are not set on the DTO,
                // so a DTO round trip carries only the properties listed here.
                temp_dto = new DoneTodoDto();
                temp_dto.DoneTodoID = x.DoneTodoID;
                temp_dto.OriginalTodoID = x.OriginalTodoID;
                temp_dto.TodoTypeID = x.TodoTypeID;
                temp_dto.ActivityID = x.ActivityID;
                temp_dto.MsgTypeID = x.MsgTypeID;
                temp_dto.MsgTypeDescShort = x.MsgTypeDescShort;
                temp_dto.TodoDate = x.TodoDate;
                temp_dto.TodoTime = x.TodoTime;
                temp_dto.DoneDate = x.DoneDate;
                temp_dto.DoneTime = x.DoneTime;
                temp_dto.UserID = x.UserID;
                temp_dto.Dismissed = x.Dismissed;
                temp_dto.DismissDescription = x.DismissDescription;
                temp_dto.UpdateDate = x.UpdateDate;
                temp_dto.UpdateUserID = x.UpdateUserID;
                temp_dto.ExternalID = x.ExternalID;
                temp_dto.UserPermittedToEdit = x.UserPermittedToEdit;
                temp_dto.UserPermittedToView = x.UserPermittedToView;
                temp_dto.EventDate = x.EventDate;

                listDtos.Add(temp_dto);
            }
            return listDtos;
        }
    }

    public class DoneTodo
    {
        public long DoneTodoID { get; set; }
        public long OriginalTodoID { get; set; }
        public long TodoTypeID { get; set; }
        public long? ActivityID { get; set; }
        public Guid? CustomAlertGUID { get; set; }
        public long MsgTypeID { get; set; }
        public string MsgTypeDescShort { get; set; }
        public DateTime? TodoDate { get; set; }
        public DateTime? TodoTime { get; set; }
        public DateTime? DoneDate { get; set; }
        public DateTime? DoneTime { get; set; }
        public long UserID { get; set; }
        public bool Dismissed { get; set; }
        public string DismissDescription { get; set; }
        public DateTime? UpdateDate { get; set; }
        public int? UpdateUserID { get; set; }
        public string ExternalID { get; set; }
        public bool UserPermittedToEdit { get; set; }
        public bool UserPermittedToView { get; set; }
        public DateTime? EventDate { get; set; }
        /// <summary>
        /// These three have internal setters, so outside this assembly they are read-only; the DTO
        /// constructor fills them.
        /// </summary>
        public long ContractID { get; internal set; }
        public string ContractName { get; internal set; }
        public string EventName { get; internal set; }
        

        public DoneTodo()
        {
        }

        /// <summary>
        /// Copies the DTO property by property; CustomAlertGUID is not among them and keeps its
        /// default of null. A null BaseDtoRecord throws NullReferenceException on the first access.
        /// </summary>
        public DoneTodo(DoneTodoDto BaseDtoRecord)
        {
            DoneTodoID = BaseDtoRecord.DoneTodoID;
            OriginalTodoID = BaseDtoRecord.OriginalTodoID;
            TodoTypeID = BaseDtoRecord.TodoTypeID;
            ActivityID = BaseDtoRecord.ActivityID;
            MsgTypeID = BaseDtoRecord.MsgTypeID;
            MsgTypeDescShort = BaseDtoRecord.MsgTypeDescShort;
            TodoDate = BaseDtoRecord.TodoDate;
            TodoTime = BaseDtoRecord.TodoTime;
            DoneDate = BaseDtoRecord.DoneDate;
            DoneTime = BaseDtoRecord.DoneTime;
            UserID = BaseDtoRecord.UserID;
            Dismissed = BaseDtoRecord.Dismissed;
            DismissDescription = BaseDtoRecord.DismissDescription;
            UpdateDate = BaseDtoRecord.UpdateDate;
            UpdateUserID = BaseDtoRecord.UpdateUserID;
            ExternalID = BaseDtoRecord.ExternalID;
            UserPermittedToEdit = BaseDtoRecord.UserPermittedToEdit;
            UserPermittedToView = BaseDtoRecord.UserPermittedToView;
            EventDate = BaseDtoRecord.EventDate;
            ContractID = BaseDtoRecord.ContractID;
            ContractName = BaseDtoRecord.ContractName;

            EventName = BaseDtoRecord.EventName;

        }
    }
}
