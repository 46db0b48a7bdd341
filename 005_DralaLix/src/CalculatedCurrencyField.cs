/*
 * Holds a calculated numeric field as a float parsed from the source field's text, plus a currency
 * ID that YAX and XML serialization skip. The constructor copies value, type, external ID and
 * currency ID from the source field. Both display members render the number and, when the currency
 * ID is nonzero and the currency service lists it, append that currency's name after a space.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using YAXLib;
using System.Xml.Serialization;

using AlbeRio;
using AlveNia;
using AlveNia.SystemTables;
using ValriBex;

namespace DralaLix
{
	[Serializable]
	public class CalculatedCurrencyField : ContractField<float>
	{
		/// <summary>
		/// Сurrency ID
		/// </summary>
		[YAXDontSerialize]
		[XmlIgnore]
		public long FieldCurrencyID { get; set; }

		/// <summary>
		/// Конструктор
		/// </summary>
		public CalculatedCurrencyField(AlveNia.ContractField cFld, bool ignoreValue = false)
			:base(cFld)
		 {
			//Собственно само значение этого поля
			 if (!ignoreValue){
				// Empty text, or text whose lowercased form contains the error resource string,
				// gives 0. Other text is parsed with the invariant culture, so "12.5" becomes
				// 12.5f, and non-numeric text makes Convert.ToSingle throw.
				FieldValue = (((!String.IsNullOrEmpty(cFld.FieldValue)) && 
					(!(cFld.FieldValue.ToLower().Contains(RscMain.ErrorCalculatingFieldValue)))) ? 
					Convert.ToSingle(cFld.FieldValue, System.Globalization.CultureInfo.InvariantCulture) : 0);
			}
			this.FieldType = cFld.FieldType;
			this.ExternalID = AlveNia.SystemTables.Field.GetFieldExternalID(cFld.EntryId);

			this.FieldCurrencyID = cFld.FieldCurrencyID;
		}

		/// <summary>
		/// Overrides the Display Value (Value in a String Format) for this field
		/// </summary>
		public override string DisplayValue
		{
			get
			{
				string ret_val = FieldValue.ToString();

				if (this.FieldCurrencyID != 0)
				{
					CurrencyService curServ = new CurrencyService();
					var currNames = curServ.GetCurrencyNames();
					var c = currNames
					.FirstOrDefault(c1 => c1.Key == this.FieldCurrencyID);

					// An unknown ID yields the default pair (key 0, null value), so nothing is
					// appended. For example, 12.5 with ID 3 named "EUR" gives "12.5 EUR".
					if (!(c.Equals(default(KeyValuePair<long, string>))))
					{
						ret_val += " " + c.Value;
					}
				}
				return ret_val;
			}
		}

		public override string GetDisplayValueWithFormat(string Format)
		{
			string ret_val = this.FieldValue.ToString(Format);

			if (this.FieldCurrencyID != 0)
			{				
				CurrencyService curServ = new CurrencyService();
				var currNames = curServ.GetCurrencyNames();
				var c = currNames
				.FirstOrDefault(c1 => c1.Key == this.FieldCurrencyID);

				if (!(c.Equals(default(KeyValuePair<long, string>))))
				{
					ret_val += " " + c.Value;
				}
			}			
			return ret_val;
		}
	}
}
