/*
 * Declares an exception deriving from ExceptionDataContractRead rather than
 * ExceptionDataReporting, so read handlers catch it and reporting handlers do not; its
 * constructors only forward.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataReportingReportingReportTemplateWrong : ExceptionDataContractRead
    {
        public ExceptionDataReportingReportingReportTemplateWrong() : base() { }

        public ExceptionDataReportingReportingReportTemplateWrong(string message) : base(message) { }

        public ExceptionDataReportingReportingReportTemplateWrong(string message, Exception inner) : base(message, inner) { }
    }
}
