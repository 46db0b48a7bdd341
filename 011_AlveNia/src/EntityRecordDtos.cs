using System;
using System.Collections.Generic;
using System.Linq;
using AlveNia.SystemTables;
using System.Data.Entity;
using BelneVio;
using AlveNia.RepositoryUtility;

namespace AlveNia
{
    /// <summary>
    /// Transfer object for a catalog type's fields and its records, held as Contract objects.
    /// </summary>
    public class EntityRecordDtos : BelneVio.SysTableEntryBaseDto
    {
        #region Properties
        public List<FieldDto> EntityRecordFields { get; set; }
        public List<Contract> Records { get; set; }
        #endregion

        #region Initializaiton
        /// <summary>
        /// Records starts as an empty list, so the empty-record path can add to it and other entry
        /// types still return an empty list.
        /// </summary>
        private void initEntityRecordLists()
        {
            EntityRecordFields = new List<FieldDto>();
            Records = new List<Contract>();
        }
        #endregion

        #region Constructors
        public EntityRecordDtos() { initEntityRecordLists(); }
        /// <summary>
        /// Creating new elements has to have old style for parameters sent, because if Newtonsoft tries to create a class 
        /// that inherits from a base class where its constructor has a default empty constructor, a default empty constructor 
        /// gets called instead of the one you write with parameters
        /// </summary>
        /// <param name="baseEntry"></param>
        /// <param name="OrganizationIdentifier"></param>
        /// <param name="UserID"></param>
        /// <param name="FetchAllRecords"></param>
        public EntityRecordDtos(SysTableEntryBase baseEntry, Guid OrganizationIdentifier, int UserID, bool FetchAllRecords)
            : base(baseEntry)
        {
            initEntityRecordLists();
            if (baseEntry is AlveNia.SystemTables.ContractType)
            {
                var entity = (AlveNia.SystemTables.ContractType)baseEntry;
                foreach (AlveNia.SystemTables.Field ent in entity.EntityFields.Entries)
                {
                    EntityRecordFields.Add(new FieldDto(ent));
                }
                // True loads every record of the catalog type for the organization and user; false
                // adds one blank Contract as the starting point for a new record.
                if (FetchAllRecords)
                {
                    Records = Contract.GetRecordsOfCatalogType(Convert.ToInt64(entity.ID), OrganizationIdentifier, UserID).ToList();
                }
                else
                {
                    Records.Add(new Contract(OrganizationIdentifier, "", Convert.ToInt64(entity.ID), 1, UserID, 0, null));
                }
            }
        }
        /// <summary>
        /// Creating new elements has to have old style for parameters sent, because if Newtonsoft tries to create a class 
        /// that inherits from a base class where its constructor has a default empty constructor, a default empty constructor 
        /// gets called instead of the one you write with parameters
        /// </summary>
        /// <param name="baseEntry"></param>
        /// <param name="CultureIdentifier"></param>
        /// <param name="OrganizationIdentifier"></param>
        /// <param name="CatalogRecordsContractIDs"></param>
        public EntityRecordDtos(SysTableEntryBase baseEntry, string CultureIdentifier, Guid OrganizationIdentifier, List<long> CatalogRecordsContractIDs)
            : base(baseEntry)
        {
            initEntityRecordLists();
            if (baseEntry is AlveNia.SystemTables.ContractType)
            {
                var entity = (AlveNia.SystemTables.ContractType)baseEntry;
                foreach (AlveNia.SystemTables.Field ent in entity.EntityFields.Entries)
                {
                    EntityRecordFields.Add(new FieldDto(ent));
                }
                // Records hold only the contracts whose IDs are passed, looked up in the requested
                // culture; the result replaces the empty list from initialization.
                Records =  Contract.GetCatalogRecordsFromIDs(CultureIdentifier, OrganizationIdentifier, CatalogRecordsContractIDs).ToList();
            }
        }
        #endregion

        #region Data
        /// <summary>
        /// Create List<EntityRecord>
        /// </summary>
        /// <returns></returns>
        public static List<EntityRecordDtos> CreateListFromSysTableEntryBase(List<AlveNia.SystemTables.ContractType> list, Guid OrganizationIdentifier, int UserID)
        {
            List<BelneVio.SysTableEntryBaseOfBase> converted = list.Cast<BelneVio.SysTableEntryBaseOfBase>().ToList();
            BelneVio.SysTableEntryBaseDto.CreateListFromSysTableEntryBase(converted);

            List<EntityRecordDtos> dtos = new List<EntityRecordDtos>();
            EntityRecordDtos dto;
            foreach (var item in list)
            {
                dto = new EntityRecordDtos(item, OrganizationIdentifier, UserID, true);
                dtos.Add(dto);
            }

            //translate culture texts
            if (dtos.Any(nl => nl.Records.Any(rc => rc.ContractFieldGroups.Any(gr => gr.ContractFields.Any(fld => fld.FieldType == BelneVio.FieldTypes.Text)))))
            {
                foreach (ContractField row in dtos.SelectMany(nl => nl.Records.SelectMany(rc => rc.ContractFieldGroups.SelectMany(gr => gr.ContractFields.Where(fld => fld.FieldType == BelneVio.FieldTypes.Text)))))
                {
                    // Overwrites the stored value in place, so running it a second time on the
                    // same records would pass already translated text back in.
                    row.FieldValue=BelneVio.Utilities.GetCutlureText(row.FieldValue, CultureRepositoryUtility.CurrentCultureID);
                }

            }

            
            return dtos;
        }
        /// <summary>
        /// Like the full load, but limited to the given contract IDs, with culture text translated
        /// into the requested culture rather than the current one.
        /// </summary>
        public static List<EntityRecordDtos> CreateCatalogRecordsFromListOfIDs(List<AlveNia.SystemTables.ContractType> list, string CultureIdentifier, Guid OrganizationIdentifier, int UserID, List<long> ContractIDs)
        {
            List<BelneVio.SysTableEntryBaseOfBase> converted = list.Cast<BelneVio.SysTableEntryBaseOfBase>().ToList();
            BelneVio.SysTableEntryBaseDto.CreateListFromSysTableEntryBase(converted);

            List<EntityRecordDtos> dtos = new List<EntityRecordDtos>();
            EntityRecordDtos dto;
            foreach (var item in list)
            {
                dto = new EntityRecordDtos(item, CultureIdentifier, OrganizationIdentifier, ContractIDs);
                dtos.Add(dto);
            }

            //translate culture texts
            if (dtos.Any(nl => nl.Records.Any(rc => rc.ContractFieldGroups.Any(gr => gr.ContractFields.Any(fld => fld.FieldType == BelneVio.FieldTypes.Text)))))
            {
                foreach (ContractField row in dtos.SelectMany(nl => nl.Records.SelectMany(rc => rc.ContractFieldGroups.SelectMany(gr => gr.ContractFields.Where(fld => fld.FieldType == BelneVio.FieldTypes.Text)))))
                {
                    // Uses the culture passed in, matching the culture used to fetch the records.
                    row.FieldValue = BelneVio.Utilities.GetCutlureText(row.FieldValue, CultureIdentifier);
                }

            }


            return dtos;
        }
        /// <summary>
        /// Create List<EntityRecord> with an empty record,
        /// to start new record creation with an emtpy record
        /// </summary>
        /// <returns></returns>
        public static List<EntityRecordDtos> CreateCatalogWithEmptyRecord(List<AlveNia.SystemTables.ContractType> list, Guid OrganizationIdentifier, int UserID)
        {
            List<BelneVio.SysTableEntryBaseOfBase> converted = list.Cast<BelneVio.SysTableEntryBaseOfBase>().ToList();
            BelneVio.SysTableEntryBaseDto.CreateListFromSysTableEntryBase(converted);

            List<EntityRecordDtos> dtos = new List<EntityRecordDtos>();
            EntityRecordDtos dto;
            foreach (var item in list)
            {
                dto = new EntityRecordDtos(item, OrganizationIdentifier, UserID, false);
                dtos.Add(dto);
            }
            return dtos;
        }
        #endregion
    }
}
