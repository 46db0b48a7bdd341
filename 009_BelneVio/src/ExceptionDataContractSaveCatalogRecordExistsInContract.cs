using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when we try to save something that is found in contract's assigned catalogs.
    /// </summary>
    public class ExceptionDataContractSaveCatalogRecordExistsInContract : ExceptionDataContractSave
    {
        /// <summary>
        /// Catchable as ExceptionDataContractSave; catch it first where a record still held in a
        /// contract's catalogs needs its own handling.
        /// </summary>
        public ExceptionDataContractSaveCatalogRecordExistsInContract() : base() { }

        public ExceptionDataContractSaveCatalogRecordExistsInContract(string message) : base(message) { }

        public ExceptionDataContractSaveCatalogRecordExistsInContract(string message, Exception inner) : base(message, inner) { }
    }
}
