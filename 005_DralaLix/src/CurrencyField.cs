/*
 * Holds a currency amount as a nullable float plus a serialized currency ID. The currency's
 * external ID is exposed for serialization by looking it up from that ID. The constructor parses
 * the source text. The display members return null when there is no amount; otherwise they return
 * the number followed by the currency name, if the currency service lists the ID.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using YAXLib;
using System.Xml.Serialization;

using AlbeRio;
using AlveNia;
using AlveNia.SystemTables;

namespace DralaLix
{
	[Serializable]
	public class CurrencyField : ContractField<float?>
	{
		/// <summary>
		/// Сurrency ID
		/// </summary>		
		[YAXSerializeAs("FieldCurrencyID")]
		public long FieldCurrencyID { get; set; }

		[YAXDontSerialize]
		[XmlIgnore]
		private string CurrencyExternalID = string.Empty;

		[YAXSerializeAs("FieldCurrencyExternalID")]
		public string FieldCurrencyExternalID
		{
			get
			{
				// This value is computed from FieldCurrencyID on every read. A value given to the
				// setter is stored only in the private string, so it is not what a later read
				// returns.
				return AlveNia.SystemTables.Currency.GetCurrencyExternalID(FieldCurrencyID);
			}
			set
			{
				this.CurrencyExternalID = value;
			}
		}
		
		/// <summary>
		/// Конструктор
		/// </summary>
		public CurrencyField(AlveNia.ContractField cFld, bool ignoreValue = false)
			:base(cFld)
		 {
			//Собственно само значение этого поля
			 if (!ignoreValue){
				// The value starts at null, so empty or non-numeric text leaves no amount.
				// TryParse uses the current culture and does not throw here.
				FieldValue = null;

				float i;
				if (!string.IsNullOrEmpty(cFld.FieldValue) && float.TryParse(cFld.FieldValue, out i))
				{
					FieldValue = i;
				}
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
				if (FieldValue == null) { return null; }
				string ret_val = FieldValue.ToString();

				var cur_id = this.FieldCurrencyID;
				CurrencyService curServ = new CurrencyService();
				var currNames = curServ.GetCurrencyNames();
				var c = currNames
					.FirstOrDefault(c1 => c1.Key == this.FieldCurrencyID);

				// Unlike CalculatedCurrencyField, there is no zero-ID check here. An ID missing
				// from the list gives the default pair, so the bare number is returned.
				if (!(c.Equals(default(KeyValuePair<long, string>))))
				{
					ret_val += " " + c.Value;
				}
				return ret_val;
			}
		}

		public override string GetDisplayValueWithFormat(string Format)
		{
			if (this.FieldValue == null) { return null; }
			// The null check above makes this cast valid. Format is any float format string, such
			// as "N2".
			string ret_val = ((float)this.FieldValue).ToString(Format);

			var cur_id = this.FieldCurrencyID;
			CurrencyService curServ = new CurrencyService();
			var currNames = curServ.GetCurrencyNames();
			var c = currNames
				.FirstOrDefault(c1 => c1.Key == this.FieldCurrencyID);

			if (!(c.Equals(default(KeyValuePair<long, string>))))
			{
				ret_val += " " + c.Value;
			}
			return ret_val;
		}
	}
}
