/*
 * Reads and removes the default field rows stored per contract type in
 * ContractTypesFieldsToCreateDefaults, and converts them between entity, DTO and
 * SystemTables.Field forms. Each static method takes an optional context-or-connection argument.
 * An existing TopContractsV01Entities is reused; anything else, including null, goes through
 * Utilities.getTestEnvName to open a new context. Passing the same context to several calls
 * therefore keeps them on one unit of work. Rows read from the database are marked New = false and
 * Deleted = false, while the DTO constructor copies those flags from its input.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;
using System.Transactions;
using CyleFen;
using BelneVio;
using AlveNia.SystemTables;

namespace AlveNia
{
    /// <summary>
    /// Default field assignment for one contract type: ContractTypeID and FieldID identify the
    /// pair, Editable and the nullable ColumnNumber carry its settings, and New and Deleted are
    /// inherited from the base class.
    /// </summary>
    public class ContractTypesFieldsToCreateDefault : SysTableEntryBaseOfBase 
    {
        public long ContractTypeID { get; set; }
        public long FieldID { get; set; }

        public bool Editable { get; set; }
        public int? ColumnNumber { get; set; }


        public ContractTypesFieldsToCreateDefault() : base()
        {
        }

        /// <summary>
        /// Copies every value from the DTO, including its New and Deleted flags; a null DTO yields
        /// an entry left at all defaults instead of throwing.
        /// </summary>
        public ContractTypesFieldsToCreateDefault(ContractTypesFieldsToCreateDefaultDto contractTypesFieldsToCreateDefaultDto)
        {
            if (contractTypesFieldsToCreateDefaultDto != null)
            {
                this.ContractTypeID = contractTypesFieldsToCreateDefaultDto.ContractTypeID;
                this.FieldID = contractTypesFieldsToCreateDefaultDto.FieldID;
                this.Editable = contractTypesFieldsToCreateDefaultDto.Editable;
                this.ColumnNumber = contractTypesFieldsToCreateDefaultDto.ColumnNumber;
                this.New = contractTypesFieldsToCreateDefaultDto.New;
                this.Deleted = contractTypesFieldsToCreateDefaultDto.Deleted;
            }
        }

        /// <summary>
        /// Converts each DTO in order through the constructor above, so a null element becomes a
        /// default entry; the list itself must not be null, and an empty list gives an empty
        /// result.
        /// </summary>
        public static List<ContractTypesFieldsToCreateDefault> GetListFromDto(List<ContractTypesFieldsToCreateDefaultDto> list)
        {
            List<ContractTypesFieldsToCreateDefault> retList = new List<ContractTypesFieldsToCreateDefault>();
            ContractTypesFieldsToCreateDefault resItem;
            foreach (ContractTypesFieldsToCreateDefaultDto item in list)
            {
                resItem = new ContractTypesFieldsToCreateDefault(item);
                retList.Add(resItem);
            }
            return retList;
        }

        /// <summary>
        /// Projects inside the query, so only these columns are read and the result is a list of
        /// plain new objects rather than the CyleFen entity instances; New and Deleted are fixed to
        /// false because the rows already exist.
        /// </summary>
        public static List<ContractTypesFieldsToCreateDefault> Get(long contractTypeId, object contextOrConnectionString = null)
        {
            TopContractsV01Entities context = contextOrConnectionString as TopContractsV01Entities ?? new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            return context.ContractTypesFieldsToCreateDefaults.Where(defaultFld => defaultFld.ContractTypeID == contractTypeId)
                                                            .Select(dfld => new ContractTypesFieldsToCreateDefault
                                                            {
                                                                ColumnNumber = dfld.ColumnNumber,
                                                                FieldID = dfld.FieldID,
                                                                Editable = dfld.Editable,
                                                                ContractTypeID = dfld.ContractTypeID,
                                                                New = false,
                                                                Deleted = false
                                                            }).ToList();
        }
        /// <summary>
        /// Returns an empty list without querying when the ID is null or not positive, e.g. null, 0
        /// or -1; for 5 it returns one DTO per stored row with ContractTypeID 5. The context is
        /// opened before this check either way.
        /// </summary>
        public static List<ContractTypesFieldsToCreateDefaultDto> GetDefaultFieldsDTOByContractTypeID(long? contractTypeId, object contextOrConnectionString = null)
        {
            TopContractsV01Entities context = contextOrConnectionString as TopContractsV01Entities ?? new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            if (contractTypeId != null && contractTypeId > 0 && contractTypeId != null) {
                return context.ContractTypesFieldsToCreateDefaults.Where(defaultFld => defaultFld.ContractTypeID == contractTypeId)
                                                                .Select(dfld => new ContractTypesFieldsToCreateDefaultDto
                                                                {
                                                                    ColumnNumber = dfld.ColumnNumber,
                                                                    FieldID = dfld.FieldID,
                                                                    Editable = dfld.Editable,
                                                                    ContractTypeID = dfld.ContractTypeID,
                                                                    New = false,
                                                                    Deleted = false
                                                                }).ToList();
            }
            else
            {
                return new List<ContractTypesFieldsToCreateDefaultDto>();
            }
        }
        /// <summary>
        /// ToList loads all matching rows first; each row's Field navigation is then wrapped in a
        /// SystemTables.Field built with true, a null string and the same context, giving one entry
        /// per default row.
        /// </summary>
        public static List<SystemTables.Field> GetDefaultEntityFields(long contractTypeId, object contextOrConnectionString = null)
        {
            List<SystemTables.Field> entityFields = new List<SystemTables.Field>();
            TopContractsV01Entities context = contextOrConnectionString as TopContractsV01Entities ?? new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            foreach (CyleFen.ContractTypesFieldsToCreateDefault defaultFld in context.ContractTypesFieldsToCreateDefaults.Where(defaultFld => defaultFld.ContractTypeID == contractTypeId).ToList())
            {
                entityFields.Add(new SystemTables.Field(defaultFld.Field, true, (string)null, context));
            }
            return entityFields;
        }
        /// <summary>
        /// Deletes this field's default rows under every contract type, not just one; SaveChanges
        /// runs even when nothing matched, so other pending changes on a passed-in context are
        /// written too.
        /// </summary>
        public static void RemoveDefaultEntityFieldByFieldID(long FieldID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities context = contextOrConnectionString as TopContractsV01Entities ?? new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            if (context.ContractTypesFieldsToCreateDefaults.Any(ct => ct.FieldID == FieldID))
            {
                // ToList copies the matches before the loop so the set is not modified while its
                // own query is being enumerated.
                foreach (CyleFen.ContractTypesFieldsToCreateDefault defaultFld in context.ContractTypesFieldsToCreateDefaults.Where(ct => ct.FieldID == FieldID).ToList())
                {
                    context.ContractTypesFieldsToCreateDefaults.Remove(defaultFld);
                }
            }
            context.SaveChanges();
        }
    }
}
