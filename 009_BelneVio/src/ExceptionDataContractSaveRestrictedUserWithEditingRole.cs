/*
 * Declares an exception under ExceptionDataContractSave; its constructors only pass their message
 * and inner exception to the base and add nothing.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractSaveRestrictedUserWithEditingRole : ExceptionDataContractSave
    {
        public ExceptionDataContractSaveRestrictedUserWithEditingRole() : base() { }

        public ExceptionDataContractSaveRestrictedUserWithEditingRole(string message) : base(message) { }

        public ExceptionDataContractSaveRestrictedUserWithEditingRole(string message, Exception inner) : base(message, inner) { }
    }
}
