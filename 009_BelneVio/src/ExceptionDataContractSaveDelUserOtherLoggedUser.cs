using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when we try to delete the user that is currently logged in.
    /// </summary>
    public class ExceptionDataContractSaveDelUserOtherLoggedUser : ExceptionDataContractSave
    {
        /// <summary>
        /// Derives from the contract save failure, so a refused user deletion reaches save-error
        /// handlers.
        /// </summary>
        public ExceptionDataContractSaveDelUserOtherLoggedUser() : base() { }

        public ExceptionDataContractSaveDelUserOtherLoggedUser(string message) : base(message) { }

        public ExceptionDataContractSaveDelUserOtherLoggedUser(string message, Exception inner) : base(message, inner) { }
    }
}
