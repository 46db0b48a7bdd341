/*
 * Maps contract to-do rows of the entity model to repository objects and back, alongside plain
 * holders for field values and field types and the ContractUser and ContractTodoUnit link entries.
 * The internal ContractTodo constructor wraps an EFContractTodo and each of its recipient rows.
 * UpdateEntity writes changes back: it creates or locates the row in the parent's collection, and
 * removes it together with its recipient rows when Deleted. Otherwise it saves each recipient
 * before UpdateEntityInherited copies the scalar fields. UpdateEntity and UpdateEntityInherited
 * report a failure by returning the caught Exception rather than throwing, with null meaning
 * success. GetSameContractActivityToDos reads the open to-dos of one activity, contract and
 * updating user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyleFen;
using BelneVio;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using ValriBex;
using System.Data.Entity;
using EFContractTodo = CyleFen.ContractTodo;
using EFContractUser = CyleFen.ContractUser;
using EFContractTodoUnit = CyleFen.ContractTodoUnit;


namespace AlveNia
{
    public class EntityRecordValues
    {
        public long ContractID { get; set; }
        public long FieldGroupID   { get; set; }
        public long FieldID { get; set; }
        public string FieldValue { get; set; }
        /// <summary>
        /// Computed on every read: a null or empty FieldValue is returned unchanged, and anything
        /// else goes through Utilities.FlipRTLCharAndUnify.
        /// </summary>
        public string FieldValueRTLForFormula { get 
        {
            if(!string.IsNullOrEmpty(FieldValue)) return  Utilities.FlipRTLCharAndUnify(FieldValue); 
            else return FieldValue;} }
        public long? FieldCurrencyID { get; set; }
        public int FieldType { get; set; }
    }
    public class EntityTypeField
    {
        public long FieldID { get; set; }
        public string FieldName { get; set; }
    }

    public class FieldsWithType
    {
        public long FieldID { get; set; }
        public long FieldType { get; set; }
        public long? CatalogFieldID { get; set; }
        public long CatalogFieldType { get; set; }
    }

    public class ContractTodo : ContractRelatedEntryOneToMany<EFContractTodo>
    {
        public int? TodoTypeID { get; set; }
        public int? ActivityID { get; set; }
        public string AlertTitle { get; set; }
        public string AlertDescription { get; set; }
        public Guid? CustomAlertGUID { get; set; }
        public long MsgTypeID { get; set; }
        public DateTime? TodoDate { get; set; }
        public DateTime? TodoTime { get; set; }
        public bool Done { get; set; }
        public string ExternalID { get; set; }
        
        public List<ContractTodoRecipient> ContractTodoRecipients { get; set; }
        public ContractTodo()
            : base()
        {
            // Starting with an empty list lets UpdateEntity iterate recipients on a newly created
            // to-do without a null check.
            ContractTodoRecipients = new List<ContractTodoRecipient>();
        }

        /// <summary>
        /// List is the parent contract's collection of to-do rows and ContextEntities is the
        /// matching DbSet; a new row is attached only through List, tagged with ContractID and
        /// OrganizationIdentifier.
        /// </summary>
        internal override Exception UpdateEntity(ref TopContractsV01Entities Context
            , ICollection<EFContractTodo> List, DbSet<EFContractTodo> ContextEntities
            , long ContractID, Guid OrganizationIdentifier)
        {
            Exception e = null;
            EFContractTodo efContractTodo = null;
            try
            {
                // An entry that is both new and deleted gets no row; efContractTodo stays null and
                // the deleted branch below returns without touching the context.
                if (this.New && !this.Deleted)
                {
                    efContractTodo = new EFContractTodo();
                    efContractTodo.ParentIdentifier = ContractID;
                    efContractTodo.OrganizationIdentifier = OrganizationIdentifier;
                    List.Add(efContractTodo);
                }

                // An existing entry is matched by EntryIdentifier == EntryId; if no row matches,
                // it stays null and the following steps throw, and that exception, like
                // SingleOrDefault's on two matches, is what the catch returns.
                if (!this.New)
                    efContractTodo = List.Where(ca => ca.EntryIdentifier == EntryId).SingleOrDefault();

                if (this.Deleted)
                {
                    if (this.New)
                        return null;

                    foreach (var item in Context.ContractTodoRecipients.Where(ent => ent.TodoID == EntryId ))
                    {
                        Context.ContractTodoRecipients.Remove(item);
                    }
                    

                    ContextEntities.Remove(efContractTodo);
                    return null;
                }

                foreach (ContractTodoRecipient ctunit in this.ContractTodoRecipients)
                {
                    if ((e = ctunit.UpdateEntity(ref Context, efContractTodo.ContractTodoRecipients
                        , Context.ContractTodoRecipients, efContractTodo.TodoID, OrganizationIdentifier)) != null)
                        return e;
                }

                if ((e = this.UpdateEntityInherited(ref efContractTodo, ContractID)) != null)
                    return e;

            }
            catch (Exception ex) { return ex; }

            return null;
        }

        /// <summary>
        /// Loads from a row; each recipient is wrapped with the same contextOrConnectionString so
        /// it reads from the same source.
        /// </summary>
        internal ContractTodo(EFContractTodo efContractTodo, object contextOrConnectionString = null)
            : base(efContractTodo, contextOrConnectionString)
        {
            this.ExternalID = efContractTodo.ExternalID;
            this.TodoTypeID = (int?)efContractTodo.TodoTypeID;
            // With ActivityID set, the title comes from the linked ContractActivity's ActivityName
            // instead of the stored AlertTitle.
            this.AlertTitle = efContractTodo.ActivityID != null? efContractTodo.ContractActivity.ActivityName: efContractTodo.AlertTitle;
            this.AlertDescription = efContractTodo.AlertDescription;
            this.ActivityID = (int?)efContractTodo.ActivityID;
            this.CustomAlertGUID = efContractTodo.CustomAlertGUID;
            this.MsgTypeID = efContractTodo.MsgTypeID;
            this.TodoDate = efContractTodo.TodoDate;
            this.TodoTime = efContractTodo.TodoTime;
            this.Done = efContractTodo.Done;
                
            this.ContractTodoRecipients = new List<ContractTodoRecipient>();
            this.ContractTodoRecipients.AddRange(efContractTodo.ContractTodoRecipients.Select(ca => new ContractTodoRecipient(ca, contextOrConnectionString)));
            
        }
        protected override Exception UpdateEntityInherited(ref EFContractTodo efContractTodo, long ParentID) 
        {
            try
            {
                
                efContractTodo.ExternalID = this.ExternalID;
                efContractTodo.ActivityID = ((long?)ActivityID);
                efContractTodo.TodoTypeID = ((long?)TodoTypeID);

                // The activity name wins only when ActivityID is set and the row's
                // ContractActivity navigation is non-null; otherwise the caller's AlertTitle is
                // written, so ActivityID 5 with no loaded activity keeps AlertTitle.
                efContractTodo.AlertTitle = (this.ActivityID != null && efContractTodo.ContractActivity != null) ? efContractTodo.ContractActivity.ActivityName : AlertTitle;
                efContractTodo.AlertDescription = AlertDescription;
                efContractTodo.CustomAlertGUID = CustomAlertGUID;
                efContractTodo.MsgTypeID = MsgTypeID;
                efContractTodo.TodoDate = TodoDate;
                efContractTodo.TodoTime = TodoTime;
                efContractTodo.Done = Done;
            }
            catch (Exception e) { return e; }

            return null;
        }
        /// <summary>
        /// Returns not-done to-dos matching the activity, contract and UpdateUserID, or an empty
        /// list. A passed TopContractsV01Entities is reused, and anything else becomes a new
        /// context from Utilities.getTestEnvName; every result shares that context.
        /// </summary>
        public static List<ContractTodo> GetSameContractActivityToDos(long ActivityID, long ContractID, long UserID, object contextOrConnectionString = null)
        {
            List<ContractTodo> ctlst = new List<ContractTodo>();
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            foreach (var item in context.ContractTodos.Where(td => td.ActivityID == ActivityID && td.ContractID == ContractID
                && td.UpdateUserID == UserID && td.Done == false).ToList() )
            {
                ctlst.Add(new ContractTodo(item, context));
            }
            return ctlst;
        }

    }

    /// <summary>
    /// Link entry that carries only RoleID on top of the many-to-many base; saving copies RoleID
    /// onto the row.
    /// </summary>
    public class ContractUser : ContractRelatedEntryManyToMany<EFContractUser>
    {
        public long RoleID { get; set; }
        public ContractUser()
            : base()
        {

        }

        internal ContractUser(EFContractUser entity, object contextOrConnectionString = null)
            : base(entity, contextOrConnectionString)
        {
            this.RoleID = entity.RoleID;
        }

        protected override Exception UpdateEntityInherited(ref EFContractUser entity, long ParentID)
        {
            try
            {
                entity.RoleID = this.RoleID;
            }
            catch (Exception e) { return e; }

            return null;
        }
    }

    public class ContractTodoUnit : ContractRelatedEntryManyToMany<EFContractTodoUnit>
    {
        [XmlIgnore]
        public string UnitName { get; internal set; }

        public ContractTodoUnit()
            : base()
        {

        }

        /// <summary>
        /// UnitName is the DescShort of the organization language row whose trimmed CultureId
        /// equals CultureIdentifier. No match or several matches throw inside the try, the empty
        /// catch swallows it, and UnitName stays null.
        /// </summary>
        internal ContractTodoUnit(EFContractTodoUnit entity, string CultureIdentifier, object contextOrConnectionString = null)
            : base(entity, contextOrConnectionString)
        {
            OrganizationLNG orglng = null;
            try
            {
                orglng = entity.Organization.OrganizationLNGs.Where(lng => lng.CultureId.Trim() == CultureIdentifier).SingleOrDefault();
                this.UnitName = orglng.DescShort;
            }
            catch { }
        }

        /// <summary>
        /// Writes nothing to the row; UnitName is only filled when loading.
        /// </summary>
        protected override Exception UpdateEntityInherited(ref EFContractTodoUnit entity, long ParentID)
        {
            return null;
        }
    }
}
