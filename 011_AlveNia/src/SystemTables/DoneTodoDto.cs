/*
 * Copies a DoneTodo record into a serializable object. This includes its contract and event
 * details, and two nested user objects for the creator and the recipient. The constructor forwards
 * an optional context or connection string to both user constructors. Several public properties
 * are never filled by the constructor and stay at their defaults until a caller sets them.
 */
using System;
using System.Data.Entity.Core;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Migrations;
using System.Data.SqlClient;
using BelneVio;

namespace AlveNia.SystemTables
{
    [Serializable]
    public class DoneTodoDto
    {
        public long DoneTodoID { get; set; }
        public long OriginalTodoID { get; set; }
        public long TodoTypeID { get; set; }
        public long? ActivityID { get; set; }
        public Guid? CustomAlertGUID { get; set; }
        /// <summary>
        /// The constructor sets neither MsgTypeID nor MsgTypeDescShort, so after construction they
        /// are 0 and null.
        /// </summary>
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

        /// <summary>
        /// Neither permission flag is set by the constructor, so both start as false.
        /// </summary>
        public bool UserPermittedToEdit { get; set; }
        public bool UserPermittedToView { get; set; }

        public string AlertTitle { get; set; }
        public string AlertDescription { get; set; }
        public string ActionsTakenDescription { get; set; }
        
        //==Foreign
        public long ContractID { get; internal set; }
        public string ContractName { get; internal set; }
        public long? ParentContractTypeID { get; internal set; }
        public string EventName { get; internal set; }
        public DateTime? EventDate { get; set; }
        public string EventDescription { get; internal set; }
        public UserDto TodoCreator { get; internal set; }
        public UserDto TodoRecipient { get; internal set; }
        public DateTime? AlertCreatedOn { get; internal set; }

        public DoneTodoDto()
        { }

        /// <summary>
        /// The optional second argument is not used here directly. The same value, null by default,
        /// is passed on unchanged to both UserDto constructors.
        /// </summary>
        public DoneTodoDto(DoneTodo baseEntry, object contextOrConnectionString = null)
        {
            ActivityID = baseEntry.ActivityID;
            CustomAlertGUID = baseEntry.CustomAlertGUID;
            DismissDescription = baseEntry.DismissDescription;
            Dismissed = baseEntry.Dismissed;
            DoneDate = baseEntry.DoneDate;
            DoneTime = baseEntry.DoneTime;
            DoneTodoID = baseEntry.DoneTodoID;
            ExternalID = baseEntry.ExternalID;
            OriginalTodoID = baseEntry.OriginalTodoID;
            TodoDate = baseEntry.TodoDate;
            TodoTime = baseEntry.TodoTime;
            TodoTypeID = baseEntry.TodoTypeID;
            UpdateDate = baseEntry.UpdateDate;
            UpdateUserID = baseEntry.UpdateUserID;
            UserID = baseEntry.UserID;

            ContractID = baseEntry.ContractID;
            ContractName = baseEntry.ContractName;
            ParentContractTypeID = baseEntry.ParentContractTypeID;
            EventName = baseEntry.EventName;
            EventDate = baseEntry.EventDate;
            EventDescription = baseEntry.EventDescription;
            // Creator and recipient are converted separately, so each one produces its own UserDto
            // instance.
            TodoCreator = new UserDto(baseEntry.TodoCreator, contextOrConnectionString);
            TodoRecipient = new UserDto(baseEntry.TodoRecipient, contextOrConnectionString);
            AlertCreatedOn = baseEntry.AlertCreatedOn;
            AlertTitle = baseEntry.AlertTitle;
            AlertDescription = baseEntry.AlertDescription;
            ActionsTakenDescription = baseEntry.ActionsTakenDescription;
        }
    }
}
