/*
 * Holds one field search criterion as settable properties and converts it, alone or within a list,
 * into the BelneVio type of the same name. The conversion methods read only their argument, never
 * the instance they are called on, so any instance can convert others.
 */
using System;
using System.Collections.Generic;
using BelneVio;
using AlbeRio;
using ValriBex;

namespace ObreVia
{
    /// <summary>
    /// Core-side search criterion for one field; GetFieldSearchItemDTO copies every property one to
    /// one into the BelneVio transfer type of the same name.
    /// </summary>
    public class FieldSearchItem
    {
        public long FieldID { get; set; }
        public string FieldValue { get; set; }
        public int FieldType { get; set; }
        public long FieldGroupId { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public DateSlidingValues? FromSlidingDate { get; set; }
        public DateSlidingValues? ToSlidingDate { get; set; }
        public string FieldValue2 { get; set; }
        public NumericTypeOperators? OperatorValue { get; set; }

        public long LinkedEntityID
        {
            get;
            set;
        }

        public long FieldCurrencyID { get; set; }
        public long LinkedUserID { get; set; }
        public long OriginalFieldID { get; set; }
        public long OriginalFieldGroupID { get; set; }

        public FieldSearchItem()
        { }

        /// <summary>
        /// A null list gives an empty list; otherwise items are converted in order. A null element
        /// throws, because GetFieldSearchItemDTO reads its properties directly.
        /// </summary>
        public List<BelneVio.FieldSearchItem> GetSearchPhraseFieldsDTO(List<FieldSearchItem> coreSearchPhraseFields)
        {

            if (coreSearchPhraseFields == null)
                return new List<BelneVio.FieldSearchItem>();

            List<BelneVio.FieldSearchItem> searchPhraseFields = new List<BelneVio.FieldSearchItem>();

            foreach (FieldSearchItem coreItem in coreSearchPhraseFields)
            {
                searchPhraseFields.Add(GetFieldSearchItemDTO(coreItem));
            }

            return searchPhraseFields;
        }

        /// <summary>
        /// Builds a new transfer object per call, so changes to the result do not touch the source
        /// item. The nullable dates, sliding dates and operator stay null when unset.
        /// </summary>
        public BelneVio.FieldSearchItem GetFieldSearchItemDTO(FieldSearchItem coreFieldSearchItem)
        {
            BelneVio.FieldSearchItem fieldSearchItem = new BelneVio.FieldSearchItem
            {
                FieldID = coreFieldSearchItem.FieldID,
                FieldValue = coreFieldSearchItem.FieldValue,
                FieldType = coreFieldSearchItem.FieldType,
                FieldGroupId = coreFieldSearchItem.FieldGroupId,
                FromDate = coreFieldSearchItem.FromDate,
                ToDate = coreFieldSearchItem.ToDate,
                FromSlidingDate = coreFieldSearchItem.FromSlidingDate,
                ToSlidingDate = coreFieldSearchItem.ToSlidingDate,
                FieldValue2 = coreFieldSearchItem.FieldValue2,
                OperatorValue = coreFieldSearchItem.OperatorValue,
                LinkedEntityID = coreFieldSearchItem.LinkedEntityID,
                FieldCurrencyID = coreFieldSearchItem.FieldCurrencyID,
                LinkedUserID = coreFieldSearchItem.LinkedUserID,
                OriginalFieldID = coreFieldSearchItem.OriginalFieldID,
                OriginalFieldGroupID = coreFieldSearchItem.OriginalFieldGroupID
            };

            return fieldSearchItem;
        }
    }
}
