/*
 * Data carrier for a contract type: its descriptions, external key, catalog and selector settings,
 * per-section visibility settings and parent link.
 */
using System;
using System.Collections.Generic;

namespace AlveNia.Models.ItemTypeModels
{
    public class ItemTypeViewModel
    {
        public long ContractTypeID { get; set; }
        public string DescShort { get; set; }
        public string NameInPlural { get; set; }
        public string DescLong { get; set; }

        public string ExternalID { get; set; }
        public bool Inactive { get; set; }
        public int? DisplayOrder { get; set; }

        public bool IsCatalog { get; set; }
        /// <summary>
        /// Nullable, so a type may have no selector field ID.
        /// </summary>
        public long? SelectorFieldID { get; set; }
        public bool HasChildOfAllCategory { get; set; }

        /// <summary>
        /// Visibility settings are ints, one for each pairing of a mode (view, edit, summary) with
        /// a section such as properties, events, alerts or documents. This class does not limit
        /// their values.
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

        /// <summary>
        /// Nullable, so a type may have no parent ID.
        /// </summary>
        public long? ParentContractTypeID { get; set; }
        /// <summary>
        /// No constructor creates this, so it is null until assigned; each tuple holds two longs
        /// and an optional third.
        /// </summary>
        public List<Tuple<long, long, long?>> FieldsStructure { get; set; }
    }
}
