/*
 * Copies an application-preferences record into a serializable object. Organization name, default
 * culture, default currency ID and the logo flag have public setters. The organization identifier
 * and the looked-up currency, language and location names have internal setters, so outside this
 * assembly they can be read but not set. The parameterless constructor leaves every property at
 * its default value.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using BelneVio;

namespace AlveNia.SystemTables
{
    [Serializable]
    public class AppPrefsDto
    {
        public AppPrefsDto() { }

        //==Values==

        public String OrganizationName { get; set; }
        public String DefaultCulture { get; set; }
        public Int64? DefaultCurrencyId { get; set; }
        public bool HasLogo { get; set; }

        //Foreign

        public string OrganizationIdentifier { get; internal set;}
        public string DefaultCurrencyName { get; internal set; }
        public string DefaultCurrencyDescription { get; internal set; }
        public string DefaultLanguageName { get; internal set; }
        public string DefaultLocationName { get; internal set; }

        /// <summary>
        /// Copies each value straight from the source, with no lookups. The only conversion is the
        /// organization identifier.
        /// </summary>
        public AppPrefsDto(AlveNia.AppPrefs appPrefs)
        {
            OrganizationName = appPrefs.OrganizationName;
            // Converted with ToString, so the object always carries the identifier as text.
            OrganizationIdentifier = appPrefs.OrganizationIdentifier.ToString();
            DefaultCulture = appPrefs.DefaultCulture;
            DefaultCurrencyId = appPrefs.DefaultCurrencyId;
            HasLogo = appPrefs.HasLogo;
            DefaultCurrencyName = appPrefs.DefaultCurrencyName;
            DefaultCurrencyDescription = appPrefs.DefaultCurrencyDescription;

            DefaultLanguageName = appPrefs.DefaultLanguageName;
            DefaultLocationName = appPrefs.DefaultLocationName;
        }
    }
}
