/*
 * Converts a FieldGroup system-table entry into a transfer object carrying its visibility rules
 * and its fields. The entry constructor lets the base copy shared data, creates empty ID and field
 * lists, copies the group flags, adds role and contract-type IDs only when the matching
 * visible-to-all flag is false, and then converts every field of the group through FieldDto, which
 * in turn converts each field's list items and nested defaults.
 */
using System.Collections.Generic;
using System.Linq;


using AlveNia.SystemTables;
using BelneVio;

namespace AlveNia
{
    public class FieldGroupDto : SysTableEntryBaseDto
    {
        #region properties
        public List<long> RoleIDsVisible { get; set; }

        public List<long> RoleIDsEditable { get; set; }

        public List<long> ContractTypeIDsVisible { get; set; }

        public bool VisibleToAllRoles { get; set; }

        public bool VisibleToAllContractTypes { get; set; }

        /// <summary>
        /// If true this section will show as a table without the ability to add new ones.
        /// </summary>
        public bool SingleRecord { get; set; }

        public List<FieldDto> GroupFields { get; set; }
        public bool DisplayIndependent { get; set; }
        /// <summary>
        /// Settable only from inside this assembly; the entry constructor fills it from the
        /// FieldGroup.
        /// </summary>
        public long MaxPageSize { get; internal set; }
        #endregion properties

        #region constructors
        /// <summary>
        /// Called before any copying so all four lists exist, empty, even for an entry that is not
        /// a FieldGroup.
        /// </summary>
        private void initLists()
        {
            RoleIDsVisible = new List<long>();
            RoleIDsEditable = new List<long>();
            ContractTypeIDsVisible = new List<long>();
            GroupFields = new List<FieldDto>();
        }

        public FieldGroupDto()
            : base()
        {
            initLists();
        }

        public FieldGroupDto(SysTableEntryBase baseEntry)
            : base(baseEntry)
        {
            initLists();
            if (baseEntry is AlveNia.SystemTables.FieldGroup)
            {
                AlveNia.SystemTables.FieldGroup entry = (AlveNia.SystemTables.FieldGroup)baseEntry;

                this.VisibleToAllContractTypes = ((AlveNia.SystemTables.FieldGroup)baseEntry).VisibleToAllContractTypes;
                this.VisibleToAllRoles = ((AlveNia.SystemTables.FieldGroup)baseEntry).VisibleToAllRoles;
                this.SingleRecord = ((AlveNia.SystemTables.FieldGroup)baseEntry).SingleRecord;
                this.DisplayIndependent = ((AlveNia.SystemTables.FieldGroup)baseEntry).DisplayIndependent;
                this.MaxPageSize = ((AlveNia.SystemTables.FieldGroup)baseEntry).MaxPageSize;

                if (!this.VisibleToAllContractTypes) // possibly redundant, as RoleIDs should be empty anyway
                {
                    // contract types
                    ContractTypeIDsVisible.AddRange(entry.ContractTypeIDsVisible);
                }

                if (!this.VisibleToAllRoles) // possibly redundant, as RoleIDs should be empty anyway
                {
                    // roles
                    RoleIDsVisible.AddRange(entry.RoleIDsVisible);
                    // Editable role IDs sit inside the same check, so when VisibleToAllRoles is
                    // true both role lists stay empty.
                    RoleIDsEditable.AddRange(entry.RoleIDsEditable);
                }

                // add fields - creates a MASSIVE extra array of objects
                foreach (AlveNia.SystemTables.Field fld in entry.GroupFields.Entries)
                {
                    // Fields are added in the order of GroupFields.Entries, one FieldDto each.
                    GroupFields.Add(new FieldDto(fld));
                }
            }
        }

        /// <summary>
        /// Maps each FieldGroup to a FieldGroupDto in input order; a null list throws from Cast.
        /// </summary>
        public static List<FieldGroupDto> CreateListFromFieldGroups(List<AlveNia.SystemTables.FieldGroup> list)
        {
            var BaseList = list.Cast<SysTableEntryBaseOfBase>().ToList();
            SysTableEntryBaseDto.CreateListFromSysTableEntryBase(BaseList);

            var resList = new List<FieldGroupDto>();
            FieldGroupDto entry;
            foreach (AlveNia.SystemTables.FieldGroup entryOrg in list)
            {
                entry = new FieldGroupDto(entryOrg);
                resList.Add(entry);
            }
            return resList;
        }
        #endregion constructors

    }
}
