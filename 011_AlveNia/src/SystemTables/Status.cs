using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;

namespace AlveNia.SystemTables
{
    /// <summary>
    /// The data provider object representing the SysTable Status
    /// </summary>
    public class Status : SysTableEntryBase
    {
        /// <summary>
        /// Is Mapped to All
        /// </summary>
        public bool IsMappedToAll { get; set; }

        /// <summary>
        /// List of Mapped Categories
        /// </summary>
        public List<Int64> Categories { get; set; }

        #region constructors

        /// <summary>
        /// Return list of SysTableEntryBaseOfBase from the list of SysTableEntryBaseDto
        /// </summary>
        /// <param name="list">List of SysTableEntryBaseDto</param>
        /// <param name="cultureIdentifier">Culture ID</param>
        /// <param name="contextOrConnectionString">DB Connection String</param>
        /// <returns>List of SysTableEntryBaseOfBase</returns>
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<SysTableEntryBaseDto> list, string cultureIdentifier = null, Object contextOrConnectionString = null)
        {
            List<SysTableEntryBaseOfBase> returnList = new List<SysTableEntryBaseOfBase>();
            if (list != null)
            {
                // This overload accepts plain dtos; a StatusDto passed through it still keeps its
                // mapping fields, since the constructor checks the runtime type.
                foreach (SysTableEntryBaseDto item in list)
                {
                    // A missing language list is filled from the Languages table and written back
                    // onto the caller's dto; each such entry repeats the lookup.
                    if (item.Languages == null)
                    {
                        Languages languages;

                        // Get the datafrom the database
                        languages = Languages.Get(cultureIdentifier, contextOrConnectionString);

                        // Create the list of unique string in it
                        item.Languages = new List<string>();
                        item.Languages.AddRange(languages.Entries.Select(entry => entry.CultureId));
                    }

                    AlveNia.SystemTables.Status returnObject = new AlveNia.SystemTables.Status(item);
                    returnList.Add(returnObject as SysTableEntryBaseOfBase);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Return list of SysTableEntryBaseOfBase from the list of StatusDto
        /// </summary>
        /// <param name="list">List of StatusDto</param>
        /// <param name="cultureIdentifier">Culture ID</param>
        /// <param name="contextOrConnectionString">DB Connection String</param>
        /// <returns>List of SysTableEntryBaseOfBase</returns>
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<StatusDto> list, string cultureIdentifier = null, Object contextOrConnectionString = null)
        {
            List<SysTableEntryBaseOfBase> returnList = new List<SysTableEntryBaseOfBase>();
            if (list != null)
            {
                // This overload exists so a List<StatusDto> can be passed directly; List<T> is not
                // covariant, so it would not bind to the base-dto overload.
                foreach (StatusDto item in list)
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

                    AlveNia.SystemTables.Status returnObject = new AlveNia.SystemTables.Status(item);
                    returnList.Add(returnObject as SysTableEntryBaseOfBase);
                }
            }
            return returnList;
        }

        /// <summary>
        /// The empty constructor
        /// </summary>
        public Status()
        {
        }

        /// <summary>
        /// Handle the translation from a Dto object to a data provider one
        /// </summary>
        /// <param name="item">The original object</param>
        public Status(SysTableEntryBaseDto item)
            : base(item)
        {
            // Handle child class properties
            if (item is StatusDto)
            {
                // Get the child property values
                this.IsMappedToAll = (item as StatusDto).IsMappedToAll;
                // The category list is assigned, not copied, so later changes through either
                // object are seen by both.
                this.Categories = (item as StatusDto).Categories;
            }
        }
        #endregion constructors
    }
}
