/*
 * Holds one culture's text for a message type as plain settable values. DescShort, DescLong and
 * NameInPlural carry the wording, CultureId and MsgTypeID name its culture and owner, and MsgType
 * and Language are the linked objects.
 */
namespace CyleFen
{
    using System;
    using System.ComponentModel.DataAnnotations;
    public class MsgTypesLNG: LngEntryExtension
    {
        public string CultureId
        {
            get;
            set;
        }

        /// <summary>
        /// Set on its own, apart from the MsgType reference; nothing here keeps the two in step.
        /// </summary>
        public long MsgTypeID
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

        public System.Guid OrganizationIdentifier
        {
            get;
            set;
        }

        public string NameInPlural
        {
            get;
            set;
        }

        public virtual Language Language
        {
            get;
            set;
        }

        public virtual MsgType MsgType
        {
            get;
            set;
        }
    }
}
