using System;

namespace BelneVio
{
    /// <summary>
    /// Exception User does not have a permit to delete
    /// </summary>
    public class ExceptionDataContractSaveUserWithoutDeletePermission : ExceptionDataContractSave
    {
        /// <summary>
        /// Sits beside ExceptionDataContractSaveUserNotAllowedToDelete; both derive from
        /// ExceptionDataContractSave, so neither catch block catches the other.
        /// </summary>
        public ExceptionDataContractSaveUserWithoutDeletePermission() : base() { }

        public ExceptionDataContractSaveUserWithoutDeletePermission(string message) : base(message) { }

        public ExceptionDataContractSaveUserWithoutDeletePermission(string message, Exception inner) : base(message, inner) { }
    }
}
