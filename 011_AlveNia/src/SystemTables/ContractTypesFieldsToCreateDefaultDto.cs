/*
 * Copies ContractTypesFieldsToCreateDefault records into serializable objects. Each holds a
 * contract type ID, a field ID, an editable flag, an optional column number and the inherited New
 * and Deleted flags. A static helper maps whole lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using BelneVio;

namespace AlveNia.SystemTables
{
    [Serializable]
    public class ContractTypesFieldsToCreateDefaultDto : SysTableEntryBaseOfBaseDto
    {
        public long ContractTypeID { get; set; }
        public long FieldID { get; set; }
        public bool Editable { get; set; }
        public int? ColumnNumber { get; set; }

        public ContractTypesFieldsToCreateDefaultDto()
        { }

        /// <summary>
        /// Does not pass the entry to a base constructor; the inherited New and Deleted values are
        /// copied by hand instead. A null entry gives an object with every value at its default:
        /// IDs 0, flags false and ColumnNumber null.
        /// </summary>
        public ContractTypesFieldsToCreateDefaultDto(ContractTypesFieldsToCreateDefault baseEntry)
        {
            if (baseEntry != null)
            {
                ContractTypesFieldsToCreateDefault ctfom = (ContractTypesFieldsToCreateDefault)baseEntry;

                this.ContractTypeID = ctfom.ContractTypeID;
                this.FieldID = ctfom.FieldID;
                this.Editable = ctfom.Editable;
                this.ColumnNumber = ctfom.ColumnNumber;
                this.New = ctfom.New;
                this.Deleted = ctfom.Deleted;
            }
        }

        #region Static functions

        /// <summary>
        /// Maps each entry in order, one object per element. There is no batched entry-text step.
        /// An empty list gives an empty result.
        /// </summary>
        public static List<ContractTypesFieldsToCreateDefaultDto> CreateListFromContractTypesFieldsToCreateDefault(List<ContractTypesFieldsToCreateDefault> list)
        {

            List<ContractTypesFieldsToCreateDefaultDto> returnList = new List<ContractTypesFieldsToCreateDefaultDto>();

            foreach (ContractTypesFieldsToCreateDefault appPrefsSummaryLayout in list)
            {
                ContractTypesFieldsToCreateDefaultDto baseObj = new ContractTypesFieldsToCreateDefaultDto(appPrefsSummaryLayout);
                returnList.Add(baseObj);
            }

            return returnList;
        }

        #endregion Static functions
    }
}
