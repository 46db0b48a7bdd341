/*
 * Holds one field's search criterion as independently settable properties, with no validation or
 * defaults of their own. The nullable dates, sliding values and operator stay null until they are
 * set, and every numeric id starts at zero.
 */
using System;

namespace BelneVio
{
    /// <summary>
    /// The transfer form of one field's search criterion (ObreVia.FieldSearchItem copies into it).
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
        /// <summary>
        /// Being nullable lets "no operator" be told apart from every operator value.
        /// </summary>
        public NumericTypeOperators? OperatorValue { get; set; }
        public long LinkedEntityID { get; set; }
        public long FieldCurrencyID { get; set; }
        public long LinkedUserID { get; set; }
        public long OriginalFieldID { get; set; }
        public long OriginalFieldGroupID { get; set; }
    }
}
