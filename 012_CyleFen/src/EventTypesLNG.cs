/*
 * Holds one culture's text for an event type as plain settable values. DescShort, DescLong and
 * NameInPlural carry the wording, CultureId and EventTypeID name its culture and owner, and
 * EventType and Language are the linked objects.
 */
namespace CyleFen
{
    using System;
    using System.ComponentModel.DataAnnotations;
    public class EventTypesLNG: LngEntryExtension
    {
        public string CultureId
        {
            get;
            set;
        }

        /// <summary>
        /// Set on its own, apart from the EventType reference; nothing here keeps the two in step.
        /// </summary>
        public long EventTypeID
        {
            get;
            set;
        }

        public string DescShort
        {
            get;
            set;
        }

        public string DescLong
        {
            get;
            set;
        }

        public byte[] TS
        {
            get;
            set;
        }

        public string NameInPlural
        {
            get;
            set;
        }

        public System.Guid OrganizationIdentifier
        {
            get;
            set;
        }

        public virtual EventType EventType
        {
            get;
            set;
        }

        public virtual Language Language
        {
            get;
            set;
        }
    }
}
