using System;

using YAXLib;
using System.Xml.Serialization;

using AlbeRio;
using AlveNia;
using AlveNia.SystemTables;
using ValriBex;

namespace DralaLix
{
	/// <summary>
	/// Yes/no field; empty text means not set.
	/// </summary>
	[Serializable]
	public class BooleanField : ContractField<bool?>
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public BooleanField(AlveNia.ContractField cFld, bool ignoreValue = false)
			:base(cFld)
		 {
			//Собственно само значение этого поля
			 if (!ignoreValue){
				 // Only "0" is false; any other non-empty text, such as "1" or "no", counts as
				 // true.
				 this.FieldValue = String.IsNullOrEmpty(cFld.FieldValue)
					 ? (bool?)null
					 : (cFld.FieldValue == "0" ? false : true);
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
				// Unset values show nothing rather than No.
				if (this.FieldValue == null) { return null; }
				if (this.FieldValue == true){
					// The text comes from resources, so it follows the UI language.
					return RscActions.Yes;
				}
				else if (this.FieldValue == false){
					return RscActions.No;
				}
				else { return null; }
			}
		}

		public override string GetDisplayValueWithFormat(string Format)
		{
			// Yes and No take no format, so the argument is ignored.
			return DisplayValue;
		}
	}
}
