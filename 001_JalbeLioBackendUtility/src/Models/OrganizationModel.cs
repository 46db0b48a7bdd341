/*
 * Describes one organization: its identifier, connection string, app URL, status byte, K11 and K12
 * strings, and its alerts extensions.
 */
using System;
using System.Collections.Generic;

namespace JalbeLioBackend.Utility.Models
{
    public class OrganizationModel
    {
        public Guid OrganizationIdentifier { get; set; }
        public string ConnectionString { get; set; }
        public string AppURL { get; set; }
        public byte Status { get; set; }
        public string K11 { get; set; }
        public string K12 { get; set; }
        public List<AlertsExtensionModel> OrganizationAlertsExtensions { get; set; }
        /// <summary>
        /// Starts OrganizationAlertsExtensions as an empty list, so a new instance has no null
        /// list.
        /// </summary>
        public OrganizationModel()
        {
            OrganizationAlertsExtensions = new List<AlertsExtensionModel>();
        }
    }
}
