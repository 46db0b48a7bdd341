/*
 * Pairs a field ID with a catalog field ID, both serialized by YAXLib as class attributes.
 */
using System;
using YAXLib;

namespace DralaLix
{
    [Serializable]
    public class FieldIDs
    {

        [YAXAttributeForClass]
        public long FieldID { get; set; }
        [YAXAttributeForClass]
        public long CatalogFieldID { get; set; }

        public FieldIDs()
        {
        }
    }

}
