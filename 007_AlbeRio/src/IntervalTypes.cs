namespace AlbeRio
{
    /// <summary>
    /// Unit of the interval by which a cloned contract's events are moved.
    /// </summary>
    public enum IntervalTypes
    {
        Days = 1,
        Months = 2,
        Years = 3
    }
}
