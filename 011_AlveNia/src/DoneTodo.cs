using System;
using System.Globalization;
using System.Linq;
using BelneVio;
using CyleFen;
using ValriBex;
using AlveNia.DasboardTables;

namespace AlveNia
{
    // DO NOT MODIFY
    //Generated From Table: DoneTodo with Code Generator (Model Generator) uses Entity framework
    //IMPORTANT NOTE: This class was generated automatically by code generator using the properties of entity framework model of the sql table.
    //It will be destroyed if the same generator will be executed again!
    //USE UTILITIES in Utilities.cs!
    //Not nullable properties are also included in the constructor
    //Navigation objects are excluded from the constructor and should be included separately.
    //"Utilities" Helper functions (Utilities.cs) can be use to make this transition easy.

    //AlveNia.DoneTodo
    public class DoneTodo
    {
        #region Database entity fields

        public long DoneTodoID { get; set; }
        public long OriginalTodoID { get; set; }
        public long TodoTypeID { get; set; }
        public long? ActivityID { get; set; }
        public Guid? CustomAlertGUID { get; set; }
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
        public Guid OrganizationIdentifier { get; set; }
        public string AlertTitle { get; set; }
        public string AlertDescription { get; set; }
        public string ActionsTakenDescription { get; set; }

        public long ContractID { get; internal set; }
        public string ContractName { get; internal set; }
        public long? ParentContractTypeID { get; internal set; }
        public string EventName { get; internal set; }
        public string EventDescription { get; internal set; }
        public AlveNia.SystemTables.User TodoCreator { get; internal set; }
        public AlveNia.SystemTables.User TodoRecipient { get; internal set; }
        public DateTime? AlertCreatedOn { get; internal set; }
        #endregion

        #region Constructors

        public DoneTodo()
        {
        }

        /// <summary>
        /// When no context is passed, a new one is created from the connection-string argument;
        /// with the default null that argument is still passed to Utilities.getTestEnvName.
        /// </summary>
        private void InitParentContractType(long? parentContractTypeID, object contextOrConnectionString = null)
        {
            //context or connectionString
            var context = (contextOrConnectionString is TopContractsV01Entities)
                ? (TopContractsV01Entities)contextOrConnectionString
                : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // A null id, or one with no matching contract type, leaves ParentContractTypeID null
            // rather than throwing.
            var product = context.ContractTypes.FirstOrDefault(x => x.ContractTypeID == parentContractTypeID);
            // The id stored is the one read back from the database, so it is set only when the
            // contract type exists.
            this.ParentContractTypeID = (product == null) ? (long?)null : product.ContractTypeID;
        }

        //This is the KEY constructor that makes this type special. 
        //This initializer have to be used when new object is created while the row already exists om DB
        public DoneTodo(CyleFen.DoneTodo efDoneToDo, string cultureId)             
        {
            this.ActivityID = efDoneToDo.ActivityID;
            this.CustomAlertGUID = efDoneToDo.CustomAlertGUID;
            this.DismissDescription = efDoneToDo.DismissDescription;
            this.Dismissed = efDoneToDo.Dismissed;
            this.DoneDate = efDoneToDo.DoneDate;
            this.DoneTime = efDoneToDo.DoneTime;
            this.DoneTodoID = efDoneToDo.DoneTodoID;
            this.ExternalID = efDoneToDo.ExternalID;
            this.OriginalTodoID = efDoneToDo.OriginalTodoID;
            this.TodoDate = efDoneToDo.TodoDate;
            this.TodoTime = efDoneToDo.TodoTime;
            this.TodoTypeID = efDoneToDo.TodoTypeID;
            this.UpdateDate = efDoneToDo.UpdateDate;
            this.UpdateUserID = (efDoneToDo.UpdateUserID == null) ? (int?)null : (int)efDoneToDo.UpdateUserID;
            this.UserID = efDoneToDo.UserID;
            // ContractTodo, its Contract and that contract's ContractType are dereferenced without
            // checks and must be loaded for this constructor to succeed.
            this.ContractID = efDoneToDo.ContractTodo.ContractID;
            this.ContractName = efDoneToDo.ContractTodo.Contract.Name;
            string eventDateStr = "";
            if (efDoneToDo.ContractTodo.ContractActivity != null)
            {
                this.EventName = efDoneToDo.ContractTodo.ContractActivity.ActivityName;
                this.EventDate = efDoneToDo.ContractTodo.ContractActivity.ActivityStart;
                this.EventDescription = efDoneToDo.ContractTodo.ContractActivity.ActivityDescription;

                // The date is written in the short date pattern of cultureId, for example
                // "3/15/2024" for en-US; cultureId must name a valid culture. ActivityStart must
                // not be null, or Value throws.
                eventDateStr = EventDate.Value.ToString("d",  new CultureInfo(cultureId));
                // With an event the title is the event name followed by its date in brackets, such
                // as "Renewal (3/15/2024)".
                this.AlertTitle = this.EventName + " (" + eventDateStr + ")";
            }
            else
            {
                this.EventName=AlertDescription=efDoneToDo.ContractTodo.AlertDescription;
                this.EventDate = efDoneToDo.TodoDate;
                this.EventDescription = efDoneToDo.ContractTodo.AlertDescription;
                this.AlertTitle = efDoneToDo.ContractTodo.AlertTitle;
            }
            this.OrganizationIdentifier= efDoneToDo.OrganizationIdentifier;
            // The creator comes from the user on ContractTodo and the recipient from the user on
            // this done row, so the two can differ.
            this.TodoCreator = new SystemTables.User(efDoneToDo.ContractTodo.User, cultureId);
            this.TodoRecipient = new SystemTables.User(efDoneToDo.User, cultureId);
            this.AlertCreatedOn = efDoneToDo.ContractTodo.TodoDate;
            // This sets AlertDescription again, so it holds the alert description in both
            // branches.
            this.AlertDescription = efDoneToDo.ContractTodo.AlertDescription;
            this.ActionsTakenDescription = efDoneToDo.ActionsTakenDescription;
            // Called with no context, so the lookup uses a separately created context rather than
            // the one that loaded this row.
            this.InitParentContractType(efDoneToDo.ContractTodo.Contract.ContractType.ParentContractTypeID);
        }
        #endregion
    }
}
