/*
 * Describes one field to create by default for a contract type or catalog: which field it is,
 * whether it is editable and which column it sits in. It converts lists to and from
 * ContractTypesFieldsToCreateDefaultDto. Two small factories fill ContractTypeID from a catalog
 * ID.
 */
using System.Collections.Generic;
using AlveNia;
using AlveNia.SystemTables;

namespace DralaLix
{
    public class ContractTypesFieldsToCreateDefault
    {
        /// <summary>
        /// Nullable here, but GetDtoList reads .Value, so any record sent through it must have a
        /// value.
        /// </summary>
        public long? ContractTypeID
        {
            get;
            set;
        }

        public long FieldID
        {
            get;
            set;
        }

        public bool Editable
        {
            get;
            set;
        }

        /// <summary>
        /// Null when no column is given; both factory methods default it to null.
        /// </summary>
        public int? ColumnNumber

        {
            get;
            set;
        }


        public ContractTypesFieldsToCreateDefault()
        {

        }

        public ContractTypesFieldsToCreateDefault(ContractTypesFieldsToCreateDefaultDto BaseDtoRecord)
        {
            ContractTypeID = BaseDtoRecord.ContractTypeID;
            FieldID = BaseDtoRecord.FieldID;
            Editable = BaseDtoRecord.Editable;
            ColumnNumber = BaseDtoRecord.ColumnNumber;
        }

        /// <summary>
        /// A null or empty list gives an empty list. ContractTypeID.Value is read for each record,
        /// so a record with a null ContractTypeID throws InvalidOperationException and stops the
        /// conversion.
        /// </summary>
        public List<ContractTypesFieldsToCreateDefaultDto> GetDtoList(List<ContractTypesFieldsToCreateDefault> contractTypesFieldsToCreateDefault)
        {
            List<ContractTypesFieldsToCreateDefaultDto> DtoList = new List<ContractTypesFieldsToCreateDefaultDto>();

            if (contractTypesFieldsToCreateDefault != null && contractTypesFieldsToCreateDefault.Count > 0)
            {
                foreach (ContractTypesFieldsToCreateDefault record in contractTypesFieldsToCreateDefault)
                {
                    ContractTypesFieldsToCreateDefaultDto dto = new ContractTypesFieldsToCreateDefaultDto();
                    dto.ContractTypeID = record.ContractTypeID.Value;
                    dto.FieldID = record.FieldID;
                    dto.Editable = record.Editable;
                    dto.ColumnNumber = record.ColumnNumber;
                    DtoList.Add(dto);
                }
            }

            return DtoList;
        }

        /// <summary>
        /// A null or empty input gives an empty list. Otherwise each DTO becomes one object through
        /// the converting constructor, in order.
        /// </summary>
        public List<ContractTypesFieldsToCreateDefault> CreateContractTypesFieldsToCreateDefaultList(List<ContractTypesFieldsToCreateDefaultDto> contractTypesFieldsToCreateDefaultDto)
        {
            List<ContractTypesFieldsToCreateDefault> objContrTypeFieldsToCreateDefaultList = new List<ContractTypesFieldsToCreateDefault>();

            if (contractTypesFieldsToCreateDefaultDto != null && contractTypesFieldsToCreateDefaultDto.Count > 0)
            {
                foreach (ContractTypesFieldsToCreateDefaultDto dto in contractTypesFieldsToCreateDefaultDto)
                {
                    ContractTypesFieldsToCreateDefault objContrTypeFieldsToCreateDefault = new ContractTypesFieldsToCreateDefault(dto);
                    objContrTypeFieldsToCreateDefaultList.Add(objContrTypeFieldsToCreateDefault);
                }
            }

            return objContrTypeFieldsToCreateDefaultList;
        }

        /// <summary>
        /// Add a collection or a single value item - wich needs a selector
        /// </summary>
        /// <param name="ColumnNumber">0</param>
        public ContractTypesFieldsToCreateDefault addSelectorFieldInCatalog(long? CatalogID, long FieldID, int? ColumnNumber = default(int?))
        {
            // Selector fields are always created editable. ColumnNumber stays null unless the
            // caller passes a value.
            return new ContractTypesFieldsToCreateDefault
            {
                ContractTypeID = CatalogID,
                FieldID = FieldID, 
                Editable = true, 
                ColumnNumber = ColumnNumber, 
            };

        }

        /// <summary>
        /// Unlike addSelectorFieldInCatalog, this lets the caller decide Editable. For example,
        /// CatalogID 12, FieldID 3 and Editable false give a read-only default for field 3 with
        /// ContractTypeID 12.
        /// </summary>
        public ContractTypesFieldsToCreateDefault addDefaultEntityFieldInCatalog(long? CatalogID, long FieldID, bool Editable, int? ColumnNumber = default(int?))
        {
            return new ContractTypesFieldsToCreateDefault
            {
                ContractTypeID = CatalogID,
                FieldID = FieldID,
                Editable = Editable, 
                ColumnNumber = ColumnNumber
            };
        }
    }
}
