using System;

using YAXLib;
using System.Xml.Serialization;

using AlbeRio;
using AlveNia;
using AlveNia.SystemTables;

namespace DralaLix
{
	/// <summary>
	/// Auto-number field; the display text and the numeric counter are stored separately.
	/// </summary>
	[Serializable]
	public class AutonumberField : ContractField<string>
	{
		/// <summary>
		/// A value in a Long Format
		/// </summary>
		[YAXSerializeAs("FieldValueNumeric")]
		public long FieldValueNumeric { get; set; }

		/// <summary>
		/// Display Format
		/// </summary>		
		[YAXSerializeAs("DisplayFormat")]
		public string DisplayFormat { get; set; }
		
		/// <summary>
		/// Конструктор
		/// </summary>
		public AutonumberField(AlveNia.ContractField cFld, bool ignoreValue = false)
			:base(cFld)
		 {
			//Собственно само значение этого поля
			 if (!ignoreValue){
				// The display text is taken as stored, with no use of DisplayFormat or
				// FieldValueNumeric.
				FieldValue = cFld.FieldValue;
			}
			this.FieldType = cFld.FieldType;
			this.ExternalID = AlveNia.SystemTables.Field.GetFieldExternalID(cFld.EntryId);
						 // Copied even when ignoreValue is set, so the counter and its format are
						 // always loaded.
						 this.FieldValueNumeric = cFld.FieldValueNumeric;
						 this.DisplayFormat = cFld.DisplayFormat;
		}

		/// <summary>
		/// Overrides the Display Value (Value in a String Format) for this field
		/// </summary>
		public override string DisplayValue
		{
			get
			{
				// Shows the stored text as is, so a null or empty value shows as null or empty.
				return this.FieldValue;
			}
		}

		public override string GetDisplayValueWithFormat(string Format)
		{
			// The stored text is already formatted, so the format argument is ignored.
			return DisplayValue;
		}
	}
}
