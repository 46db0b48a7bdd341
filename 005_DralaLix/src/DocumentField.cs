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
	/// <summary>
	/// Document link field; the value is the linked document ID, or null when there is no link.
	/// </summary>
	[Serializable]
	public class DocumentField : ContractField<long?>
	{
		/// <summary>
		/// Referenced aka "local" or ContractDocs list
		/// This must be passed as active List from repoContractPointer property in the "Extension" class
		/// </summary>
		private List<ContractDoc> _ContractDocsPointer;

		/// <summary>
		/// Конструктор
		/// </summary>
		public DocumentField(List<ContractDoc> ContractDocsPointer, AlveNia.ContractField cFld, bool ignoreValue = false)
			:base(cFld) {
			// Собственно само значение этого поля
			 if (!ignoreValue)
			 {
				// IDs of 0 or below are treated as no link.
				if (cFld.LinkedDocumentID > 0)
				{
					this.FieldValue = cFld.LinkedDocumentID;
				}
				else
				{
					FieldValue = null;
				}
			 }
			// Keeps the caller's list itself, so documents added to it later can still be found by
			// DisplayValue.
			this._ContractDocsPointer = ContractDocsPointer;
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
				// Without a value or a document list there is nothing to look up.
				if (
					(this.FieldValue == null)
					||
					(_ContractDocsPointer == null)
					)
				{ return null; }

				var cDoc = _ContractDocsPointer
					.FirstOrDefault(doc => doc.ID == this.FieldValue);

				if (cDoc != null)
				{
					// Example: document "Annex A" with ID 42 shows as "Annex A (#42)".
					return cDoc.DocName + " (#" + cDoc.ID + ")";
				}
				else
				{
					 // A linked ID that is not in the list shows as null, not as the bare ID.
					 return null;
				}
			}
		}

		public override string GetDisplayValueWithFormat(string Format)
		{
			// Document names have no numeric format, so the format is ignored.
			return DisplayValue;
		}

		//Деструктор
		~DocumentField()
		{
			this._ContractDocsPointer = null;
		}
	}
}
