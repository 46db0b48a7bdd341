/*
 * Carries one alerts extension. It holds an identifier, a name and description, master schedule,
 * button and settings strings, a status with its change date and reason, a default culture, and
 * two four-part version numbers: the extension's own and a compatible one. Every member except the
 * identifier can be null, so an absent value stays null.
 */
using System;

namespace JalbeLioBackend.Utility.Models
{
    public class AlertsExtensionModel
    {
        public Guid ExtensionIdentifier { get; set; }
        public string ExtensionName { get; set; }
        public string ExtensionDescription { get; set; }
        public string MasterCronExpression { get; set; }
        public bool? MasterScheduleAsCron { get; set; }
        public string MasterButtonsSettings { get; set; }
        public string MasterExtensionSettings { get; set; }
        public string MasterSettingsURL { get; set; }
        public byte? Status { get; set; }
        public DateTime? StatusChangeDate { get; set; }
        public string StatusChangeReason { get; set; }
        public string DefaultCultureId { get; set; }
        public string AdditionalInformation { get; set; }
        /// <summary>
        /// Each version part is a separate nullable int, so a partly known version can be stored,
        /// and no range is checked here.
        /// </summary>
        public int? VersionMajor { get; set; }
        public int? VersionMinor { get; set; }
        public int? VersionBuild { get; set; }
        public int? VersionRevision { get; set; }
        public int? CompatibleVersionMajor { get; set; }
        public int? CompatibleVersionMinor { get; set; }
        public int? CompatibleVersionBuild { get; set; }
        public int? CompatibleVersionRevision { get; set; }
    }
}
