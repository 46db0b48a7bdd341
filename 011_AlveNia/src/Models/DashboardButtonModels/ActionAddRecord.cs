/*
 * Payload naming a field group, with Version preset to 1 by the constructor.
 */
using System;

namespace AlveNia.Models.DashboardButtonModels
{
    public class ActionAddRecord
    {
        public long FieldGroupID { get; set; }
        public long Version { get; set; }

        public ActionAddRecord()
        {
            this.Version = 1;
        }
    }
}
