/*
 * Payload naming a contract type and an optional status, with Version preset to 1 by the
 * constructor.
 */
using System;

namespace AlveNia.Models.DashboardButtonModels
{
    public class ActionCreateItem
    {
        public long ContractTypeID { get; set; }
        public long? StatusID { get; set; }
        public long Version { get; set; }

        public ActionCreateItem()
        {
            this.Version = 1;
        }
    }
}
