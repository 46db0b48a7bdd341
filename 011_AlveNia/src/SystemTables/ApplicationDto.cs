/*
 * Turns Application records into serializable objects that hold a name and a set of
 * contract-related URL strings, with the key kept in the inherited ID. A static helper maps a
 * whole list in the same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using BelneVio;
using System.Data.Entity.Core;
using System.Data.Entity.Migrations;
using System.Data.SqlClient;
using System.Data.Entity;

namespace AlveNia.SystemTables
{
    [Serializable]
    public class ApplicationDto : SysTableEntryBaseWithIDDto
    {
        public string ApplicationName { get; set; }
        public string URLContract { get; set; }
        public string URLContractActivity { get; set; }
        public string URLContractDoc { get; set; }
        public string URLContractField { get; set; }
        public string URLContractTodo { get; set; }
        public string URLContractUser { get; set; }
        

        public ApplicationDto()
        { }

        /// <summary>
        /// Does not chain to a base constructor taking the entry, so the only inherited value set
        /// here is ID.
        /// </summary>
        public ApplicationDto(Application baseEntry)
        {
            // The source key is narrowed into the inherited ID with an explicit int cast.
            this.ID = (int)baseEntry.ApplicationID;
            ApplicationName = baseEntry.ApplicationName;
            URLContract = baseEntry.URLContract;
            URLContractActivity = baseEntry.URLContractActivity;
            URLContractDoc = baseEntry.URLContractDoc;
            URLContractField = baseEntry.URLContractField;
            URLContractTodo = baseEntry.URLContractTodo;
            URLContractUser = baseEntry.URLContractUser;
        }

        #region Static functions

        /// <summary>
        /// Builds one DTO per source entry, in order. An empty list gives an empty result. Unlike
        /// the other list helpers in this namespace, it does no batched entry-text step first.
        /// </summary>
        public static List<ApplicationDto> CreateListFromApps(List<Application> list)
        {

            List<ApplicationDto> returnList = new List<ApplicationDto>();

            foreach (Application application in list)
            {
                ApplicationDto baseObj = new ApplicationDto(application);
                returnList.Add(baseObj);
            }

            return returnList;
        }

        #endregion Static functions
    }
}
