/*
 * Contract row shaped for Entity Framework (System.Data.Entity): scalar properties hold the row's
 * columns, and virtual reference and collection properties expose related rows. The constructor
 * fills every collection with an empty HashSet, so a new Contract can take children before it is
 * saved and callers can enumerate its collections without null checks. Unlike the child entry
 * types, Contract does not derive from EFContractRelatedEntryWithUpdate, so it has no
 * UpdatingUserID or UpdatingDate members.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Entity;
    

    

    public class Contract
    {
        /// <summary>
        /// Only the collections are initialized here; single references such as Contract1,
        /// ContractType, Currency and Status stay null until assigned or loaded.
        /// </summary>
        public Contract()
        {
            ContractActivities = new HashSet<ContractActivity>();
            ContractApplications = new HashSet<ContractApplication>();
            ContractDocs = new HashSet<ContractDoc>();
            ContractFields = new HashSet<ContractField>();
            ContractGalleries = new HashSet<ContractGallery>();
            ContractRelations = new HashSet<ContractRelation>();
            // ContractRelations and ContractRelations1 are distinct sets of the same type, so
            // adding a relation to one does not make it appear in the other.
            ContractRelations1 = new HashSet<ContractRelation>();
            Contracts1 = new HashSet<Contract>();
            ContractTodos = new HashSet<ContractTodo>();
            ContractUnits = new HashSet<ContractUnit>();
            ContractUsers = new HashSet<ContractUser>();
            TemplateContractsFieldGroupsMapForClonings = new HashSet<TemplateContractsFieldGroupsMapForCloning>();
            TemplateContractsInfoes = new HashSet<TemplateContractsInfo>();
        }
    
        public long ContractID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// ParentContractID, StatusID, DisplayCurrencyID and OwnerUnitID are nullable and read null
        /// when unset, whereas ContractTypeID is a plain long and defaults to 0.
        /// </summary>
        public Nullable<long> ParentContractID { get; set; }
        public long ContractTypeID { get; set; }
        public Nullable<long> StatusID { get; set; }
        public Nullable<long> DisplayCurrencyID { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        /// <summary>
        /// CustomType and IsTemplate are bool?, so code reading them must handle null as well as
        /// true and false.
        /// </summary>
        public Nullable<bool> CustomType { get; set; }
        public Nullable<bool> IsTemplate { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<long> OwnerUnitID { get; set; }
    
        public virtual AppSetting AppSetting { get; set; }
        public virtual ICollection<ContractActivity> ContractActivities { get; set; }
        public virtual ICollection<ContractApplication> ContractApplications { get; set; }
        public virtual ICollection<ContractDoc> ContractDocs { get; set; }
        public virtual ICollection<ContractField> ContractFields { get; set; }
        public virtual ICollection<ContractGallery> ContractGalleries { get; set; }
        public virtual ICollection<ContractRelation> ContractRelations { get; set; }
        public virtual ICollection<ContractRelation> ContractRelations1 { get; set; }
        /// <summary>
        /// Contracts1 and Contract1 both have Contract as their type, so one contract can hold a
        /// single Contract reference and a collection of others.
        /// </summary>
        public virtual ICollection<Contract> Contracts1 { get; set; }
        public virtual Contract Contract1 { get; set; }
        public virtual ContractType ContractType { get; set; }
        public virtual Currency Currency { get; set; }
        public virtual Organization Organization { get; set; }
        public virtual Status Status { get; set; }
        public virtual ICollection<ContractTodo> ContractTodos { get; set; }
        public virtual ICollection<ContractUnit> ContractUnits { get; set; }
        public virtual ContractUpdateDetail ContractUpdateDetail { get; set; }
        public virtual ICollection<ContractUser> ContractUsers { get; set; }
        public virtual ICollection<TemplateContractsFieldGroupsMapForCloning> TemplateContractsFieldGroupsMapForClonings { get; set; }
        public virtual ICollection<TemplateContractsInfo> TemplateContractsInfoes { get; set; }
    }
}
