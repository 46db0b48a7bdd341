/*
 * Gathers per-run context from an InfoPipe: the user rebuilt through a UserDto, the culture, the
 * organization identifier and the language keys as strings. The constructor does not set
 * DataForSingleRun, which starts as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TopContractsBLBase;
using AlveNia;

namespace DralaLix
{
    public class ExecutionInfo
    {
        public User User { get; set; }
        public string CultureIdentifier { get; set; }
        public Guid OrganizationIdentifier { get; set; }
        public List<string> Languages { get; set; }
        public object DataForSingleRun { get; set; }

        public ExecutionInfo(InfoPipe infopipe)
        {
            var userDto = new UserDto(infopipe.User);
            this.User = new User(userDto);
            CultureIdentifier = infopipe.CultureIdentifier;
            OrganizationIdentifier = infopipe.AppPrefs.OrganizationIdentifier;
            Languages = new List<string>();
            Languages.AddRange(infopipe.Languages.Select(l => l.Key.ToString()));
        }
    }
}
