using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Intel.NORLAVEX.PowerBoss.XMLClass
{
    /// <summary>
    /// XMLSerializer class to convert xml to Object and Vice versa
    /// </summary>
    public class XMLSerializer
    {
        /// <summary>
        /// Serializes the specified object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The object.</param>
        /// <returns>Returns string</returns>
        public static string Serialize<T>(T obj)
        {
            // A new XmlSerializer is built per call; the typeof(T) constructor is cached by the
            // framework, so this does not leak generated assemblies.
            var xmlSerializer = new XmlSerializer(typeof(T));
            using (StringWriter Writer = new Utf8StringWriter())
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // An empty prefix and namespace suppress the default xsi and xsd declarations in
                // the output.
                ns.Add("", "");
                xmlSerializer.Serialize(Writer, obj, ns);
                return Writer.ToString();
            }
        }

        /// <summary>
        /// Deserializes the specified string XML
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xml">The string XML.</param>
        /// <returns>Returns the deserialized object</returns>
        public static T Deserialize<T>(string xml)
        {
            var xmlSerializer = new XmlSerializer(typeof(T));
            // The StringReader is not disposed; it holds no unmanaged resources, so this is
            // harmless.
            return (T)xmlSerializer.Deserialize(new StringReader(xml));
        }

        /// <summary>
        /// Utf8StringWriter class
        /// </summary>
        private class Utf8StringWriter : StringWriter
        {
            /// <summary>
            /// Gets the encoding.
            /// </summary>
            /// <value>
            /// The encoding.
            /// </value>
            public override Encoding Encoding
            {
                get
                {
                    // Reporting UTF-8 makes the XML declaration say utf-8 instead of the utf-16 a
                    // plain StringWriter would give.
                    return Encoding.UTF8;
                }
            }
        }
    }
}
