namespace ObreVia
{
    /// <summary>
    /// The regions of the older field reference {g.ID.Name} that TestsUtilities writes. Kept apart
    /// from BelneVio.FormulaRegion, whose every value the formula code walks through.
    /// </summary>
    public enum FormulaRegion
    {
        GENERAL_INFO,
        TIME_INFO,
        PAYMENTS_INFO,
        CUSTOM_INFO
    }
}
