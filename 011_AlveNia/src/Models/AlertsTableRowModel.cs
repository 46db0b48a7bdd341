/*
 * Plain data carrier for one alert row: the contract it concerns, alert and event details,
 * dismissal and to-do people, and the current user's view and edit flags; it has no behaviour of
 * its own.
 */
using System;

namespace AlveNia.Models
{
    public class AlertsTableRowModel
    {
        public long ContractID { get; set; }
        public long? ParentContractTypeID { get; set; }
        public string ContractName { get; set; }
        public long UserID { get; set; }

        public bool Dismissed { get; set; }

        public long DoneTodoID { get; set; }

        /// <summary>
        /// Nullable, so a row may lack a creation or event date.
        /// </summary>
        public DateTime? AlertCreatedOn { get; set; }
        public string AlertTitle { get; set; }
        public string EventName { get; set; }
        public DateTime? EventDate { get; set; }
        public string AlertDescription { get; set; }
        public string ActionsTakenDescription { get; set; }

        public string DismissDescription { get; set; }
        public string TodoCreatorFullName { get; set; }
        public string TodoRecipientFullName { get; set; }

        public bool UserPermittedToView { get; set; }
        public bool UserPermittedToEdit { get; set; }
    }
}
