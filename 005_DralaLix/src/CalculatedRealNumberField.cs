using System;
using System.Linq;

using YAXLib;
using System.Xml.Serialization;

using AlbeRio;
using AlveNia;
using AlveNia.SystemTables;

namespace DralaLix
{
	/// <summary>
	/// Calculated number field; empty text or text containing "error" gives 0 instead of a value.
	/// </summary>
	[Serializable]
	public class CalculatedRealNumberField : ContractField<float>
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public CalculatedRealNumberField(AlveNia.ContractField cFld, bool ignoreValue = false)
			:base(cFld)
		 {
			//Собственно само значение этого поля
			 if (!ignoreValue){
				// The "error" check is case-insensitive because the text is lowered first.
				FieldValue = (((!String.IsNullOrEmpty(cFld.FieldValue)) && (!(cFld.FieldValue.ToLower().Contains("error")))) ? Convert.ToSingle(cFld.FieldValue, System.Globalization.CultureInfo.InvariantCulture) : 0);
			}
			this.FieldType = cFld.FieldType;
			this.ExternalID = AlveNia.SystemTables.Field.GetFieldExternalID(cFld.EntryId);
		}

		/// <summary>
		/// Overrides the Display Value (Value in a String Format) for this field
		/// </summary>
		public override string DisplayValue
		{
			get
			{
				// FieldValue is not nullable, so this always returns a number, with 0 for an empty
				// value.
				string ret_val = FieldValue.ToString();
				return ret_val;
			}
		}

		public override string GetDisplayValueWithFormat(string Format)
		{
			string ret_val = this.FieldValue.ToString(Format);
			return ret_val;
		}
	}
}
