/*
 * Maps ContractType system-table entries into serializable objects. The base constructor fills the
 * shared entry data, then the ContractType-specific values are copied. These are a parent link,
 * integer visibility flags, two nullable category options and the category child maps, which are
 * loaded per entry. The static list helper first passes the whole list to the base-level batch
 * routine, and only then builds each object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using BelneVio;
using System.Data.Entity.Core;
using System.Data.Entity.Migrations;

namespace AlveNia.SystemTables
{
    [Serializable]
    public class ContractTypeDto : SysTableEntryBaseDto
    {
        public long? ParentContractTypeID { get; set; }

        /// <summary>
        /// Visibility settings are ints, not bools, and are grouped by section, such as Summary,
        /// Property or Event. Most sections have View, Edit and Summary variants; the Summary
        /// section has only View and Edit.
        /// </summary>
        public int IsVisibleViewSummary { get; set; }
        public int IsVisibleEditSummary { get; set; }

        public int IsVisibleViewProperty { get; set; }
        public int IsVisibleEditProperty { get; set; }
        public int IsVisibleSummaryProperty { get; set; }

        public int IsVisibleViewEvent { get; set; }
        public int IsVisibleEditEvent { get; set; }
        public int IsVisibleSummaryEvent { get; set; }

        public int IsVisibleViewAlert { get; set; }
        public int IsVisibleEditAlert { get; set; }
        public int IsVisibleSummaryAlert { get; set; }

        public int IsVisibleViewAuthorization { get; set; }
        public int IsVisibleEditAuthorization { get; set; }
        public int IsVisibleSummaryAuthorization { get; set; }

        public int IsVisibleViewDocument { get; set; }
        public int IsVisibleEditDocument { get; set; }
        public int IsVisibleSummaryDocument { get; set; }

        public int IsVisibleViewSpecialField { get; set; }
        public int IsVisibleEditSpecialField { get; set; }
        public int IsVisibleSummarySpecialField { get; set; }

        public int IsVisibleViewGallery { get; set; }
        public int IsVisibleEditGallery { get; set; }
        public int IsVisibleSummaryGallery { get; set; }

        public int IsVisibleViewApplication { get; set; }
        public int IsVisibleEditApplication { get; set; }
        public int IsVisibleSummaryApplication { get; set; }

        public bool? HasChildOfAllCategory { get; set; }
        public bool? IsAutoDeleteCategoryChild { get; set; }

        /// <summary>
        /// Stays null when the entry is not a ContractType, or when the parameterless constructor
        /// is used.
        /// </summary>
        public List<CategoryChildMap> CategoryChildMaps { get; set; }

        public ContractTypeDto()
        { }

        /// <summary>
        /// The base constructor runs first and copies the common entry data. If the entry is some
        /// other SysTableEntryBase subtype, only that common data is set, and every property below
        /// keeps its default: 0, null or false.
        /// </summary>
        public ContractTypeDto(SysTableEntryBase baseEntry)
            : base(baseEntry)
        {
            //ContractType
            if (baseEntry is AlveNia.SystemTables.ContractType)
            {
                AlveNia.SystemTables.ContractType contract = (AlveNia.SystemTables.ContractType)baseEntry;

                this.ParentContractTypeID = contract.ParentContractTypeID;

                // Each flag is copied to the property of the same name. The assignment order does
                // not matter, because none of them depends on another.
                this.IsVisibleViewSummary = contract.IsVisibleViewSummary;
                this.IsVisibleEditSummary = contract.IsVisibleEditSummary;
                this.IsVisibleEditAlert = contract.IsVisibleEditAlert;
                this.IsVisibleEditApplication = contract.IsVisibleEditApplication;
                this.IsVisibleEditAuthorization = contract.IsVisibleEditAuthorization;
                this.IsVisibleEditDocument = contract.IsVisibleEditDocument;
                this.IsVisibleEditEvent = contract.IsVisibleEditEvent;
                this.IsVisibleEditGallery = contract.IsVisibleEditGallery;
                this.IsVisibleEditProperty = contract.IsVisibleEditProperty;
                this.IsVisibleEditSpecialField = contract.IsVisibleEditSpecialField;
                this.IsVisibleSummaryAlert = contract.IsVisibleSummaryAlert;
                this.IsVisibleSummaryApplication = contract.IsVisibleSummaryApplication;
                this.IsVisibleSummaryAuthorization = contract.IsVisibleSummaryAuthorization;
                this.IsVisibleSummaryDocument = contract.IsVisibleSummaryDocument;
                this.IsVisibleSummaryEvent = contract.IsVisibleSummaryEvent;
                this.IsVisibleSummaryGallery = contract.IsVisibleSummaryGallery;
                this.IsVisibleSummaryProperty = contract.IsVisibleSummaryProperty;
                this.IsVisibleSummarySpecialField = contract.IsVisibleSummarySpecialField;
                this.IsVisibleViewAlert = contract.IsVisibleViewAlert;
                this.IsVisibleViewApplication = contract.IsVisibleViewApplication;
                this.IsVisibleViewAuthorization = contract.IsVisibleViewAuthorization;
                this.IsVisibleViewDocument = contract.IsVisibleViewDocument;
                this.IsVisibleViewEvent = contract.IsVisibleViewEvent;
                this.IsVisibleViewGallery = contract.IsVisibleViewGallery;
                this.IsVisibleViewProperty = contract.IsVisibleViewProperty;
                this.IsVisibleViewSpecialField = contract.IsVisibleViewSpecialField;
                this.HasChildOfAllCategory = contract.HasChildOfAllCategory;
                this.IsAutoDeleteCategoryChild = contract.IsAutoDeleteCategoryChild;

                // Makes a separate CategoryChildMap.Get call for each contract type, so a list of
                // 20 types makes 20 calls. ID.Value throws InvalidOperationException when ID is
                // null, so the entry must already carry a key.
                this.CategoryChildMaps = CategoryChildMap.Get(contract.ID.Value);
            }
        }

        #region Static functions

        /// <summary>
        /// Keeps the input order. The result list has the same length as the input.
        /// </summary>
        public static List<ContractTypeDto> CreateListFromContractTypes(List<AlveNia.SystemTables.ContractType> list)
        {
            // Cast re-types the elements without copying the entries. The batch call below
            // therefore works on the same objects that the loop then passes to the constructor.
            List<SysTableEntryBaseOfBase> baseList = list.Cast<SysTableEntryBaseOfBase>().ToList();

            //Get the entry texts in one go, to save DB calls
            SysTableEntryBaseDto.CreateListFromSysTableEntryBase(baseList);

            List<ContractTypeDto> returnList = new List<ContractTypeDto>();

            foreach (AlveNia.SystemTables.ContractType contract in list)
            {
                ContractTypeDto baseObj = new ContractTypeDto(contract);
                returnList.Add(baseObj);
            }

            return returnList;
        }

        #endregion Static functions
    }
}
