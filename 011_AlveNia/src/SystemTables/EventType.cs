using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;

namespace AlveNia.SystemTables
{
    /// <summary>
    /// The data provider object representing the SysTable EventType
    /// </summary>
    public class EventType : SysTableEntryBase
    {
        #region Core methods

        /// <summary>
        /// Return list of SysTableEntryBaseOfBase from the list of SysTableEntryBaseDto
        /// </summary>
        /// <param name="list">List of dto objects</param>
        /// <param name="cultureIdentifier">Culture ID</param>
        /// <param name="contextOrConnectionString">DB Connection String</param>
        /// <returns>List of SysTableEntryBaseOfBase</returns>
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<SysTableEntryBaseDto> list, string cultureIdentifier = null, Object contextOrConnectionString = null)
        {
            List<SysTableEntryBaseOfBase> returnList = new List<SysTableEntryBaseOfBase>();
            if (list != null)
            {
                // A null list returns an empty list. Entries lacking languages get the list from
                // the Languages table, filtered by cultureIdentifier, and this changes the
                // caller's dto.
                foreach (SysTableEntryBaseDto item in list)
                {
                    if (item.Languages == null)
                    {
                        Languages languages;

                        // Get the datafrom the database
                        languages = Languages.Get(cultureIdentifier, contextOrConnectionString);

                        // Create the list of unique string in it
                        item.Languages = new List<string>();
                        item.Languages.AddRange(languages.Entries.Select(entry => entry.CultureId));
                    }

                    // The base constructor does the whole conversion; EventType adds no fields of
                    // its own.
                    AlveNia.SystemTables.EventType returnObject = new AlveNia.SystemTables.EventType(item);
                    returnList.Add(returnObject as SysTableEntryBaseOfBase);
                }
            }
            return returnList;
        }
        #endregion Core methods

        #region constructors

        /// <summary>
        /// The empty constructor
        /// </summary>
        public EventType()
        {
        }

        /// <summary>
        /// Handle the translation from a Dto object to a data provider one
        /// </summary>
        /// <param name="item">The original object</param>
        public EventType(SysTableEntryBaseDto item)
            : base(item)
        {
        }
        #endregion constructors
    }
}
