/*
 * Maps field groups, together with their role and contract-type visibility and their fields,
 * between FieldGroupDto objects and FieldGroup records, and builds groups for tests. FieldGroups
 * turns each DTO into a FieldGroup and hands down the culture, so each group builds a
 * FieldsContainer of its fields. GetDtoList walks back down, asking each group's container for its
 * field DTOs. Two DTO properties are renamed on the way: ContractTypeIDsVisible becomes
 * MappedContractTypeIDs, and VisibleToAllContractTypes becomes MappedToAllContractTypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelneVio;
using AlveNia;

namespace DralaLix
{
    /// <summary>
    /// The XML root name differs from the class name, so serialized documents start with
    /// FieldGroupsOfItems.
    /// </summary>
    [Serializable]
    [XmlRoot("FieldGroupsOfItems")]
    public class FieldGroups : SystemTableBase
    {
        public List<FieldGroup> Records;

        public FieldGroups(string CultureIdentifier, List<FieldGroupDto> records = null) : base(CultureIdentifier)
        {
            Records = new List<FieldGroup>();
            if (records != null)
            {
                foreach (var r in records)
                {
                    // The culture is passed down so each group's nested field container uses the
                    // same one.
                    Records.Add(new FieldGroup(r,CultureIdentifier));
                }
            }
        }

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer; Records starts as an empty list.
        /// </summary>
        public FieldGroups()
        {
            Records = new List<FieldGroup>();
        }

        public List<FieldGroupDto> GetDtoList()
        {
            var recordDtos = new List<FieldGroupDto>();

            FieldGroupDto temp_dto;
            foreach (var x in Records)
            {
                temp_dto = new FieldGroupDto();
                temp_dto.Deleted = x.Deleted;
                temp_dto.DisplayOrder = x.DisplayOrder;
                temp_dto.ExternalID = x.ExternalID;
                temp_dto.ID = x.ID;
                temp_dto.Inactive = x.Inactive;
                temp_dto.Locked = x.Locked;
                temp_dto.New = x.New;
                temp_dto.EntryTexts = new List<SysTableEntryText>
                                        {
                                            new SysTableEntryText
                                                {
                                                    DescLong = x.LongDescription,
                                                    DescShort = x.ShortDescription
                                                }
                                        };
                // The ID lists are assigned by reference, so the DTO and the record share the same
                // List objects afterwards.
                temp_dto.RoleIDsVisible = x.RoleIDsVisible;
                temp_dto.RoleIDsEditable = x.RoleIDsEditable;
                temp_dto.ContractTypeIDsVisible = x.MappedContractTypeIDs;
                temp_dto.VisibleToAllRoles = x.VisibleToAllRoles;
                temp_dto.VisibleToAllContractTypes = x.MappedToAllContractTypes;
                temp_dto.SingleRecord = x.SingleRecord;
                temp_dto.DisplayIndependent = x.DisplayIndependent;
                // GroupFields is null only when the container is null, as for a group built by the
                // test builder without fields; groups built from DTOs always have a container.
                temp_dto.GroupFields = x.FieldsContainer != null ? x.FieldsContainer.GetDtoList() : null;
                recordDtos.Add(temp_dto);
            }
            return recordDtos;
        }
    }

    public class FieldGroup : SystemTableRecord
    {
        /// <summary>
        /// The test builder stores null here instead of an empty list, and then sets the matching
        /// all-flag.
        /// </summary>
        public List<long> RoleIDsVisible;
        public List<long> RoleIDsEditable;
        public List<long> MappedContractTypeIDs;
        public bool VisibleToAllRoles { get; set; }
        public bool MappedToAllContractTypes { get; set; }
        public bool SingleRecord { get; set; }
        public bool DisplayIndependent { get; set; }
        public FieldsContainer FieldsContainer { get; set; }

        public FieldGroup()
        {
        }

        /// <summary>
        /// Always creates a FieldsContainer, even when GroupFields is null, so a group read from
        /// DTOs has an empty but usable container and the Add methods work on it.
        /// </summary>
        public FieldGroup(FieldGroupDto BaseDtoRecord, string CultureIdentifier) : base(BaseDtoRecord)
        {
            RoleIDsVisible = BaseDtoRecord.RoleIDsVisible;
            RoleIDsEditable = BaseDtoRecord.RoleIDsEditable;
            MappedContractTypeIDs = BaseDtoRecord.ContractTypeIDsVisible;
            VisibleToAllRoles = BaseDtoRecord.VisibleToAllRoles;
            MappedToAllContractTypes = BaseDtoRecord.VisibleToAllContractTypes;
            SingleRecord = BaseDtoRecord.SingleRecord;
            DisplayIndependent = BaseDtoRecord.DisplayIndependent;
            FieldsContainer = new FieldsContainer(CultureIdentifier, BaseDtoRecord.GroupFields);
        }

        /// <summary>
        /// Builds a group with unique descriptions and ExternalID and a random DisplayOrder in 1 to
        /// 999. Its ID is one step past newFieldGroupID through IncrementID, e.g. 5 gives 6 and 0
        /// gives -1. The newFieldGroupID variable itself is not changed here.
        /// </summary>
        public static FieldGroup PrepareFieldGroupForTest(ref int newFieldGroupID,bool SingleRecord, bool DisplayIndependent, FieldsContainer fieldsToCreate = null,
                                                    List<long> MappedContractTypeIDs = null, List<long> RoleIDsVisible = null, List<long> RoleIDsEditable = null,
                                                    bool Inactive = false, bool Locked = false)
        {
            var CallerIdentity = Tests.GetCallerIdentity();

            var record = new FieldGroup();
            var stamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            var rnd = new Random();
            
            record.Deleted = false;
            record.New = true;
            record.DisplayOrder = rnd.Next(1, 1000);
            record.ExternalID = "External ID " + Guid.NewGuid();
            record.Inactive = Inactive;
            record.Locked = Locked;
            record.LongDescription = "Field Group Description" + stamp;
            record.ShortDescription = "Field Group from " + CallerIdentity + " created at " + stamp;
            record.FieldsContainer = fieldsToCreate;
            record.ID = new Field().IncrementID(newFieldGroupID);

            // A null or empty contract-type list means all contract types. For example, an empty
            // list stores null and sets MappedToAllContractTypes to true, while {4, 7} is stored
            // with the flag left false.
            record.MappedContractTypeIDs = null;
            record.MappedToAllContractTypes = false;
            if (MappedContractTypeIDs != null && MappedContractTypeIDs.Count > 0)
            {
                record.MappedContractTypeIDs = MappedContractTypeIDs;
            }
            if (record.MappedContractTypeIDs == null)
            {
                record.MappedToAllContractTypes = true;
            }

            record.RoleIDsVisible = null;
            record.RoleIDsEditable = null;
            record.VisibleToAllRoles = false; // Actually, if both RoleIDsVisible and RoleIDsEditable are null we consider VisibleToAllRoles = true
            // Each role list is kept only if it is non-empty. Passing only RoleIDsEditable {3}
            // stores that list, leaves RoleIDsVisible null, and VisibleToAllRoles stays false.
            if (RoleIDsVisible != null && RoleIDsVisible.Count > 0)
            {
                record.RoleIDsVisible = RoleIDsVisible;
            }
            if (RoleIDsEditable != null && RoleIDsEditable.Count > 0)
            {
                record.RoleIDsEditable = RoleIDsEditable;
            }
            if (record.RoleIDsVisible == null && record.RoleIDsEditable == null)
            {
                record.VisibleToAllRoles = true;
            }

            record.SingleRecord = SingleRecord;
            record.DisplayIndependent = DisplayIndependent;
            
            return record;
        }

        /// <summary>
        /// Does nothing, without error, when the group has no container, e.g. after the
        /// parameterless constructor.
        /// </summary>
        public void AddSingleFieldToGroup(Field newField)
        {
            if (FieldsContainer != null)
            {
                FieldsContainer.Records.Add(newField);
            }
        }

        /// <summary>
        /// Appends to the existing container and does nothing when there is none. A null newFields
        /// list throws ArgumentNullException from AddRange if a container exists.
        /// </summary>
        public void AddMultipleFieldsToGroup(List<Field> newFields)
        {
            if (FieldsContainer != null)
            {
                FieldsContainer.Records.AddRange(newFields);
            }
        }

        /// <summary>
        /// Unlike the overload above, this replaces the whole container instead of appending,
        /// dropping any fields already in the group.
        /// </summary>
        public void AddMultipleFieldsToGroup(FieldsContainer fieldsContainer)
        {
            FieldsContainer = fieldsContainer;
        }
    }
}
