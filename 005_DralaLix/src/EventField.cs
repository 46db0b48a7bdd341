/*
 * Links a contract field to a contract event by its ID, kept as a nullable long. The constructor
 * keeps a reference to the caller's event list. The display members resolve the ID against that
 * list to show the event's name and start date, returning null when the ID, the list or a match is
 * missing. The serialized LinkedEventExternalID is looked up separately through the event type
 * service, and a finalizer drops the list reference.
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
	public class EventField : ContractField<long?>
	{
		/// <summary>
		/// Contract Events list
		/// </summary>
		private List<ContractActivity> _ContractEventsPointer;

		[YAXDontSerialize]
		[XmlIgnore]
		private string EventExternalID = string.Empty;

		[YAXDontSerialize]
		[XmlIgnore]
		private string EventExtID = string.Empty;

		[YAXSerializeAs("LinkedEventExternalID")]
		public string LinkedEventExternalID
		{
			get
			{	
				var id = FieldValue;
				// Null and 0 both mean there is no link, so no service call is made.
				if (id == null) { return null; }else if ((long)id == 0) { return null;}

				// Matches event type models whose ID equals FieldValue. When nothing matches, the
				// null-conditional operator yields null.
				return new EventTypeService().GetEventTypesModels().FirstOrDefault(x => x.ID == this.FieldValue)?.ExternalID;				
			}
			set
			{
				this.EventExtID = value;
			}
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		public EventField(List<ContractActivity> ContractEventsPointer, AlveNia.ContractField cFld, bool ignoreValue = false)
			:base(cFld) {
			//Собственно само значение этого поля
			 if (!ignoreValue)
			 {
				// Only positive IDs count as a link; zero or negative IDs store null.
				if (cFld.LinkedEventID > 0)
				{
					this.FieldValue = cFld.LinkedEventID;
				}
				else
				{
					FieldValue = null;
				}
			 }
			this._ContractEventsPointer = ContractEventsPointer;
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
				if (
					(this.FieldValue == null)
					||
					(_ContractEventsPointer == null)
					)
				{ return null; }

				var cEvent = _ContractEventsPointer
					.FirstOrDefault(doc => doc.ID == this.FieldValue);

				if (cEvent != null)
				{
					// The result is the activity name followed by its start date in short date
					// form, wrapped in " (#...)".
					return cEvent.ActivityName + " (#" + cEvent.ActivityStart.ToShortDateString() + ")";
				}
				else
				{
					 return null;
				}
			}
		}

		public override string GetDisplayValueWithFormat(string Format)
		{
			if (
					(this.FieldValue == null)
					||
					(_ContractEventsPointer == null)
				)
			{ return null; }

			var cEvent = _ContractEventsPointer
				.FirstOrDefault(doc => doc.ID == this.FieldValue);

			if (cEvent != null)
			{
				// Works like DisplayValue, except the start date is formatted with Format, so a
				// custom date pattern controls the text in brackets.
				return cEvent.ActivityName + " (#" + cEvent.ActivityStart.ToString(Format) + ")";
			}
			else
			{
					return null;
			}
		}

		//Деструктор
		~EventField()
		{
			this._ContractEventsPointer = null;
		}
	}
}
