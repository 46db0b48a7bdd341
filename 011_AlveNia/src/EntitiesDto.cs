/*
 * Turns a system-table entry into a transfer object; when the entry is a ContractType it also
 * copies the selector field id and wraps each of its fields and default fields in their own DTOs,
 * and the static helper does this for a whole list of contract types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveNia.SystemTables;
using System.Runtime.Serialization.Json;
using BelneVio;

namespace AlveNia
{
    public class EntitiesDto : BelneVio.SysTableEntryBaseDto
    {
        #region Properties
        public List<FieldDto> EntityFields { get; set; }
        public List<ContractTypesFieldsToCreateDefaultDto> DefaultEntityFields { get; set; }
        #region Calculated Properties
        public long SelectorField { get; set; }
        #endregion
        #endregion

        #region Initializaiton
        /// <summary>
        /// Both constructors call this so the lists are empty rather than null, even for entries
        /// that are not a ContractType.
        /// </summary>
        private void initLists()
        {
            EntityFields = new List<FieldDto>();
            DefaultEntityFields = new List<ContractTypesFieldsToCreateDefaultDto>();
        }
        #endregion

        #region Constructors
        public EntitiesDto() { initLists(); }
        public EntitiesDto(SysTableEntryBase baseEntry)
            : base(baseEntry)
        {
            initLists();
            // Any other entry kind keeps only what the base constructor set.
            if (baseEntry is AlveNia.SystemTables.ContractType)
            {
                var entity = (AlveNia.SystemTables.ContractType)baseEntry;
                // A null selector falls back to the EmptyXrefFieldID constant, so the long
                // property always holds a value.
                SelectorField = entity.SelectorField != null ? Convert.ToInt64(entity.SelectorField) : Constants.CatalogsConstants.EmptyXrefFieldID;

                foreach (AlveNia.SystemTables.Field ent in entity.EntityFields.Entries)
                {
                    EntityFields.Add(new FieldDto(ent));
                }
                foreach (ContractTypesFieldsToCreateDefault ent in entity.DefaultEntityFields)
                {
                    DefaultEntityFields.Add(new ContractTypesFieldsToCreateDefaultDto(ent));
                }
            }
        }
        #endregion

        #region Data
        /// <summary>
        /// Create List<EntitiesDto>
        /// </summary>
        /// <returns></returns>
        public static List<EntitiesDto> CreateListFromSysTableEntryBase(List<AlveNia.SystemTables.ContractType> list)
        {
            List<BelneVio.SysTableEntryBaseOfBase> converted = list.Cast<BelneVio.SysTableEntryBaseOfBase>().ToList();
            // The result of this base helper is not kept; the returned list is built by the loop
            // below, one DTO per input entry.
            BelneVio.SysTableEntryBaseDto.CreateListFromSysTableEntryBase(converted);

            List<EntitiesDto> dtos = new List<EntitiesDto>();
            EntitiesDto dto;
            foreach (var item in list)
            {
                dto = new EntitiesDto(item);
                dtos.Add(dto);
            }
            return dtos;
        }
        #endregion
    }
}
