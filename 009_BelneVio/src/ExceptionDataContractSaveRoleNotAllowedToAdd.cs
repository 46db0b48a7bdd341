using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when we try to add something but the role is not granted to add it.
    /// </summary>
    public class ExceptionDataContractSaveRoleNotAllowedToAdd : ExceptionDataContractSave
    {
        /// <summary>
        /// Role-level counterpart of ExceptionDataContractSaveUserNotAllowedToAdd; neither derives
        /// from the other, both from ExceptionDataContractSave.
        /// </summary>
        public ExceptionDataContractSaveRoleNotAllowedToAdd() : base() { }

        public ExceptionDataContractSaveRoleNotAllowedToAdd(string message) : base(message) { }

        public ExceptionDataContractSaveRoleNotAllowedToAdd(string message, Exception inner) : base(message, inner) { }
    }
}
