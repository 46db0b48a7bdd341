using System;

namespace BelneVio
{
    /// <summary>
    /// A date span of a search; an open side is null.
    /// </summary>
    public class DateRange
    {
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
