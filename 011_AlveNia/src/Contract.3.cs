using System;
using System.Linq;

namespace AlveNia
{
    public partial class Contract
    {
        /// <summary>
        /// A new record of a catalogue (the catalogue sync's new records): of the catalogue's type,
        /// owned by the given user, holding an empty field for each field of the type's field
        /// groups, which the sync then fills. The access identifier and preferences are not read.
        /// </summary>
        public Contract(Guid organizationID, string accessIdentifier, long contractTypeID, long statusID, long ownerID, long id, object userPrefs)
            : this(organizationID, null, contractTypeID, statusID, ownerID, 0)
        {
            ID = id;
            CyleFen.TopContractsV01Entities context = new CyleFen.TopContractsV01Entities();
            foreach (CyleFen.FieldGroupsContractTypesMAP map in context.FieldGroupsContractTypesMAPs.Where(m => m.ContractTypeID == contractTypeID).ToList())
            {
                ContractFieldGroup group = new ContractFieldGroup() { New = true, EntryId = map.FieldGroupID };
                group.ContractFields.AddRange(map.FieldGroup.Fields.Select(f => new ContractField() { New = true, EntryId = f.FieldID, FieldType = (BelneVio.FieldTypes)f.FieldType, RecordCounter = 1 }));
                ContractFieldGroups.Add(group);
            }
        }
    }
}
