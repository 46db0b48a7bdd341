/*
 * Edits the fields of one field group inside a contract, where the group is picked by its EntryId
 * and each field's RecordCounter says which record of the group it belongs to. Each method works
 * on the contract passed by ref and changes its field objects in place. A RecordCounter of -999999
 * marks a group whose only record has been emptied rather than removed.
 * DeleteRecordOfFieldsFromGroup sets that marker when it deletes the last record left, and
 * AddNewRecordOfFieldsInGroup turns such a group back into record 1 instead of appending.
 */
namespace DralaLix
{
    using AlveNia;
    using System.Collections.Generic;
    using System.Linq;

    public class ContractFieldGroups
    {
        public void AddFieldValuesForSingleRecordGroup(long GroupID, ref AlveNia.Contract sourceContract)
        {
            //retrieve all fields from the single record group
            foreach (AlveNia.ContractField field in sourceContract.ContractFieldGroups.SingleOrDefault(fg => fg.EntryId == GroupID).ContractFields.ToList())
            {
            }
        }

        public void ModifyFieldValuesForSingleRecordGroup(long GroupID, ref AlveNia.Contract sourceContract, List<long> FieldIDsToModify = null)
        {
            if (FieldIDsToModify != null)
            {
                if (FieldIDsToModify.Count > 0)
                {
                    foreach (AlveNia.ContractField field in sourceContract.ContractFieldGroups.SingleOrDefault(fg => fg.EntryId == GroupID).ContractFields.ToList())
                    {
                    }
                }
            }
            else
            {
                foreach (AlveNia.ContractField field in sourceContract.ContractFieldGroups.SingleOrDefault(fg => fg.EntryId == GroupID).ContractFields.ToList())
                {
                }
            }
        }

        /// <summary>
        /// Sets FieldValue to an empty string on the group's fields. A null list clears every
        /// field, a non-empty list clears only fields whose EntryId is in it, and an empty list
        /// clears none. Record counters and flags are left unchanged.
        /// </summary>
        public void RemoveFieldValuesForSingleRecordGroup(long GroupID, ref AlveNia.Contract sourceContract, List<long> FieldIDsToModify = null)
        {
            if (FieldIDsToModify != null)
            {
                if (FieldIDsToModify.Count > 0)
                {
                    foreach (AlveNia.ContractField field in sourceContract.ContractFieldGroups.SingleOrDefault(fg => fg.EntryId == GroupID).ContractFields.ToList())
                    {
                        // Matching is on the field's own EntryId, so with IDs {5, 9} a field with
                        // EntryId 7 keeps its value.
                        if (FieldIDsToModify.Contains(field.EntryId))
                        {
                            field.FieldValue = string.Empty;
                        }
                    }
                }
            }
            else
            {
                foreach (AlveNia.ContractField field in sourceContract.ContractFieldGroups.SingleOrDefault(fg => fg.EntryId == GroupID).ContractFields.ToList())
                {
                    field.FieldValue = string.Empty;
                }
            }
        }

        /// <summary>
        /// Creates one new field for every field currently in the group, each with the next record
        /// counter, New true and Deleted false. The new fields get no other values set here.
        /// </summary>
        public void AddNewRecordOfFieldsInGroup(long GroupID, ref AlveNia.Contract sourceContract)
        {
            List<AlveNia.ContractField> newFields = new List<AlveNia.ContractField>();

            // The maximum counts Deleted fields too. For counters 1, 1, 2, 2 it is 2, so every new
            // field gets counter 3.
            long maxRecordCounter = sourceContract.ContractFieldGroups.SingleOrDefault(fg => fg.EntryId == GroupID).ContractFields.Max(fld => fld.RecordCounter);

            foreach (AlveNia.ContractField field in sourceContract.ContractFieldGroups.SingleOrDefault(fg => fg.EntryId == GroupID).ContractFields.ToList())
            {
                // When the maximum is the -999999 marker, every field in the group carries it.
                // Those fields are reused as record 1, and nothing is appended.
                if (maxRecordCounter == -999999L)
                {
                    field.RecordCounter = 1L;
                }
                else
                {
                    AlveNia.ContractField newField = new AlveNia.ContractField();
                    newField.RecordCounter = maxRecordCounter + 1L;
                    newField.New = true;
                    newField.Deleted = false;
                    newFields.Add(newField);
                }
            }

            // The new fields are added only after the loop, which enumerates a ToList snapshot, so
            // they are never visited or counted themselves. In the marker case the list is empty
            // and the group keeps its size.
            ContractFieldGroup group = sourceContract.ContractFieldGroups.SingleOrDefault(fg => fg.EntryId == GroupID);
            group.ContractFields.AddRange(newFields);
        }

        public void ModifyFieldValuesForSingleRecordGroup(long GroupID, long RecordCounter, ref AlveNia.Contract sourceContract, List<long> FieldIDsToModify = null)
        {
            if (FieldIDsToModify != null)
            {
                if (FieldIDsToModify.Count > 0)
                {
                    foreach (AlveNia.ContractField field in sourceContract.ContractFieldGroups.SingleOrDefault(fg => fg.EntryId == GroupID).ContractFields.Where(fld => fld.RecordCounter == RecordCounter).ToList())
                    {
                    }
                }
            }
            else
            {
                foreach (AlveNia.ContractField field in sourceContract.ContractFieldGroups.SingleOrDefault(fg => fg.EntryId == GroupID).ContractFields.Where(fld => fld.RecordCounter == RecordCounter).ToList())
                {
                }
            }
        }

        /// <summary>
        /// Removes record RecordCounterValue. Its fields are flagged Deleted unless this is the
        /// last record not flagged Deleted. In that case the fields are emptied and given the
        /// -999999 marker, so the group keeps one blank record.
        /// </summary>
        public void DeleteRecordOfFieldsFromGroup(long GroupID, long RecordCounterValue, ref AlveNia.Contract sourceContract)
        {
            foreach (AlveNia.ContractField field in sourceContract.ContractFieldGroups.SingleOrDefault(fg => fg.EntryId == GroupID).ContractFields.Where(fld => fld.RecordCounter == RecordCounterValue).ToList())
            {
                // The highest counter of the fields not flagged Deleted is recalculated for each
                // field. Fields still unchanged keep the maximum at 1 until the last of them has
                // been marked, so every field of a sole record is treated the same way.
                long maxRecordCounter = sourceContract.ContractFieldGroups.SingleOrDefault(fg => fg.EntryId == GroupID).ContractFields.Where(fld => !fld.Deleted).Max(fld => fld.RecordCounter);

                // With records 1 and 2, deleting 2 finds a maximum of 2, so its fields are flagged
                // Deleted. A later delete of 1 finds a maximum of 1, so record 1 is emptied and
                // marked. Deleting 1 first also finds 2 and flags record 1 Deleted.
                if (maxRecordCounter == 1L)
                {
                    // Deleted stays false, so these fields remain in the group.
                    // AddNewRecordOfFieldsInGroup checks this marker to reuse them as record 1.
                    field.RecordCounter = -999999L;
                    field.FieldValue = string.Empty;
                }
                else
                {
                    field.Deleted = true;
                }
            }
        }
    }
}
