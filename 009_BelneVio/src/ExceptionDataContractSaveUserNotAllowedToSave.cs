using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when we try to save something that the user
    /// is not allowed to save.
    /// </summary>
    public class ExceptionDataContractSaveUserNotAllowedToSave : ExceptionDataContractSave
    {
        /// <summary>
        /// Permission refusal raised as a save failure; catch it before ExceptionDataContractSave
        /// when a refused save must be told apart.
        /// </summary>
        public ExceptionDataContractSaveUserNotAllowedToSave() : base() { }

        public ExceptionDataContractSaveUserNotAllowedToSave(string message) : base(message) { }

        public ExceptionDataContractSaveUserNotAllowedToSave(string message, Exception inner) : base(message, inner) { }
    }
}
