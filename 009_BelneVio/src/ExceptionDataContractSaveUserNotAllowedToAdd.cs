using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when we try to save something that the user
    /// is not allowed to add.
    /// </summary>
    public class ExceptionDataContractSaveUserNotAllowedToAdd : ExceptionDataContractSave
    {
        /// <summary>
        /// User-level add refusal; the role-level refusal is a separate sibling, so handle both
        /// where adding is checked.
        /// </summary>
        public ExceptionDataContractSaveUserNotAllowedToAdd() : base() { }

        public ExceptionDataContractSaveUserNotAllowedToAdd(string message) : base(message) { }

        public ExceptionDataContractSaveUserNotAllowedToAdd(string message, Exception inner) : base(message, inner) { }
    }
}
