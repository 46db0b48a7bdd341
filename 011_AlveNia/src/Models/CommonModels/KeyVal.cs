/*
 * Generic pair with a settable key and a settable value.
 */
namespace AlveNia.Models.CommonModels
{
    public class KeyVal<K, V>
    {
        public K Key { get; set; }
        public V Value { get; set; }
    }
}
