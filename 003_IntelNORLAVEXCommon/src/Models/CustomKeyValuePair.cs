/*
 * Serializable generic key/value holder; the empty constructor lets XmlSerializer create an
 * instance and then set Key and Value.
 */
using System;
using System.Xml.Serialization;

namespace Intel.NORLAVEX.Common.Models
{
    [Serializable]
    [XmlType(TypeName = "CustomKeyValuePair")]
    public class CustomKeyValuePair<K, V>
    {
        public K Key { get; set; }
        public V Value { get; set; }

        public CustomKeyValuePair()
        { }
        public CustomKeyValuePair(K k, V v)
        {
            Key = k;
            Value = v;
        }
    }
}
