using System;

namespace BelneVio
{
    /// <summary>
    /// Base of the administration save errors; one catch of it covers them all.
    /// </summary>
    public class ExceptionDataAdminSaveData : ExceptionDataAdmin
    {
        public ExceptionDataAdminSaveData() : base() { }
        public ExceptionDataAdminSaveData(string message) : base(message) { }
        public ExceptionDataAdminSaveData(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Base of the administration export errors.
    /// </summary>
    public class ExceptionDataAdminExportData : ExceptionDataAdmin
    {
        public ExceptionDataAdminExportData() : base() { }
        public ExceptionDataAdminExportData(string message) : base(message) { }
        public ExceptionDataAdminExportData(string message, Exception inner) : base(message, inner) { }
    }
}
