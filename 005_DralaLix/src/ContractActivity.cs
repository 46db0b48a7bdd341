/*
 * Defines the core contract activity and the shared base that holds id, flags and external id, and
 * converts activities to and from data-layer objects. The internal constructor and
 * CreateContractActivityList map data-layer rows in, and the static GetDtoList maps them back out,
 * using ID as EntryId. EventTypeExternalID resolves an external id through the event type service
 * each time it is read. Two factory methods build new activities, one of them with generated test
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AlveNia;
using AlveNia.Models.EventTypeModels;
using CyleFen;
using BelneVio;

namespace DralaLix
{
    /// <summary>
    ///     Base class for all contract - related tables in database.
    /// </summary>
    [Serializable]
    public class ContractTableBase
    {
        /// <summary>
        /// All four base members are kept out of both XML outputs. ID stays null until set, and
        /// GetDtoList writes a null ID as EntryId 0.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [YAXLib.YAXDontSerialize]
        public int? ID { get; set; }
        [YAXLib.YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        public bool Deleted { get; set; }
        [YAXLib.YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        public bool New { get; set; }
        [YAXLib.YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        public string ExternalID { get; set; }

    }

    /// <summary>
    ///     Contract activity object (representing a row in ContractEventList
    ///     table in database).
    /// </summary>
    [Serializable]
    public class ContractActivity : ContractTableBase
    {
        #region private members

        [YAXLib.YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        string EventExtID = string.Empty;
        #endregion
        #region public properties

        [System.Xml.Serialization.XmlElement("ActivityName")]
        public string ActivityName { get; set; }

        [System.Xml.Serialization.XmlElement("ActivityDescription")]
        public string ActivityDescription { get; set; }

        [YAXLib.YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        public int? ActivityTypeID { get; set; }

        [System.Xml.Serialization.XmlElement("EventTypeID")]
        public int? EventTypeID { get; set; }

        /// <summary>
        /// For a positive EventTypeID, each read creates an EventTypeService and searches all event
        /// type models, returning null if none has that id. A null or non-positive EventTypeID
        /// gives an empty string, since a lifted comparison with null is false.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "EventExternalID")]
        public String EventTypeExternalID
        {
            get
            {
                if (EventTypeID > 0 && EventTypeID!=null)
                {
                    var _eventTypeService = new AlbeRio.EventTypeService();
                    var _eventType = _eventTypeService.GetEventTypesModels()
                        .FirstOrDefault(x => x.ID == EventTypeID);
                    return _eventType?.ExternalID;
                }
                else
                    return string.Empty;
            }
            set { this.EventExtID = value; }
        }

        [System.Xml.Serialization.XmlElement("ActivityStart")]
        public DateTime ActivityStart { get; set; }

        [YAXLib.YAXDontSerialize]
        [System.Xml.Serialization.XmlIgnore]
        public DateTime? ActivityEnd { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        [YAXLib.YAXDontSerialize]
        public bool? Outbound { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "ActivityID")]
        public long ActivityID { get; set; }

        #endregion
        #region Constructor

        public ContractActivity() { }

        /// <summary>
        /// Copies a data-layer row. EntryId goes both to ActivityID and, cast to int, to ID;
        /// GetDtoList later writes ID back as EntryId, not ActivityID.
        /// </summary>
        internal ContractActivity(AlveNia.ContractActivity contractActivity)
        {
            ActivityName = contractActivity.ActivityName;
            ActivityDescription = contractActivity.ActivityDescription;
            ActivityTypeID = contractActivity.ActivityTypeID;
            EventTypeID = contractActivity.EventTypeID;
            ActivityStart = contractActivity.ActivityStart;
            ActivityEnd = contractActivity.ActivityEnd;
            Outbound = contractActivity.Outbound;
            ActivityID = contractActivity.EntryId;
            ExternalID = contractActivity.ExternalID;
            ID = (int)contractActivity.EntryId;
            Deleted = contractActivity.Deleted;
            New = contractActivity.New;
        }
        /// <summary>
        /// Uses nothing from its own instance. The records list must not be null, since foreach
        /// would throw, whereas GetDtoList accepts null.
        /// </summary>
        public List<ContractActivity> CreateContractActivityList(List<AlveNia.ContractActivity> records)
        {
            List<ContractActivity> retVal = new List<ContractActivity>();
            foreach (var x in records)
            {
                retVal.Add(new ContractActivity(x));
            }

            return retVal;
        }

        #endregion
        #region static methods


        /// <summary>
        /// Null input gives an empty list. A missing ID becomes EntryId 0.
        /// </summary>
        public static List<AlveNia.ContractActivity> GetDtoList(List<ContractActivity> records)
        {
            List<AlveNia.ContractActivity> activities = new List<AlveNia.ContractActivity>();

            if (records != null)
            {

                foreach (ContractActivity act in records)
                {
                    AlveNia.ContractActivity n = new AlveNia.ContractActivity();
                    n.Deleted = act.Deleted;
                    n.ExternalID = act.ExternalID;
                    n.New = act.New;
                    n.ActivityName = act.ActivityName;
                    n.ActivityDescription = act.ActivityDescription;
                    n.ActivityTypeID = act.ActivityTypeID;
                    n.EventTypeID = act.EventTypeID;
                    n.ActivityStart = act.ActivityStart;
                    n.ActivityEnd = act.ActivityEnd;
                    n.Outbound = act.Outbound;
                    n.ExternalID = act.ExternalID;
                    // ActivityID is not read back here, so the entry id depends on ID alone: an
                    // activity from PrepareContractActivity gets 0 and one from the test factory
                    // gets -1.
                    n.EntryId = act.ID != null ? act.ID.Value : 0;

                    activities.Add(n);
                }
            }

            return activities;
        }

        /// <summary>
        ///     Prepare activity record for insertion / update.
        /// </summary>
        /// <returns><see cref="ContractActivity"/> object.</returns>
        public ContractActivity PrepareContractActivity(bool Deleted,
                                                        bool New,
                                                        string ExternalID,
                                                   string ActivityName,
                                                   string ActivityDescription,
                                                   int? ActivityTypeID,
                                                   int? EventTypeID,
                                                   DateTime ActivityStart,
                                                   DateTime? ActivityEnd,
                                                   bool? Outbound)
        {
            // Builds a fresh activity from the arguments without changing this instance; ID and
            // ActivityID stay unset.
            ContractActivity retVal = new ContractActivity();

            retVal.Deleted = Deleted;
            retVal.New = New;
            retVal.ExternalID = ExternalID;
            retVal.ActivityName = ActivityName;
            retVal.ActivityDescription = ActivityDescription;
            retVal.ActivityTypeID = ActivityTypeID;
            retVal.EventTypeID = EventTypeID;
            retVal.ActivityStart = ActivityStart;
            retVal.ActivityEnd = ActivityEnd;
            retVal.Outbound = Outbound;
            retVal.ExternalID = ExternalID;
            

            return retVal;
        }
        /// <summary>
        ///     Prepares an activity record for testing purposes.
        /// </summary>
        /// <returns><see cref="ContractActivity"/>Object.</returns>
        public ContractActivity PrepareContractActivityForTest(int EventTypeID,
                                                               DateTime ActivityStart,                                                  
                                                               bool Outbound
            
                                                   )
        {
            ContractActivity retVal = new ContractActivity();

            // The millisecond timestamp makes the names differ between calls that are at least a
            // millisecond apart, and a new GUID per call gives each ExternalID its own value.
            String ticks = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

            retVal.Deleted = false;
            retVal.New = true;
            retVal.ExternalID = "External ID " + System.Guid.NewGuid().ToString();
            retVal.ActivityName = "ActivityName" + ticks;
            retVal.ActivityDescription = "ActivityDescription" + ticks;
            retVal.EventTypeID = EventTypeID;
            retVal.ActivityStart = ActivityStart;
            retVal.Outbound = Outbound;
            // GetDtoList passes this -1 on as EntryId; ActivityEnd and ActivityTypeID are left
            // null.
            retVal.ID = -1;

            return retVal;
        }

        #endregion
    }

}
