using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when we try to delete an event that has alert in service.
    /// </summary>
    public class ExceptionDataContractSaveDeleteEventWithAlert : ExceptionDataContractSave
    {
        /// <summary>
        /// An event deletion refused because of an alert is reported as a save failure, not through
        /// ExceptionDataContractDelete.
        /// </summary>
        public ExceptionDataContractSaveDeleteEventWithAlert() : base() { }

        public ExceptionDataContractSaveDeleteEventWithAlert(string message) : base(message) { }

        public ExceptionDataContractSaveDeleteEventWithAlert(string message, Exception inner) : base(message, inner) { }
    }
}
