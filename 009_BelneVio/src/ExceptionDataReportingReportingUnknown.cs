/*
 * Declares an exception deriving from ExceptionDataReporting, so reporting handlers catch it; its
 * constructors forward message and inner exception unchanged.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataReportingReportingUnknown : ExceptionDataReporting
    {
        public ExceptionDataReportingReportingUnknown() : base() { }

        public ExceptionDataReportingReportingUnknown(string message) : base(message) { }

        public ExceptionDataReportingReportingUnknown(string message, Exception inner) : base(message, inner) { }
    }
}
