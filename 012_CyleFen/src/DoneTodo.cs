namespace CyleFen
{
    using System;
    
    public class DoneTodo
    {
        public long DoneTodoID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public long OriginalTodoID { get; set; }
        public long TodoTypeID { get; set; }
        public Nullable<long> ActivityID { get; set; }
        public Nullable<System.Guid> CustomAlertGUID { get; set; }
        public long MsgTypeID { get; set; }
        /// <summary>
        /// Dates and times are held in separate nullable DateTime properties, so any of the four
        /// may be unset.
        /// </summary>
        public Nullable<System.DateTime> TodoDate { get; set; }
        public Nullable<System.DateTime> TodoTime { get; set; }
        public Nullable<System.DateTime> DoneDate { get; set; }
        public Nullable<System.DateTime> DoneTime { get; set; }
        public long UserID { get; set; }
        /// <summary>
        /// Dismissed is a plain flag, and DismissDescription is a separate free text that may stay
        /// null even when the flag is set.
        /// </summary>
        public bool Dismissed { get; set; }
        public string DismissDescription { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public string ActionsTakenDescription { get; set; }
    
        public virtual AppSetting AppSetting { get; set; }
        public virtual ContractActivity ContractActivity { get; set; }
        public virtual ContractTodo ContractTodo { get; set; }
        public virtual MsgType MsgType { get; set; }
        public virtual User User { get; set; }
        public virtual User User1 { get; set; }
    }
}
