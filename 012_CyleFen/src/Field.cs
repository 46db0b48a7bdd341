/*
 * Describes one configurable field as a mutable data object. Scalar properties hold its settings,
 * display flags, numeric limits, colours and audit values, while virtual reference and collection
 * properties link it to its group, list items, per-culture texts, UI conditions and other Field
 * instances. The constructor gives every collection property an empty HashSet, so callers can add
 * to them at once without a null check. EntryIdentifier is a second route to FieldID for code that
 * works through the generic base. No member validates or cross-checks any value.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    public class Field : SysTableEntryExtension<FieldsLNG>
    {
        /// <summary>
        /// Reads and writes FieldID directly, so the two never differ: setting EntryIdentifier to
        /// 42 makes FieldID 42, and setting FieldID to 7 makes EntryIdentifier return 7.
        /// </summary>
        public override Int64 EntryIdentifier
        {
            get
            {
                return this.FieldID;
            }
            set
            {
                this.FieldID = value;
            }
        }

        /// <summary>
        /// Each set starts empty rather than null, but a caller that later assigns null to one of
        /// these properties loses that guarantee. A HashSet also ignores an Add of an item equal to
        /// one it already holds, and Add then returns false.
        /// </summary>
        public Field()
        {
            this.ContractFields = new HashSet<ContractField>();
            this.ContractFields1 = new HashSet<ContractField>();
            this.ContractTypesFieldsToCreateDefaults = new HashSet<ContractTypesFieldsToCreateDefault>();
            this.FieldGroupUniqueIndexFields = new HashSet<FieldGroupUniqueIndexField>();
            this.FieldListItems = new HashSet<FieldListItem>();
            this.Fields1 = new HashSet<Field>();
            this.Fields11 = new HashSet<Field>();
            this.FieldsFieldsToCreates = new HashSet<FieldsFieldsToCreate>();
            this.FieldsFieldsToCreates1 = new HashSet<FieldsFieldsToCreate>();
            this.FieldsLNGs = new HashSet<FieldsLNG>();
            this.FieldUIConditionActions = new HashSet<FieldUIConditionAction>();
            this.FieldUIConditions = new HashSet<FieldUICondition>();
            this.GroupListFieldsOrders = new HashSet<GroupListFieldsOrder>();
        }

        public long FieldID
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
        /// Kept apart from the FieldGroup reference; nothing in this class copies one into the
        /// other, so code that changes either must set the matching value itself.
        /// </summary>
        public long FieldGroupID
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a field may carry no order at all; code that sorts on it has to place null
        /// entries itself.
        /// </summary>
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

        /// <summary>
        /// A single byte, so only 0 through 255 fit; this class attaches no meaning or check to the
        /// value.
        /// </summary>
        public byte FieldType
        {
            get;
            set;
        }

        public Nullable<int> FieldLength
        {
            get;
            set;
        }

        /// <summary>
        /// Like the other Nullable&lt;bool&gt; settings here, this has three states, and null is
        /// distinct from false. GetValueOrDefault() reads null as false, while a test for == true
        /// treats null and false alike.
        /// </summary>
        public Nullable<bool> UseFirstAsDefault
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

        public Nullable<bool> Mandatory
        {
            get;
            set;
        }

        public Nullable<bool> AllowMultipleSelection
        {
            get;
            set;
        }

        /// <summary>
        /// MandatoryCurrencyID and MandatoryEventTypeID are nullable longs held apart from every
        /// reference property; nothing here ties them to the Currency or EventType objects.
        /// </summary>
        public Nullable<long> MandatoryCurrencyID
        {
            get;
            set;
        }

        public string DisplayFormat
        {
            get;
            set;
        }

        public Nullable<long> MandatoryEventTypeID
        {
            get;
            set;
        }

        public string Formula
        {
            get;
            set;
        }

        public Nullable<bool> IsCalculatedCurrency
        {
            get;
            set;
        }

        public Nullable<long> FieldIDForCurrency
        {
            get;
            set;
        }

        public Nullable<bool> AllowUnauthorizedUsers
        {
            get;
            set;
        }

        public Nullable<long> LinkedFieldID
        {
            get;
            set;
        }

        public Nullable<long> LinkedEntityID
        {
            get;
            set;
        }

        public string DefaultValue
        {
            get;
            set;
        }

        public Nullable<bool> IsWholeNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as single-precision float, which keeps about seven significant digits, so
        /// 123456789 is held as 123456792. No rule here keeps MinimumNumericValue at or below
        /// MaximumNumericValue.
        /// </summary>
        public Nullable<float> MinimumNumericValue
        {
            get;
            set;
        }

        public Nullable<float> MaximumNumericValue
        {
            get;
            set;
        }

        public Nullable<bool> HideFromContractSummaryTable
        {
            get;
            set;
        }

        public Nullable<bool> HideFromContractFullTable
        {
            get;
            set;
        }

        public Nullable<bool> HideFromParentContractSummaryTable
        {
            get;
            set;
        }

        public Nullable<bool> HideFromParentContractFullTable
        {
            get;
            set;
        }

        public Nullable<bool> HideFromContractViewDialog
        {
            get;
            set;
        }

        public Nullable<bool> HideFromContractEditDialog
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

        public Nullable<bool> PreventLinkingToEvent
        {
            get;
            set;
        }

        public Nullable<bool> PreventAddingNewEvent
        {
            get;
            set;
        }

        public Nullable<bool> PreventLinkingToDocument
        {
            get;
            set;
        }

        public Nullable<bool> PreventAddingNewDocument
        {
            get;
            set;
        }

        public Nullable<bool> AutoAddUserAsAuthorized
        {
            get;
            set;
        }

        public Nullable<bool> EnforceAddUserAsAuthorized
        {
            get;
            set;
        }

        /// <summary>
        /// DateCreated, UpdateDate and UpdateUserID are plain settable values; nothing in this
        /// class fills or refreshes them, so they hold only what callers assign.
        /// </summary>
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

        public Nullable<bool> HideDocumentName
        {
            get;
            set;
        }

        public Nullable<bool> HideEventName
        {
            get;
            set;
        }

        public Nullable<bool> ShowInCalendarView
        {
            get;
            set;
        }

        public Nullable<bool> Hidden
        {
            get;
            set;
        }

        public string ImageName
        {
            get;
            set;
        }

        public Nullable<Int32> ForeColorCaption
        {
            get;
            set;
        }

        public Nullable<Int32> BackColorCaption
        {
            get;
            set;
        }

        public Nullable<Int32> ForeColorValue
        {
            get;
            set;
        }

        public Nullable<Int32> BackColorValue
        {
            get;
            set;
        }

        /// <summary>
        /// AppSetting, ContractType, Currency, EventType, FieldGroup and User are not set by the
        /// constructor and stay null until assigned. Because they are virtual, a subclass can
        /// override them and the collections.
        /// </summary>
        public virtual AppSetting AppSetting
        {
            get;
            set;
        }

        /// <summary>
        /// ContractFields and ContractFields1 share one item type but are two distinct sets; an
        /// item added to one does not appear in the other.
        /// </summary>
        public virtual ICollection<ContractField> ContractFields
        {
            get;
            set;
        }

        public virtual ICollection<ContractField> ContractFields1
        {
            get;
            set;
        }

        public virtual ContractType ContractType
        {
            get;
            set;
        }

        public virtual ICollection<ContractTypesFieldsToCreateDefault> ContractTypesFieldsToCreateDefaults
        {
            get;
            set;
        }

        public virtual Currency Currency
        {
            get;
            set;
        }

        public virtual EventType EventType
        {
            get;
            set;
        }

        public virtual FieldGroup FieldGroup
        {
            get;
            set;
        }

        public virtual ICollection<FieldGroupUniqueIndexField> FieldGroupUniqueIndexFields
        {
            get;
            set;
        }

        public virtual ICollection<FieldListItem> FieldListItems
        {
            get;
            set;
        }

        /// <summary>
        /// Fields1 and Fields11 are collections of Field, and Field1 and Field2 are single Field
        /// references, so a Field links to other Field instances in two separate ways. Setting
        /// Field1 or Field2 on one object does not add it to any Fields1 or Fields11 set, and
        /// adding to a set does not set the reference.
        /// </summary>
        public virtual ICollection<Field> Fields1
        {
            get;
            set;
        }

        public virtual Field Field1
        {
            get;
            set;
        }

        public virtual ICollection<Field> Fields11
        {
            get;
            set;
        }

        public virtual Field Field2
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
        /// FieldsFieldsToCreates and FieldsFieldsToCreates1 are likewise separate sets of the same
        /// type, each created on its own in the constructor.
        /// </summary>
        public virtual ICollection<FieldsFieldsToCreate> FieldsFieldsToCreates
        {
            get;
            set;
        }

        public virtual ICollection<FieldsFieldsToCreate> FieldsFieldsToCreates1
        {
            get;
            set;
        }

        public virtual ICollection<FieldsLNG> FieldsLNGs
        {
            get;
            set;
        }

        public virtual ICollection<FieldUIConditionAction> FieldUIConditionActions
        {
            get;
            set;
        }

        public virtual ICollection<FieldUICondition> FieldUIConditions
        {
            get;
            set;
        }

        public virtual ICollection<GroupListFieldsOrder> GroupListFieldsOrders
        {
            get;
            set;
        }
    }
}
