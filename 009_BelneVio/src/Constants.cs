namespace BelneVio
{
    /// <summary>
    /// Fixed names and values shared by the parts.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The contract properties a dashboard formula can name ({ID}, {Type}, {Status}, {Name}),
        /// in the order the formula parsers read them.
        /// </summary>
        public static readonly string[] ProperyNames = { "ID", "Type", "Status", "Name" };

        public static class CatalogsConstants
        {
            /// <summary>
            /// The selector field of a catalog that has none; EntitiesDto uses the same value.
            /// </summary>
            public const long EmptyXrefFieldID = -999999;
        }
    }
}
