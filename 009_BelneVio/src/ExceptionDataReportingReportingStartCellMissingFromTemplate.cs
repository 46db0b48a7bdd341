/*
 * Declares an exception deriving from ExceptionDataContractRead, not ExceptionDataReporting, so it
 * is caught as a read failure; its three constructors forward message and inner exception.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataReportingReportingStartCellMissingFromTemplate : ExceptionDataContractRead
    {
        public ExceptionDataReportingReportingStartCellMissingFromTemplate() : base() { }

        public ExceptionDataReportingReportingStartCellMissingFromTemplate(string message) : base(message) { }

        public ExceptionDataReportingReportingStartCellMissingFromTemplate(string message, Exception inner) : base(message, inner) { }
    }
}
