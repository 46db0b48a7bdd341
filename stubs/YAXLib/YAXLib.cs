// Stand-in for the YAXLib XML serializer, which no registry serves. Nothing here calls its
// serializer; the service objects only carry its attributes, so this declares those attributes and
// the enums they take, with the arguments the files give them.
using System;

namespace YAXLib
{
    public enum YAXCollectionSerializationTypes
    {
        Recursive,
        RecursiveWithNoContainingElement
    }

    public enum YAXNodeTypes
    {
        Attribute,
        Content
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property)]
    public class YAXSerializeAsAttribute : Attribute
    {
        public YAXSerializeAsAttribute(string serializeAs)
        {
            SerializeAs = serializeAs;
        }

        public string SerializeAs { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class YAXAttributeForClassAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class YAXDontSerializeAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class YAXCollectionAttribute : Attribute
    {
        public YAXCollectionAttribute(YAXCollectionSerializationTypes serializationType)
        {
            SerializationType = serializationType;
        }

        public YAXCollectionSerializationTypes SerializationType { get; private set; }
        public string EachElementName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class YAXDictionaryAttribute : Attribute
    {
        public string EachPairName { get; set; }
        public string KeyName { get; set; }
        public string ValueName { get; set; }
        public YAXNodeTypes SerializeKeyAs { get; set; }
        public YAXNodeTypes SerializeValueAs { get; set; }
    }
}
