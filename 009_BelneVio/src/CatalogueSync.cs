namespace BelneVio
{
    /// <summary>
    /// The definition of a catalogue that an outside system synchronises, exchanged as XML.
    /// </summary>
    public class CatalogueDefinition
    {
    }

    /// <summary>
    /// The records an outside system sends to synchronise a catalogue, exchanged as XML.
    /// </summary>
    public class CatalogueSyncData
    {
    }
}
