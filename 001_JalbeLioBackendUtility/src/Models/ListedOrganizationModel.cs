/*
 * A list of organizations that also carries a CloudInstallation flag.
 */
using System.Collections.Generic;

namespace JalbeLioBackend.Utility.Models
{
    public class ListedOrganizationModel : List<OrganizationModel>
    {
        public bool CloudInstallation { get; set; }
    }
}
