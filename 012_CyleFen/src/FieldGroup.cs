/*
 * Describes one group of fields as a mutable data object, with settings, visibility bytes, display
 * flags, audit values and virtual links to its fields, per-culture texts, role and contract-type
 * maps and cloning maps. The constructor gives every collection property an empty HashSet, and
 * EntryIdentifier mirrors FieldGroupID for code working through the generic base.
 * BelongsToContracts is the only member with logic. It walks the contract-type maps and the
 * ContractType each one points to, so those maps and references need to be populated before it is
 * read.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    public class FieldGroup : SysTableEntryExtension<FieldGroupsLNG>
    {
        /// <summary>
        /// Getter and setter both go straight to FieldGroupID, so writing 15 through either makes
        /// both read 15.
        /// </summary>
        public override Int64 EntryIdentifier
        {
            get
            {
                return this.FieldGroupID;
            }
            set
            {
                this.FieldGroupID = value;
            }
        }

        /// <summary>
        /// This method is to determine if a field group belongs to contracts or parent contracts. We cannot determine it by
        /// just looking up the FieldGroupContractTypesMDap because root contract types allow field groups to be mapped to null.
        /// </summary>
        public bool BelongsToContracts
        {
            // Worked out on every read, with nothing cached, so the answer changes as soon as the
            // map collection or a map's contract type changes.
            get
            {
                // Null only after a caller replaced the set the constructor created; that case
                // answers true without looking further.
                if (this.FieldGroupsContractTypesMAPs == null)
                {
                    return true;
                }
                // One map whose ContractType has no ParentContractTypeID is enough to answer
                // false. With parent ids {5, null} the result is false, and with {5, 7} it is
                // true. Reading mp.ContractType requires every map to have its ContractType
                // loaded.
                if (this.FieldGroupsContractTypesMAPs.Any(mp => !mp.ContractType.ParentContractTypeID.HasValue))
                {
                    return false;
                }
                // Reached when no map has a null parent id, which includes an empty collection, so
                // a new FieldGroup with no maps added answers true.
                return true;
            }
        }

        public FieldGroup()
        {
            this.ContractFields = new HashSet<ContractField>();
            this.ContractTypesFieldGroupsMapForClonings = new HashSet<ContractTypesFieldGroupsMapForCloning>();
            this.ContractTypesFieldGroupsMapForClonings1 = new HashSet<ContractTypesFieldGroupsMapForCloning>();
            this.FieldGroupsContractTypesMAPs = new HashSet<FieldGroupsContractTypesMAP>();
            this.FieldGroupsLNGs = new HashSet<FieldGroupsLNG>();
            this.FieldGroupsRolesMAPs = new HashSet<FieldGroupsRolesMAP>();
            this.FieldGroupUniqueIndexFields = new HashSet<FieldGroupUniqueIndexField>();
            this.Fields = new HashSet<Field>();
            this.FieldUIConditionActions = new HashSet<FieldUIConditionAction>();
            this.GroupListFieldsOrders = new HashSet<GroupListFieldsOrder>();
            this.TemplateContractsFieldGroupsMapForClonings = new HashSet<TemplateContractsFieldGroupsMapForCloning>();
            this.TemplateContractsFieldGroupsMapForClonings1 = new HashSet<TemplateContractsFieldGroupsMapForCloning>();
        }

        public long FieldGroupID
        {
            get;
            set;
        }

        public System.Guid OrganizationIdentifier
        {
            get;
            set;
        }

        /// <summary>
        /// ContractTypeVisibility and RolesVisibility are bytes from 0 to 255; nothing in this
        /// class gives their values a meaning or checks them.
        /// </summary>
        public byte ContractTypeVisibility
        {
            get;
            set;
        }

        public byte RolesVisibility
        {
            get;
            set;
        }

        public Nullable<int> DisplayOrder
        {
            get;
            set;
        }

        public bool Inactive
        {
            get;
            set;
        }

        public bool Locked
        {
            get;
            set;
        }

        public string ExternalID
        {
            get;
            set;
        }

        public byte[] TS
        {
            get;
            set;
        }

        public Nullable<bool> SingleRecord
        {
            get;
            set;
        }

        public Nullable<bool> DisplayInDescendants
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a group may have no parent group id. This class keeps no reference property
        /// for it and does not check that it differs from FieldGroupID.
        /// </summary>
        public Nullable<long> ParentGroupID
        {
            get;
            set;
        }

        public Nullable<bool> DisplayIndependent
        {
            get;
            set;
        }

        public Nullable<bool> HideFromContractSummary
        {
            get;
            set;
        }

        public Nullable<bool> HideFromContract
        {
            get;
            set;
        }

        public Nullable<bool> ShowInSearchResults
        {
            get;
            set;
        }

        public Nullable<bool> ShowInDashboardTable
        {
            get;
            set;
        }

        public Nullable<bool> HideFromParentContractSummary
        {
            get;
            set;
        }

        public Nullable<bool> HideFromParentContract
        {
            get;
            set;
        }

        /// <summary>
        /// No range check here; zero or negative values are kept as given.
        /// </summary>
        public Nullable<long> MaxPageSize
        {
            get;
            set;
        }

        public Nullable<System.DateTime> DateCreated
        {
            get;
            set;
        }

        public Nullable<System.DateTime> UpdateDate
        {
            get;
            set;
        }

        public Nullable<long> UpdateUserID
        {
            get;
            set;
        }

        public string ImageName
        {
            get;
            set;
        }

        public Nullable<Int32> ForeColor
        {
            get;
            set;
        }

        public Nullable<Int32> BackColor
        {
            get;
            set;
        }

        public virtual AppSetting AppSetting
        {
            get;
            set;
        }

        public virtual ICollection<ContractField> ContractFields
        {
            get;
            set;
        }

        /// <summary>
        /// The MapForClonings and MapForClonings1 pairs hold the same item type in two independent
        /// sets; adding to one does not affect the other.
        /// </summary>
        public virtual ICollection<ContractTypesFieldGroupsMapForCloning> ContractTypesFieldGroupsMapForClonings
        {
            get;
            set;
        }

        public virtual ICollection<ContractTypesFieldGroupsMapForCloning> ContractTypesFieldGroupsMapForClonings1
        {
            get;
            set;
        }

        public virtual User User
        {
            get;
            set;
        }

        /// <summary>
        /// This is the collection BelongsToContracts walks, and assigning null here makes that
        /// property answer true.
        /// </summary>
        public virtual ICollection<FieldGroupsContractTypesMAP> FieldGroupsContractTypesMAPs
        {
            get;
            set;
        }

        public virtual ICollection<FieldGroupsLNG> FieldGroupsLNGs
        {
            get;
            set;
        }

        public virtual ICollection<FieldGroupsRolesMAP> FieldGroupsRolesMAPs
        {
            get;
            set;
        }

        public virtual ICollection<FieldGroupUniqueIndexField> FieldGroupUniqueIndexFields
        {
            get;
            set;
        }

        public virtual ICollection<Field> Fields
        {
            get;
            set;
        }

        public virtual ICollection<FieldUIConditionAction> FieldUIConditionActions
        {
            get;
            set;
        }

        public virtual ICollection<GroupListFieldsOrder> GroupListFieldsOrders
        {
            get;
            set;
        }

        public virtual ICollection<TemplateContractsFieldGroupsMapForCloning> TemplateContractsFieldGroupsMapForClonings
        {
            get;
            set;
        }

        public virtual ICollection<TemplateContractsFieldGroupsMapForCloning> TemplateContractsFieldGroupsMapForClonings1
        {
            get;
            set;
        }
    }
}
