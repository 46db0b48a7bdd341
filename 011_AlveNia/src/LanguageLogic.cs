/*
 * Reads rows of the database Languages table into plain Language entries and writes edited entries
 * back. Get builds a Languages collection from the entity context, with trimmed text and locked
 * rows first. Save goes through the given entries, finds existing rows by CultureId and copies the
 * fields onto them, adds new rows or removes deleted ones, then commits once. Both methods take
 * either an open entity context or a value that is turned into a new context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;
using TopContractsStorage;

namespace AlveNia
{
    public class Language : SysTableEntryBaseOfBase
    {
        public string LanguageName { get; set; }

        public string LocationName { get; set; }

        public string LanguageNameAtLanguage { get; set; }

        public string LocationNameAtLanguage { get; set; }
        
        public string CultureId { get; set; }

        public bool Locked { get; set; }
    }

    public class Languages : SysTableUnique<Language>
    {
        /// <summary>
        /// Errors are returned, not thrown, so callers must check the result; null means every
        /// change was saved.
        /// </summary>
        public Exception Save(Languages Data, object contextOrConnectionString = null)
        {
            TopContractsV01Entities context;

            try
            {
                // Indlæs gamle entries
                Get(null, contextOrConnectionString);

                // A passed-in context is reused, so these changes join its pending work; any other
                // value goes through Utilities.getTestEnvName to build a fresh context.
                context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

                CyleFen.Language lng = null;
                // Skriv ændringer til databasen
                foreach (Language language in Data.Entries)
                {

                    if (language.New)
                    {
                        lng = new CyleFen.Language();
                    }
                    else
                    {
                        // SingleOrDefault throws when several rows share the CultureId, and the
                        // catch returns that exception.
                        lng = context.Languages.Where(c => c.CultureId == language.CultureId).SingleOrDefault();
                    }
                    
                    lng.LanguageName = language.LanguageName;
                    lng.LocationName = language.LocationName;

                    lng.LanguageNameAtLanguage = language.LanguageNameAtLanguage;
                    lng.LocationNameAtLanguage = language.LocationNameAtLanguage;

                    lng.CultureId = language.CultureId;
                    lng.Locked = language.Locked;

                    // New rows are added, and deleted rows are removed only when found; other rows
                    // stay tracked, so SaveChanges writes the copied fields as updates.
                    if (language.New)
                    {
                        context.Languages.Add(lng);
                    } else if (language.Deleted && lng != null)
                    {
                        context.Languages.Remove(lng);
                    }
                }
                // A single SaveChanges commits all adds, updates and removals together.
                context.SaveChanges();

                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        public static Languages Get(string cultureIdentifier = null, object contextOrConnectionString = null)
        {
            Languages languages = new Languages();

            languages.Entries = new List<Language>();

            // Hent fra database
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // An explicit cultureIdentifier wins; if it is null, SingleLanguageIdentifier limits
            // the result to that culture, and if both are null every row is kept. Stored ids are
            // trimmed first, so "da-DK  " matches "da-DK".
            var poCompanyTypeEntries = context.Languages
                .Where(lng => cultureIdentifier == null ? (SingleLanguageIdentifier == null ? true : lng.CultureId.Trim() == SingleLanguageIdentifier) : lng.CultureId.Trim() == cultureIdentifier);

            // Locked rows sort first because true orders above false; ToList runs the query before
            // the text is trimmed in memory.
            languages.Entries.AddRange(
                poCompanyTypeEntries.OrderByDescending(lng => lng.Locked).
                ToList().Select(ctp => new Language
                {
                    CultureId = ctp.CultureId.Trim(),
                    Locked = ctp.Locked,
                    LanguageNameAtLanguage = ctp.LanguageNameAtLanguage.Trim(),
                    LocationNameAtLanguage = ctp.LocationNameAtLanguage.Trim(),
                    LanguageName = ctp.LanguageName.Trim(),
                    LocationName = ctp.LocationName.Trim()
                }));

            return languages;
        }
    }

}
