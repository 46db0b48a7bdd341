/*
 * Loads the stored values of one contract field group and writes edited values back to the entity
 * context. The database constructor reads a group's rows for one contract, expanding each
 * entity-link field into one entry per default sub-field of the linked contract type; the
 * system-table constructor builds entries with no contract values. UpdateEntity then walks
 * ContractFields against the passed collection of rows: a match by field ID and record counter
 * updates or deletes that row, and an entry with no match is added as a new row with the next
 * record counter. DeleteDocumentandEvent and RemoveFileFromDirectory drop linked activities,
 * documents and their files. GetAutoNumberDisplayFormat and paddingZero produce the next
 * autonumber text. EntryId holds the group ID, and every lookup in UpdateEntity is filtered by it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyleFen;
using BelneVio;
using BelneVio.Diagnostics;
using System.Data.Entity;
using System.IO;
using AlveNia.RepositoryUtility;
using TopContractsStorage;

namespace AlveNia
{
    /// <summary>
    /// Holds one field group's entries. The constructors set EntryId and EntryOriginalId to the
    /// same group ID. UpdateEntity matches rows by EntryId and computes record counters with
    /// EntryOriginalId.
    /// </summary>
    public class ContractFieldGroup : ContractRelatedEntryManyToMany<CyleFen.ContractField>
    {
        /// <summary>
        /// Kept out of XML serialization. The constructors fill it in display order, and
        /// UpdateEntity reads each entry as the wanted state of one stored row.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<ContractField> ContractFields { get; set; }
            
        /// <summary>
        /// Parameter-less constructor
        /// </summary>
        public ContractFieldGroup()
            : base()
        {
            // A group made this way has no entries until a caller adds some. UpdateEntity on an
            // empty group only runs the final purge of deleted rows.
            ContractFields = new List<ContractField>();
        }


        /// <summary>
        /// The internal constructors call this instead of chaining to the parameterless one, so the
        /// list exists before they add entries.
        /// </summary>
        private void initLists()
        {
            ContractFields = new List<ContractField>();
        }

        /// <summary>
        /// Constructor for Contract-specific field group/fields, based on the Entity Framework model for a group of fields read from the database, 
        //  for use when it's known for sure to exist - will throw an exception if not
        /// </summary>
        /// <param name="context"></param>
        /// <param name="efContractField"></param>
        /// <param name="contractID"></param>
        internal ContractFieldGroup(TopContractsV01Entities context, FieldGroup efContractField, long contractID)
        {
            initLists();

            // Both keys start equal. UpdateEntity uses EntryId to pick this group's rows and
            // EntryOriginalId when it computes the next record counter of a new row.
            this.EntryId = efContractField.FieldGroupID;
            this.EntryOriginalId = efContractField.FieldGroupID;

            //construct list of field entries in this field group (instances of ContractField),
            //based on list of existing contract-field(s) instances in the database

            List<Field> groupFields = new List<Field>();

            // If any field in the group has no DisplayOrder, the whole group is sorted by the
            // short description in the current culture. This avoids mixing the two orders. A field
            // with no text in that culture sorts with a null key.
            if (efContractField.ContractFields.Any(fd => fd.Field.DisplayOrder == null))
            {
                // Each text row's CultureId is trimmed before it is compared, so a padded culture
                // code still matches the current culture.
                groupFields = efContractField.Fields.OrderBy(fdl => fdl.FieldsLNGs.FirstOrDefault(cul => cul.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)?.DescShort).ToList();
            }
            else
            {
                groupFields = efContractField.Fields.OrderBy(fd => fd.DisplayOrder).ToList();
            }

            // The fields are visited in the sorted order, so ContractFields keeps the group's
            // display order. A field's several stored rows stay next to each other.
            foreach (var fld in groupFields)
            {
                // An entity link is stored as one row per sub-field of the linked contract type,
                // so it is expanded here instead of being loaded as a single value.
                if (fld.FieldType == (byte)FieldTypes.EntityLink)
                {
                    // LinkedEntityID is used as a contract type ID here. The fields that the type
                    // creates by default become the sub-fields whose rows are looked up.
                    List<Field> listFields = context.ContractTypesFieldsToCreateDefaults.Where(fldid => fldid.ContractTypeID == fld.LinkedEntityID).Select(t => t.Field).ToList();
                    if (listFields.Count > 0)
                    {
                        // The group's rule also applies to the sub-fields: if one sub-field has no
                        // DisplayOrder, the whole list is sorted by its culture text.
                        if (listFields.Any(fd => fd.DisplayOrder == null))
                        {
                            listFields = listFields.OrderBy(fd => fd.FieldsLNGs.FirstOrDefault(cul => cul.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)?.DescShort).ToList();
                        }
                        else
                        {
                            listFields = listFields.OrderBy(fd => fd.DisplayOrder).ToList();
                        }
                    }
                    // If the contract type has no default fields, the loop does nothing and this
                    // entity-link field adds no entries.
                    foreach (var fldId in listFields.Select(t => t.FieldID))
                    {
                        //find and add the contract field instances of the list field which refer to the given catalog sub-field
                        foreach (var contractField in context.ContractFields.Where(u => (u.FieldID == fld.FieldID
                                                                                          && u.CatalogFieldID == fldId
                                                                                          && u.ContractID == contractID)))
                        {
                            // This constructor call gets a null context, unlike the one for plain
                            // fields below, so the catalog type and the list options are set by
                            // hand afterwards.
                            ContractField fldInstance = new ContractField(contractField, null);

                            // Field1's type is taken as the sub-field's own type. That type, not
                            // the link field's type, decides whether list options are loaded.
                            fldInstance.CatalogFieldType = (FieldTypes)contractField.Field1.FieldType;
                            if (fldInstance.CatalogFieldType == FieldTypes.ListSingle || fldInstance.CatalogFieldType == FieldTypes.ListMultiple)
                            {
                                //the catalog-options for the list
                                var additionalListField = new ContractField();
                                // fldInstance is passed by ref, so the call can set the list
                                // options on the entry that is added next. The new ContractField
                                // is only the object the call is made on.
                                additionalListField.InitListOptions(contractField.Field1, ref fldInstance);
                            }
                            this.ContractFields.Add(fldInstance);

                        }
                    }
                }
                else
                {
                    // Plain fields add one entry per stored row for this contract. A multi-record
                    // group therefore gives one entry for each record counter of the same field.
                    foreach (var contractField in context.ContractFields.Where(u => u.ContractID == contractID && u.FieldID == fld.FieldID))
                    {
                        // Unlike the sub-field path above, this constructor call gets the context.
                        this.ContractFields.Add(new ContractField(contractField, context));
                    }
                }

            }

        }

        /// <summary>
        /// Constructor for Contract-specific field group/fields, based on the Entity Framework model for a group of fields read from the system tables (Catalog tables), for use
        /// when it's known for sure to exist - will throw an exception if not
        /// </summary>
        /// <param name="fieldGroup"></param>
        internal ContractFieldGroup(SystemTables.FieldGroup fieldGroup, object contextOrConnectionString = null)
        {
            // The list must exist before the loop at the end adds entries.
            initLists();

            // A passed entity context is reused. Any other value, null included, goes to
            // Utilities.getTestEnvName, and a new context is built from its result.
            var context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            FieldGroup efFieldGroup = context.FieldGroups.Where(fldgrp => fldgrp.FieldGroupID == fieldGroup.ID).SingleOrDefault();

            // The system-table ID is cast to int for both keys, as the database constructor does
            // with FieldGroupID.
            this.EntryId = (int)fieldGroup.ID;
            this.EntryOriginalId = (int)fieldGroup.ID;

            //construct list of field entries in this field group (instances of ContractField),
            //based on list of existing field(s) instances in system tables
            var groupFields = new List<SystemTables.Field>();

            // The database constructor's ordering rule is applied to the catalog entries: one
            // entry with no DisplayOrder switches the whole group to culture-text order.
            if (fieldGroup.GroupFields.Entries.Any(x => x.DisplayOrder == null))
            {
                // A field with no text entry for the current culture sorts with a null key.
                groupFields = fieldGroup.GroupFields.Entries.OrderBy(e => e.EntryTexts.SingleOrDefault(o => o.Key == CultureRepositoryUtility.CurrentCultureID).Value?.DescShort).ToList();
            }
            else
            {
                groupFields = fieldGroup.GroupFields.Entries.OrderBy(e => e.DisplayOrder).ToList();
            }


            // Each catalog field becomes one entry with no stored contract values. Each entry is
            // built with the context chosen above.
            foreach (var e in groupFields)
            {
                var instance = new ContractField(e, context);
                this.ContractFields.Add(instance);
            }
        }

        /// <summary>
        /// Updates a passed set of fields (ContractFields) which are existoint for a particular field group
        /// use to update a group of fields of a contract
        /// </summary>
        /// <param name="Context"></param>
        /// <param name="List"></param>
        /// <param name="ContextEntities"></param>
        /// <param name="ContractID"></param>
        /// <param name="OrganizationIdentifier"></param>
        /// <returns></returns>
        internal override Exception UpdateEntity(ref TopContractsV01Entities Context, ICollection<CyleFen.ContractField> List, DbSet<CyleFen.ContractField> ContextEntities, long ContractID, Guid OrganizationIdentifier)
        {
            // this function is useful for adding ContractFields to a contract, or modifying existing fields on a contract.
            //NOTE: the instance of the field group calling this method defines the field group to be updated/modified/passed,
            // AND its EntryID is used IN the processing below

            Logger.WriteGeneralVerbose("ContractFieldsGroup class - updateEntity", "updating Field values of the contract fields of contractId {0}", ContractID);

            // One line per incoming row is collected into a single verbose log entry. The entries
            // show group, field and record counter before any change is made.
            string fieldsLog = "Fields being processed: " + Environment.NewLine;
            foreach (var field in List)
            {
                fieldsLog += string.Format("Field info: groupID-{0}, fieldID-{1}, RecordCounter-{2}", field.FieldGroupID, field.FieldID, field.RecordCounter) + Environment.NewLine;
            }
            Logger.WriteGeneralVerbose("ContractFieldsGroup class - updateEntity", fieldsLog);


            // SingleRecord decides two things: whether rows are matched without the record
            // counter, and whether rows marked Deleted are purged at the end.
            bool SingleRecord = false;

            // The catalog field groups are searched first and the item field groups second. Only
            // the value list of the first cache entry is read, and First throws if the cache is
            // empty.
            var fieldGroupsOfCatalogsCached = ApplicationCachedData.FieldGroupsOfCatalogsTemp.First();
            List<ContractFieldGroupCache> fieldGroupsOfCatalogs = fieldGroupsOfCatalogsCached.Value;
            if (fieldGroupsOfCatalogs.Any(fg => fg.EntryId == this.EntryId))
            {
                // Single throws if two cached groups have this EntryId, so the cache is expected
                // to hold each group once.
                SingleRecord = fieldGroupsOfCatalogs.Single(fg => fg.EntryId == this.EntryId).SingleRecord;
            }
            else
            {
                // If neither cache holds this group, SingleRecord stays false and the group is
                // handled as a multi-record group.
                var fieldGroupsOfItemsCached = ApplicationCachedData.FieldGroupsOfItemsTemp.First();
                fieldGroupsOfCatalogs = fieldGroupsOfItemsCached.Value;
                if (fieldGroupsOfCatalogs.Any(fg => fg.EntryId == this.EntryId))
                    SingleRecord = fieldGroupsOfCatalogs.Single(fg => fg.EntryId == this.EntryId).SingleRecord;
            }

            // The entry's field ID and record counter decide which path runs. If an incoming row
            // matches, that row is updated or deleted. If none matches, the entry is a new row.
            foreach (var field in ContractFields)
            {
                Logger.WriteGeneralVerbose("ContractFieldsGroup class - updateEntity", "Processing field {0} of group {1}", field.EntryId, field.FieldGroupID);

                //**********************************************
                //process the field group from the input fields
                //**********************************************
                if (List.Any(u => u.FieldID == field.EntryId && u.RecordCounter == field.RecordCounter))
                {
                    // A matched entity-link entry changes nothing at all. Only its sub-field
                    // entries, which carry other types, reach the update code.
                    if (field.FieldType != FieldTypes.EntityLink)
                    {
                        Logger.WriteGeneralVerbose("ContractFieldsGroup class - updateEntity", "Processing part A, this.SingleRecord= {0} ", SingleRecord);

                        CyleFen.ContractField ctFld = null;
                        //look it up by recordcounter if this is a multiple group of items, or by the group ID / field ID, of singular type
                        if (!SingleRecord)
                        {
                            // In a multi-record group the record counter picks the row. A
                            // CatalogFieldID of zero or less is compared as null, which is how a
                            // row without a sub-field is stored. SingleOrDefault throws if two
                            // rows match.
                            ctFld = List.Where(cfld => (cfld.FieldID == field.EntryId && cfld.FieldGroupID == this.EntryId && cfld.CatalogFieldID == (field.CatalogFieldID <= 0 ? (long?)null : field.CatalogFieldID) && cfld.RecordCounter == field.RecordCounter)).SingleOrDefault();
                        }
                        else
                        {
                            // In a single-record group the row is picked by field and sub-field
                            // alone, so an entry with any record counter updates the one row.
                            ctFld = List.Where(cfld => (cfld.FieldID == field.EntryId && cfld.FieldGroupID == this.EntryId && cfld.CatalogFieldID == (field.CatalogFieldID <= 0 ? (long?)null : field.CatalogFieldID))).SingleOrDefault();
                        }

                        // If no row of this group matches, for example because the incoming row
                        // has another FieldGroupID, the entry is skipped without error.
                        if (ctFld != null)
                        {
                            Logger.WriteGeneralVerbose("ContractFieldsGroup class - updateEntity", "Processing part B, Deleted = {0} ", field.Deleted);

                            if (field.Deleted == false)
                            {
                                // bType is the type that controls the date and autonumber
                                // handling. It is the field's own type, or for an entity link the
                                // type of its catalog sub-field.
                                byte bType = 0;

                                byte fldType = Context.Fields.Where(fld => fld.FieldID == field.EntryId).SingleOrDefault().FieldType;

                                if (fldType == (byte)FieldTypes.EntityLink)
                                {
                                    // get the catalog-based re-mapped type of the list
                                    bType = Context.Fields.Where(fld => fld.FieldID == field.CatalogFieldID).SingleOrDefault().FieldType;
                                }
                                else
                                {
                                    bType = fldType;
                                }

                                //a date field?
                                if (bType == (byte)FieldTypes.Date && !string.IsNullOrEmpty(field.FieldValue))
                                {
                                    Logger.WriteGeneralVerbose("ContractFieldsGroup class - updateEntity", "Processing part C, field.FieldValue = {0} ", field.FieldValue);

                                    DateTime date;

                                    // A sub-field that is some contract type's SelectorFieldID
                                    // keeps its text as entered. Every other date sub-field is
                                    // normalised.
                                    if (fldType == (byte)FieldTypes.EntityLink)
                                    {
                                        // check if it is not a contract type field - if it is, then the label can be arbitrary
                                        if (!Context.ContractTypes.Any(sfld => sfld.SelectorFieldID == (long?)field.CatalogFieldID))
                                        {
                                            // DateTime.Parse reads the text with the current
                                            // culture and throws on text it can't read. The stored
                                            // form is eight digits: year, then month, then day.
                                            date = DateTime.Parse(field.FieldValue);
                                            field.FieldValue = date.ToString("yyyyMMdd");
                                        }
                                    }
                                    else
                                    {
                                        // just a simple date
                                        date = DateTime.Parse(field.FieldValue);
                                        // A plain date field is normalised in the same way as a
                                        // sub-field.
                                        field.FieldValue = date.ToString("yyyyMMdd");
                                    }
                                }

                                //if field is autonumber
                                if (bType == (byte)FieldTypes.Autonumber)
                                {
                                    // The definition is loaded again because its DisplayFormat
                                    // holds the autonumber pattern.
                                    Field fields = Context.Fields.Where(fld => fld.FieldID == field.EntryId).SingleOrDefault();

                                    if (fields != null)
                                    {
                                        // An existing row gets an autonumber only in a
                                        // single-record group or when the entry's record counter
                                        // is positive.
                                        if (SingleRecord || field.RecordCounter > 0)
                                        {
                                            // autoNumberval becomes the highest number used so far
                                            // for this field. It starts with the maximum among the
                                            // incoming rows and is raised to the stored maximum
                                            // over all contracts when that is larger or the
                                            // incoming maximum is 0. Example: an incoming max of 3
                                            // and a stored max of 7 give 7, so the next number is
                                            // 8.
                                            long autoNumberval = 0;

                                            if (List.Any(fld => fld.FieldID == fields.FieldID))
                                            {
                                                // Max over nullable values skips nulls and returns
                                                // null when every value is null. Convert.ToInt64
                                                // turns that null into 0 and rounds a float to the
                                                // nearest whole number.
                                                autoNumberval = Convert.ToInt64(List.Where(fld => fld.FieldID == fields.FieldID).Max(fld => fld.FieldValueNumeric));
                                                if (autoNumberval == 0)
                                                {
                                                    autoNumberval = Convert.ToInt64(Context.ContractFields.Where(fld => fld.FieldID == fields.FieldID).Max(fld => fld.FieldValueNumeric));
                                                }
                                                else if (autoNumberval < Convert.ToInt64(Context.ContractFields.Where(fld => fld.FieldID == fields.FieldID).Max(fld => fld.FieldValueNumeric)))
                                                {
                                                    autoNumberval = Convert.ToInt64(Context.ContractFields.Where(fld => fld.FieldID == fields.FieldID).Max(fld => fld.FieldValueNumeric));
                                                }
                                            }

                                            // The result still holds the num= and suf= markers,
                                            // with the padded next number between them. Example: a
                                            // format containing num=4suf= and a maximum of 7 gives
                                            // num=0008suf=, numberFormat reads 8, and the markers
                                            // are then stripped.
                                            var maxAutoNumber = GetAutoNumberDisplayFormat(fields.DisplayFormat, autoNumberval);
                                            string numberPart = maxAutoNumber.Substring(maxAutoNumber.IndexOf("num=") + 4);

                                            long numberFormat = Convert.ToInt64(numberPart.Substring(0, numberPart.IndexOf("suf=")));
                                            maxAutoNumber = maxAutoNumber.Replace("num=", "");
                                            maxAutoNumber = maxAutoNumber.Replace("suf=", "");

                                            // Only an empty stored value receives the new number.
                                            // A stored value is copied back onto the entry, so
                                            // editing a row doesn't renumber it.
                                            if (ctFld.FieldValue == null || ctFld.FieldValue == "")
                                            {
                                                //it is a new field. Inital value will be given. 
                                                field.FieldValue = maxAutoNumber;
                                                field.FieldValueNumeric = numberFormat;
                                                // The number is written to both objects. The numeric
                                                // step further down copies the entry's value onto
                                                // the row, and this keeps that copy from clearing
                                                // it.
                                                ctFld.FieldValueNumeric = (float)numberFormat;
                                            }
                                            else
                                            {
                                                field.FieldValue = ctFld.FieldValue;
                                            }
                                        }
                                    }
                                }

                                // The row gets the final text, which may have been normalised or
                                // generated above.
                                ctFld.FieldValue = field.FieldValue;
                            }
                            else
                            {
                                //**********************************************
                                //process the field for deletion (from the input fields)
                                //**********************************************

                                Logger.WriteGeneralVerbose("ContractFieldsGroup class - updateEntity", "Processing part D");

                                // Rows without a sub-field are counted per field across all record
                                // counters of this group. If there is more than one row, this row
                                // is removed. The last row is kept, blanked and marked Deleted.
                                if (ctFld.CatalogFieldID == null || ctFld.CatalogFieldID == 0)
                                {
                                    // The count covers rows with any record counter in List, rows
                                    // already marked Deleted included.
                                    if (List.Count(cfld => cfld.FieldGroupID == this.EntryId && cfld.FieldID == ctFld.FieldID) > 1)
                                    {
                                        DeleteDocumentandEvent(Context, List, field, ctFld);
                                        Context.ContractFields.Remove(ctFld);
                                    }
                                    else
                                    {

                                        // The Deleted marker lets the purge at the end of this
                                        // method remove the row in a multi-record group. A
                                        // single-record group keeps it as a blank row.
                                        ctFld.RecordCounter = Convert.ToInt64(RecordCounter.Deleted);

                                        ctFld.FieldValue = null;
                                        // This runs after FieldValue is cleared but before the
                                        // link IDs are, because it reads LinkedEventID and
                                        // LinkedDocumentID to find the activity and document to
                                        // delete.
                                        DeleteDocumentandEvent(Context, List, field, ctFld);
                                        ctFld.FieldValueNumeric = null;
                                        ctFld.FieldValueDate = null;
                                        ctFld.FieldValueTime = null;
                                        ctFld.FieldCurrencyID = null;
                                        ctFld.LinkedEventID = null;
                                        ctFld.LinkedUserID = null;
                                        ctFld.LinkedDocumentID = null;
                                        ctFld.LinkedContractID = null;
                                        ctFld.CatalogFieldID = null;
                                    }

                                }
                                else
                                {
                                    // Rows with a sub-field are counted per field and sub-field,
                                    // so each sub-field of a link keeps its own last row.
                                    if (List.Count(cfld => cfld.FieldGroupID == this.EntryId && cfld.FieldID == ctFld.FieldID && cfld.CatalogFieldID == ctFld.CatalogFieldID) > 1)
                                    {
                                        DeleteDocumentandEvent(Context, List, field, ctFld);
                                        Context.ContractFields.Remove(ctFld);
                                    }
                                    else
                                    {
                                        // Unlike the branch above, CatalogFieldID stays set, so
                                        // the blanked row still names its sub-field.
                                        ctFld.RecordCounter = Convert.ToInt64(RecordCounter.Deleted);

                                        ctFld.FieldValue = null;

                                        // This is called before the link IDs are nulled, for the
                                        // same reason as in the branch without a sub-field.
                                        DeleteDocumentandEvent(Context, List, field, ctFld);
                                        ctFld.LinkedUserID = null;
                                        ctFld.FieldValueNumeric = null;
                                        ctFld.FieldValueDate = null;
                                        ctFld.FieldValueTime = null;
                                        ctFld.FieldCurrencyID = null;
                                        ctFld.LinkedEventID = null;
                                        ctFld.LinkedUserID = null;
                                        ctFld.LinkedDocumentID = null;
                                        ctFld.LinkedContractID = null;
                                    }
                                }
                            }

                            // The steps from here on run for rows that were kept and for rows that
                            // were removed or blanked. A currency ID of 0 is stored as null.
                            if (field.FieldCurrencyID != 0)
                            {
                                ctFld.FieldCurrencyID = field.FieldCurrencyID;
                            }
                            else
                            {
                                ctFld.FieldCurrencyID = null;
                            }

                            #region LinkedEventID
                            // If the event link changes and no other incoming row uses the old
                            // event, the old activity is removed, but only when its update user
                            // and update date equal the row's.
                            if (field.LinkedEventID != 0)
                            {
                                if (ctFld.LinkedEventID != 0 && ctFld.LinkedEventID != field.LinkedEventID
                                    && List.Where(chkfld => chkfld.LinkedEventID == ctFld.LinkedEventID).Count() == 1)
                                {
                                    // The old ID is saved before it is overwritten, because the
                                    // activity lookup below needs it.
                                    var linkedID = (ctFld.LinkedEventID != null) ? (long)ctFld.LinkedEventID : 0;
                                    ctFld.LinkedEventID = field.LinkedEventID;
                                    if (linkedID > 0)
                                    {
                                        // retreive activity
                                        CyleFen.ContractActivity actID = Context.ContractActivities.Where(cact => cact.ActivityID == linkedID && cact.UpdateUserID == ctFld.UpdateUserID && cact.UpdateDate == ctFld.UpdateDate).SingleOrDefault();
                                        if (actID != null)
                                        {
                                            Context.ContractActivities.Remove(actID);
                                        }
                                    }
                                }
                                else if (!field.Deleted)
                                {
                                    // Here the old event is shared, unchanged or 0, so the link is
                                    // only replaced, and only when the entry isn't deleted.
                                    ctFld.LinkedEventID = field.LinkedEventID;
                                }
                            }
                            else
                            {
                                if (field.LinkedEventID < 0)
                                {
                                    ctFld.LinkedEventID = field.LinkedEventID;
                                }
                                else
                                {
                                    // An event ID of 0 clears the row's link.
                                    ctFld.LinkedEventID = null;
                                }
                            }
                            #endregion
                            #region LinkedDocumentID
                            // Documents follow the event rule, and a removed document also has its
                            // file deleted from the contract's storage folder.
                            if (field.LinkedDocumentID != 0)
                            {
                                if (ctFld.LinkedDocumentID != 0 && ctFld.LinkedDocumentID != field.LinkedDocumentID
                                    && List.Where(chkfld => chkfld.LinkedDocumentID == ctFld.LinkedDocumentID).Count() == 1)
                                {
                                    var linkedDocID = (ctFld.LinkedDocumentID != null) ? (long)ctFld.LinkedDocumentID : 0;
                                    ctFld.LinkedDocumentID = field.LinkedDocumentID;
                                    if (linkedDocID > 0)
                                    {
                                        // retreive document
                                        CyleFen.ContractDoc ConDocs = Context.ContractDocs.Where(cdoc => cdoc.DocumentID == linkedDocID && cdoc.UpdateUserID == ctFld.UpdateUserID && cdoc.UpdateDate == ctFld.UpdateDate).SingleOrDefault();
                                        if (ConDocs != null)
                                        {
                                            Context.ContractDocs.Remove(ConDocs);
                                            RemoveFileFromDirectory(ConDocs);
                                        }
                                    }
                                }
                                else if (!field.Deleted)
                                {
                                    // The link is only replaced when the entry isn't deleted.
                                    ctFld.LinkedDocumentID = field.LinkedDocumentID;
                                }
                            }
                            else
                            {
                                if (field.LinkedDocumentID < 0)
                                {
                                    ctFld.LinkedDocumentID = field.LinkedDocumentID;
                                }
                                else
                                {
                                    // A document ID of 0 clears the row's link.
                                    ctFld.LinkedDocumentID = null;
                                }
                            }
                            #endregion
                            #region LinkedUserID
                            // Only a positive user ID is stored. Zero or a negative ID clears the
                            // link.
                            if (field.LinkedUserID > 0)
                            {
                                ctFld.LinkedUserID = field.LinkedUserID;
                            }
                            else
                            {
                                ctFld.LinkedUserID = null;
                            }
                            #endregion
                            #region FieldValueNumeric
                            // A deleted entry or a value of 0 clears the numeric value. An
                            // autonumber set above survives because it was also copied onto the
                            // entry.
                            if (field.FieldValueNumeric != 0 && field.Deleted == false)
                            {
                                ctFld.FieldValueNumeric = (float)field.FieldValueNumeric;
                            }
                            else
                            {
                                ctFld.FieldValueNumeric = null;
                            }
                            #endregion
                        }
                    }
                }
                else
                {
                    // No incoming row has this field and record counter, so the entry is a new
                    // row. A new entry marked deleted is dropped without writing anything.
                    Logger.WriteGeneralVerbose("ContractFieldsGroup class - updateEntity", "Processing part E, Deleted = {0} ", field.Deleted);

                    // add record to contract field 
                    if (field.Deleted == false)
                    {
                        // add contract field row
                        CyleFen.ContractField efContractField = null;
                        Logger.WriteGeneralVerbose("ContractFieldsGroup class - updateEntity", "Processing part F");

                        // The new row is built in full and added to List only at the end of this
                        // branch.
                        efContractField = new CyleFen.ContractField();

                        efContractField.FieldGroupID = this.EntryId;
                        efContractField.FieldID = (int)field.EntryId;

                        // A catalog ID of zero or less means no sub-field and is stored as null.
                        efContractField.CatalogFieldID = (field.CatalogFieldID <= 0)? (long?)null : field.CatalogFieldID;

                        byte iFieldType = 0;
                        var fldType = Context.Fields.Where(fld => fld.FieldID == field.EntryId).SingleOrDefault().FieldType;
                        // The update path's type rule applies: an entity link takes the type of
                        // its catalog sub-field.
                        iFieldType = (fldType == (byte)FieldTypes.EntityLink) ? (Context.Fields.Where(fld => fld.FieldID == field.CatalogFieldID).SingleOrDefault()).FieldType : fldType;

                        if (iFieldType == (byte)FieldTypes.Date && !string.IsNullOrEmpty(field.FieldValue))
                        {
                            // The date text is normalised to the eight-digit form exactly as for
                            // existing rows, and the same selector-field exception applies.
                            DateTime date;
                            if (fldType == (byte)FieldTypes.EntityLink)
                            {
                                // check if it is not a contract type field - if it is, then the label can be arbitrary
                                if (!Context.ContractTypes.Any(sfld => sfld.SelectorFieldID == field.CatalogFieldID))
                                {
                                    date = DateTime.Parse(field.FieldValue);
                                    field.FieldValue = date.ToString("yyyyMMdd");
                                }
                            }
                            else
                            {
                                date = DateTime.Parse(field.FieldValue);
                                field.FieldValue = date.ToString("yyyyMMdd");
                            }
                        }

                        // Unlike an existing row, a new row gets a number whatever the group type
                        // or record counter, and only when no value was entered.
                        if (iFieldType == (byte)FieldTypes.Autonumber)
                        {
                            Field fields = Context.Fields.Where(fld => fld.FieldID == field.EntryId).SingleOrDefault();

                            if (fields != null)
                            {
                                // This is the same maximum search as on the update path. If no
                                // incoming row has this field ID, the stored rows aren't
                                // consulted, the value stays 0 and the first number is 1.
                                long autoNumberval = 0;

                                if (List.Any(fld => fld.FieldID == fields.FieldID))
                                {
                                    autoNumberval = Convert.ToInt64(List.Where(fld => fld.FieldID == fields.FieldID).Max(fld => fld.FieldValueNumeric));
                                    if (autoNumberval == 0)
                                    {
                                        autoNumberval = Convert.ToInt64(Context.ContractFields.Where(fld => fld.FieldID == fields.FieldID).Max(fld => fld.FieldValueNumeric));
                                    }
                                    else if (autoNumberval < Convert.ToInt64(Context.ContractFields.Where(fld => fld.FieldID == fields.FieldID).Max(fld => fld.FieldValueNumeric)))
                                    {
                                        autoNumberval = Convert.ToInt64(Context.ContractFields.Where(fld => fld.FieldID == fields.FieldID).Max(fld => fld.FieldValueNumeric));
                                    }
                                }

                                // The text is split as on the update path: the digits between the
                                // markers become numberFormat, and the markers are removed from
                                // the displayed value.
                                var maxAutoNumber = GetAutoNumberDisplayFormat(fields.DisplayFormat, autoNumberval);
                                string numberPart = maxAutoNumber.Substring(maxAutoNumber.IndexOf("num=") + 4);
                                long numberFormat = Convert.ToInt64(numberPart.Substring(0, numberPart.IndexOf("suf=")));
                                maxAutoNumber = maxAutoNumber.Replace("num=", "");
                                maxAutoNumber = maxAutoNumber.Replace("suf=", "");

                                if (field.FieldValue == null || field.FieldValue == "")
                                {
                                    //it is a new field. Inital value will be given. 
                                    field.FieldValue = maxAutoNumber;
                                    field.FieldValueNumeric = numberFormat;
                                    efContractField.FieldValueNumeric = (float)numberFormat;
                                }
                            }
                        }

                        // The row gets the text after any date normalising or autonumber
                        // generation above.
                        efContractField.FieldValue = field.FieldValue;

                        // A currency ID of 0 is stored as null, as on the update path.
                        if (field.FieldCurrencyID != 0)
                        {
                            efContractField.FieldCurrencyID = field.FieldCurrencyID;
                        }
                        else
                        {
                            efContractField.FieldCurrencyID = null;
                        }

                        #region LinkedEventID
                        // efContractField is new, so its LinkedEventID is null and linkedID is 0.
                        // No activity is removed here, and the assignment after this block sets
                        // the link either way.
                        if (field.LinkedEventID != 0)
                        {
                            if (efContractField.LinkedEventID == null || (long)efContractField.LinkedEventID != field.LinkedEventID)
                            {
                                if (List.Where(chkfld => chkfld.LinkedEventID == efContractField.LinkedEventID).Count() == 1)
                                {
                                    var linkedID = (efContractField.LinkedEventID != null) ? (long)efContractField.LinkedEventID : 0;
                                    efContractField.LinkedEventID = field.LinkedEventID;
                                    if (linkedID > 0)
                                    {
                                        // retreive activity
                                        CyleFen.ContractActivity actID = Context.ContractActivities.Where(cact => cact.ActivityID == linkedID && cact.UpdateUserID == efContractField.UpdateUserID && cact.UpdateDate == efContractField.UpdateDate).SingleOrDefault();
                                        if (actID != null)
                                        {
                                            Context.ContractActivities.Remove(actID);
                                        }
                                    }
                                }
                            }
                            efContractField.LinkedEventID = field.LinkedEventID;
                        }
                        else
                        {
                            if (field.LinkedEventID < 0)
                            {
                                efContractField.LinkedEventID = field.LinkedEventID;
                            }
                            else
                            {
                                efContractField.LinkedEventID = null;
                            }
                        }
                        #endregion

                        // next record counter of this field within the group, unless the group has been marked as deleted
                        if (List.Where(u => u.FieldID == field.EntryId && u.FieldGroupID == this.EntryOriginalId && (field.CatalogFieldID <= 0 || u.CatalogFieldID == field.CatalogFieldID)).Max(u => u.RecordCounter) != Convert.ToInt64(RecordCounter.Deleted))
                        {
                            // The next counter is one above the highest counter of this field
                            // among this group's rows in List, and of this sub-field too when one
                            // is set. Example: counters 1 and 2 give 3. With no such rows Max is
                            // null, so the counter becomes 1.
                            efContractField.RecordCounter = (List.Where(u => u.FieldID == field.EntryId && u.FieldGroupID == this.EntryOriginalId && (field.CatalogFieldID <= 0 || u.CatalogFieldID == field.CatalogFieldID)).Max(u => u.RecordCounter) ?? 0) + 1;
                        }
                        else
                        {
                            // If the highest counter is the Deleted marker, numbering restarts at
                            // 1.
                            efContractField.RecordCounter = 1;
                        }

                        #region LinkedDocumentID
                        // Document and user links are copied as given. A value of 0 means no link
                        // and is stored as null.
                        if (field.LinkedDocumentID != 0)
                        {
                            efContractField.LinkedDocumentID = field.LinkedDocumentID;
                        }
                        else
                        {
                            efContractField.LinkedDocumentID = null;
                        }
                        #endregion

                        #region LinkedUserID
                        if (field.LinkedUserID != 0)
                        {
                            efContractField.LinkedUserID = field.LinkedUserID;
                        }
                        else
                        {
                            efContractField.LinkedUserID = null;
                        }
                        #endregion
                        #region FieldValueNumeric
                        // A value of 0 is stored as null. An autonumber generated above was also
                        // written to the entry, so it is carried over here.
                        if (field.FieldValueNumeric != 0)
                        {
                            efContractField.FieldValueNumeric = (float)field.FieldValueNumeric;
                        }
                        else
                        {
                            efContractField.FieldValueNumeric = null;
                        }
                        #endregion

                        // Later entries in this loop search List, so this row counts toward their
                        // matches, their record counters and their autonumber maximums.
                        List.Add(efContractField);
                    }
                }
            }

            Logger.WriteGeneralVerbose("ContractFieldsGroup class - updateEntity", "Processing part G");

            // Only multi-record groups purge rows marked Deleted. A single-record group keeps its
            // blanked rows.
            if (!SingleRecord)
            {
                // contract field entries of this group that have been marked as deleted for the contract
                // must be removed
                if (List.Any(rc => rc.RecordCounter == Convert.ToInt64(RecordCounter.Deleted)))
                {
                    // The purge runs only if some incoming row is marked Deleted and this group's
                    // highest counter in List is positive. It then removes every Deleted row of
                    // this group and contract from the context.
                    var i = List.Where(fg => fg.FieldGroupID == this.EntryId).Max(u => u.RecordCounter);
                    if (i > 0 && i != null)
                    {
                        foreach (var contractFld in Context.ContractFields.Where(fld => fld.FieldGroupID == this.EntryId && fld.RecordCounter == (long)RecordCounter.Deleted && fld.ContractID == ContractID).ToList())
                        {
                            Context.ContractFields.Remove(contractFld);
                        }
                    }
                }
            }

            // Failures surface as thrown exceptions. The only return in this method gives null.
            return null;
        }

        /// <summary>
        /// Stamps this group's ID on a row. An exception from the assignment is returned instead of
        /// thrown, and null means success.
        /// </summary>
        protected override Exception UpdateEntityInherited(ref CyleFen.ContractField efContractField, long ParentID)
        {
            try
            {
                efContractField.FieldGroupID = EntryId;
            }
            catch (Exception e)
            {
                return e;
            }
            return null;
        }

        /// <summary>
        /// removes the subfields if there are any, as well as deleting any event and document associated with them
        /// </summary>
        /// <param name="Context">The database context of the contracts</param>
        /// <param name="List">The list of the fields that the method is handling as deletion</param>
        /// <param name="field">The field that's being actively deleted</param>
        /// <param name="ctFld">The podten field object being deleted, form the field itself, as well as its sub-fields if applicable</param>
        public void DeleteDocumentandEvent(TopContractsV01Entities Context, ICollection<CyleFen.ContractField> List, ContractField field, CyleFen.ContractField ctFld)
        {
            #region delete event

            // If this is the only incoming row with the event, the activity whose ID, update user
            // and update date match the row is removed, and the row takes the entry's event ID. If
            // other rows share the event, only this row's link is cleared, so their activity
            // stays.
            if (ctFld.LinkedEventID > 0)
            {
                long linkedID;
                if (List.Where(chkfld => chkfld.LinkedEventID == ctFld.LinkedEventID).Count() == 1)
                {
                    linkedID = (ctFld.LinkedEventID != null) ? (long)ctFld.LinkedEventID : 0;
                    ctFld.LinkedEventID = field.LinkedEventID;
                    if (linkedID > 0)
                    {
                        CyleFen.ContractActivity actQ = Context.ContractActivities.Where(cact => cact.ActivityID == linkedID && cact.UpdateUserID == ctFld.UpdateUserID && cact.UpdateDate == ctFld.UpdateDate).SingleOrDefault();
                        if (actQ != null)
                        {
                            Context.ContractActivities.Remove(actQ);
                        }
                    }
                }
                else
                {
                    ctFld.LinkedEventID = null;
                }
            }

            #endregion

            #region delete Document
            // If this is the only row with the document, the matching document and its file are
            // removed, and the row's document ID is left unchanged here. If other rows share it,
            // only this row's link is cleared.
            if (ctFld.LinkedDocumentID > 0)
            {
                long linkedDocID;
                if (List.Where(chkfld => chkfld.LinkedDocumentID == ctFld.LinkedDocumentID).Count() == 1)
                { 
                    linkedDocID = ctFld.LinkedDocumentID!= null ? (long)ctFld.LinkedDocumentID : 0;
                    if (linkedDocID > 0)
                    {
                        CyleFen.ContractDoc DocsQ = Context.ContractDocs.Where(cdoc => cdoc.DocumentID == linkedDocID && cdoc.UpdateUserID == ctFld.UpdateUserID && cdoc.UpdateDate == ctFld.UpdateDate).SingleOrDefault();
                        if (DocsQ != null)
                        {
                            Context.ContractDocs.Remove(DocsQ);
                            RemoveFileFromDirectory(DocsQ);
                        }
                    }
                }
                else
                {
                    ctFld.LinkedDocumentID = null;
                }
            }
            #endregion
        }

        /// <summary>
        /// Deletes the file that's associated with the document of a Contract stored in the storage Manager
        /// </summary>
        /// <param name="ConDocs">The contact document that's being deleted</param>
        public void RemoveFileFromDirectory(CyleFen.ContractDoc ConDocs)
        {
            // Files are looked for in the contract's root storage folder. If that folder doesn't
            // exist, nothing is deleted.
            StorageManager SM = new StorageManager();
            //delete file
            string Path = SM.BuildRootPath(ConDocs.ContractID);
            if (Directory.Exists(Path))
            {
                DirectoryInfo dir = new DirectoryInfo(Path);

                foreach (FileInfo f in dir.GetFiles())
                {
                    // A file matches when its name without the extension equals the document ID.
                    // Example: 42.pdf matches document 42. Every matching file in the folder is
                    // deleted.
                    if (f.Name.Replace(f.Extension, "") == ConDocs.DocumentID.ToString())
                    {
                        f.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Returns displayFormat with the width after num= replaced by maxAutoNumber + 1,
        /// left-padded with zeros to that width; both markers stay in the result. Needs num= before
        /// suf=. Example: num=4suf= with 7 gives num=0008suf=, and an empty width (num=suf= with 9)
        /// gives num=10suf=.
        /// </summary>
        public string GetAutoNumberDisplayFormat(string displayFormat, long maxAutoNumber)
        {
            // Get the current number format
            int widthStart = displayFormat.IndexOf("num=") + 4;
            string FromNumberFormat = displayFormat.Substring(widthStart);
            // Get the number part preceding the suffix
            string PreFormatSuffix = FromNumberFormat.Substring(0, FromNumberFormat.IndexOf("suf="));
            // check if the number part is empty
            if (PreFormatSuffix == "")
            {
                // An empty width becomes "0", so the number is not padded. The "0" is inserted
                // into the format so that the width text below has a place to be swapped out.
                PreFormatSuffix = "0";
                displayFormat = displayFormat.Insert(widthStart, PreFormatSuffix);
            }
            // changes the format to the new format
            string NewAutoNumberFormat = displayFormat.Remove(widthStart, PreFormatSuffix.Length).Insert(widthStart, paddingZero((maxAutoNumber + 1).ToString(), Convert.ToInt64(PreFormatSuffix)));
            return NewAutoNumberFormat;
        }            

        /// <summary>
        /// Adds one leading zero per recursive call until str is at least max characters long.
        /// Example: ("8", 4) gives "0008". A string already that long or longer, or any string when
        /// max is 0, comes back unchanged.
        /// </summary>
        public string paddingZero(string str, long max)
        {
            if (str.Length >= max)
            { return str; }
            else 
            { return paddingZero("0" + str, max);}
        }

        /// <summary>
        /// Returns null for a null group. Otherwise the group is built from the system tables
        /// without a context, so that constructor creates its own context from the null argument.
        /// </summary>
        public ContractFieldGroup GetContractFieldGroup(SystemTables.FieldGroup fieldGroup)
        {
            ContractFieldGroup fieldGroupL = null;

            if (fieldGroup != null)
            {
                fieldGroupL = new ContractFieldGroup(fieldGroup);
            }

            return fieldGroupL;
        }
    }
}
