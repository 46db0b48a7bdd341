/*
 * Stores a user reference as a nullable long ID parsed from the source text. It is shown as the
 * matching name from the user service's name list, or null when the ID is absent or unknown.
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
	public class UserField : ContractField<long?>
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public UserField(AlveNia.ContractField cFld, bool ignoreValue = false)
			:base(cFld) {
			//Собственно само значение этого поля
			 if (!ignoreValue) {
				if (!String.IsNullOrWhiteSpace(cFld.FieldValue))
				{
					// long.Parse throws on text that is not an integer or is outside the long
					// range. Null, empty or whitespace-only text stores null instead.
					FieldValue = long.Parse(cFld.FieldValue);
				}
				else
				{
					FieldValue = null;
				}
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
				if (this.FieldValue == null) { return null; }

				var Users = new UserService();
				var c = Users.GetUserNames()
					.FirstOrDefault(c1 => c1.Key == this.FieldValue);

				// An unknown ID yields the default pair, whose value is null.
				if (!(c.Equals(default(KeyValuePair<long, string>))))
				{
					return c.Value;
				}
				else
				{
					 return null;
				}
			}
		}

		public override string GetDisplayValueWithFormat(string Format)
		{
			// Format is ignored, because a user has only a name to show.
			return DisplayValue;
		}
	}
}
