/*
 * Declares an exception under ExceptionDataContractSave; the three constructors pass their
 * arguments to the base and keep no extra state.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractSaveMappedUserRoleNotExist : ExceptionDataContractSave
    {
        public ExceptionDataContractSaveMappedUserRoleNotExist() : base() { }

        public ExceptionDataContractSaveMappedUserRoleNotExist(string message) : base(message) { }

        public ExceptionDataContractSaveMappedUserRoleNotExist(string message, Exception inner) : base(message, inner) { }
    }
}
