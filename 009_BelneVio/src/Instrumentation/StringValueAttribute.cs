using System;
using System.Reflection;

namespace BelneVio.Instrumentation
{
    /// <summary>
    /// Gives an enum member the text it is written as (a log category's name, for one).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class StringValueAttribute : Attribute
    {
        public string Value { get; private set; }

        public StringValueAttribute(string value)
        {
            Value = value;
        }
    }

    public static class StringValueExtensions
    {
        /// <summary>
        /// The member's StringValue text, or its name where it has none.
        /// </summary>
        public static string StringValue(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            StringValueAttribute attribute = field == null ? null : (StringValueAttribute)Attribute.GetCustomAttribute(field, typeof(StringValueAttribute));
            return attribute != null ? attribute.Value : value.ToString();
        }
    }
}
