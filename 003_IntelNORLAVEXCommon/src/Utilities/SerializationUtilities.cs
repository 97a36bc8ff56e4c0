namespace Intel.NORLAVEX.Common.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using Intel.NORLAVEX.Common.Extensions;

    /// <summary>
    /// Provides utilities to manage serialization.
    /// </summary>
    public static class SerializationUtilities
    {
        /// <summary>
        /// Serializes the specified object into binary format.
        /// </summary>
        /// <param name="o">The object to serialize.</param>
        /// <returns>The serialized object as byte[]</returns>
        public static byte[] BinarySerialize(object o)
        {
            if (o == null)
            {
                // A null input gives null, and BinaryDeserialize maps null back to default(T), so
                // a null survives a round trip.
                return null;
            }

            byte[] result;
            using (var m = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(m, o);
                result = m.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Deserializes the specified data.
        /// </summary>
        /// <typeparam name="T">The type to deserialize into.</typeparam>
        /// <param name="data">The data.</param>
        /// <returns>The deserialized object.</returns>
        public static T BinaryDeserialize<T>(byte[] data)
        {
            if (data == null)
            {
                return default(T);
            }

            object result;
            using (var m = new MemoryStream(data))
            {
                var formatter = new BinaryFormatter();
                result = formatter.Deserialize(m);
            }

            // The cast throws InvalidCastException when the stored object is not a T.
            return (T)result;
        }

        /// <summary>
        /// Deserializes the specified data.
        /// </summary>
        /// <typeparam name="T">The type to deserialize into.</typeparam>
        /// <param name="data">The data.</param>
        /// <returns>The deserialized object.</returns>
        public static T XmlDeserialize<T>(string data)
        {
            MemoryStream ms = null;
            try
            {
                // The text is re-encoded as UTF-8, so an XML declaration that names a different
                // encoding can make parsing fail.
                ms = new MemoryStream(data.ToByteArray(Encoding.UTF8));
                ms.Flush();
                var xs = new System.Xml.Serialization.XmlSerializer(typeof(T));
                return (T)xs.Deserialize(ms);
            }
            finally
            {
                if (ms != null)
                {
                    ms.Close();
                }
            }
        }

        /// <summary>
        /// Deserialize data for a specific type with only few properties.
        /// </summary>
        /// <typeparam name="T">The target type.</typeparam>
        /// <param name="data">The data to deserialize.</param>
        /// <param name="props">The properties to deserialize..</param>
        /// <param name="mode">If the given properties have to be kept or ignored.</param>
        /// <returns>The deserialized object.</returns>
        public static T XmlDeserializePartial<T>(string data, IEnumerable<string> props, PartialSerializationMode mode)
        {
            return (T)XmlDeserializePartial(typeof(T), data, props, mode);
        }

        /// <summary>
        /// Deserialize data for a specific type with only few properties.
        /// </summary>
        /// <param name="type">The target type.</param>
        /// <param name="data">The data to deserialize.</param>
        /// <param name="props">The properties to deserialize..</param>
        /// <param name="mode">If the given properties have to be kept or ignored.</param>
        /// <returns>The deserialized object.</returns>
        public static object XmlDeserializePartial(Type type, string data, IEnumerable<string> props, PartialSerializationMode mode)
        {
            if (props == null)
            {
                throw new ArgumentNullException("props");
            }

            // INCLUDE keeps only the listed names by turning the list around: every other public
            // property and field is ignored. For example, a type with members A, B and C and props
            // {"A"} ends up ignoring B and C. Any other mode ignores the listed names themselves.
            if (mode == PartialSerializationMode.INCLUDE)
            {
                var propNames = type.GetProperties()
                    .Select(x => x.Name)
                    .ToList();
                propNames.AddRange(type.GetFields()
                    .Where(x => x.IsPublic)
                    .Select(x => x.Name));
                // Name matching is case-sensitive, and props is enumerated once per member name
                // here, so a lazy sequence is re-evaluated each time.
                propNames.RemoveAll(x => props.Contains(x));
                props = propNames;
            }

            var overrides = new XmlAttributeOverrides();
            // Each name gets an XmlIgnore override on the target type, so matching elements in the
            // data are skipped and those members keep their default values.
            foreach (var prop in props)
            {
                overrides.Add(type, prop, new XmlAttributes { XmlIgnore = true });
            }

            var xs = new XmlSerializer(type, overrides);
            {
                // data must not be null, since StringReader rejects a null string.
                var xr = XmlReader.Create(new StringReader(data));
                return xs.Deserialize(xr);
            }
        }

        /// <summary>
        /// Deserializes the specified data.
        /// </summary>
        /// <param name="type">The type to deserialize into.</param>
        /// <param name="data">The data.</param>
        /// <returns>The deserialized object.</returns>
        public static object XmlDeserialize(Type type, string data)
        {
            MemoryStream ms = null;
            try
            {
                // The text is re-encoded as UTF-8, so an XML declaration that names a different
                // encoding can make parsing fail.
                ms = new MemoryStream(data.ToByteArray(Encoding.UTF8));
                ms.Flush();
                var xs = new System.Xml.Serialization.XmlSerializer(type);
                return xs.Deserialize(ms);
            }
            finally
            {
                if (ms != null)
                {
                    ms.Close();
                }
            }
        }

        /// <summary>
        /// Serializes the specified data.
        /// </summary>
        /// <typeparam name="T">The type to serialize</typeparam>
        /// <param name="o">The object to serialize.</param>
        /// <returns>The serialized data.</returns>
        public static string XmlSerialize<T>(object o)
        {
            XmlWriter w = null;
            try
            {
                var sb = new StringBuilder();
                var settings = new System.Xml.XmlWriterSettings
                {
                    OmitXmlDeclaration = true,
                    Indent = true,
                    NewLineChars = "\r\n"
                };
                var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // xsi and xsd declarations to the root element.
                ns.Add(string.Empty, string.Empty);
                w = XmlWriter.Create(sb, settings);
                // The serializer is built for T, not for the runtime type of o.
                var xs = new System.Xml.Serialization.XmlSerializer(typeof(T));
                xs.Serialize(w, o, ns);
                return sb.ToString();
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }
            }
        }

        /// <summary>
        /// Serializes the specified data.
        /// </summary>
        /// <param name="o">The object to serialize.</param>
        /// <returns>The serialized data.</returns>
        public static string XmlSerialize(object o)
        {
            XmlWriter w = null;
            try
            {
                var sb = new StringBuilder();
                var settings = new System.Xml.XmlWriterSettings
                {
                    OmitXmlDeclaration = true,
                    Indent = true,
                    NewLineChars = "\r\n"
                };
                var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // xsi and xsd declarations to the root element.
                ns.Add(string.Empty, string.Empty);
                w = XmlWriter.Create(sb, settings);
                // The runtime type of o picks the serializer, so o must not be null.
                var xs = new System.Xml.Serialization.XmlSerializer(o.GetType());
                xs.Serialize(w, o, ns);
                return sb.ToString();
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }
            }
        }

        /// <summary>
        /// Deserializes the specified XML string.
        /// </summary>
        /// <param name="dataContractType">Type of object.</param>
        /// <param name="encoding">The encoding of the data in the xml.</param>
        /// <param name="xml">The XML string to deserialize.</param>
        /// <returns>The object.</returns>
        public static object Deserialize(Type dataContractType, Encoding encoding, string xml)
        {
            MemoryStream stream = null;

            try
            {
                // The bytes must match any encoding named in the XML declaration, or the reader
                // may fail to parse them.
                stream = new MemoryStream(xml.ToByteArray(encoding));
                stream.Flush();

                using (var reader = XmlReader.Create(stream))
                {
                    // Once the reader exists, the finally block no longer disposes the stream; it
                    // is disposed there only if XmlReader.Create fails.
                    stream = null;
                    var serializer = new DataContractSerializer(dataContractType);
                    var o = serializer.ReadObject(reader);
                    return o;
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Deserializes the specified XML string.
        /// </summary>
        /// <param name="dataContractType">Type of object.</param>
        /// <param name="reader">The XML reader to use.</param>
        /// <returns>The object.</returns>
        public static object Deserialize(Type dataContractType, XmlReader reader)
        {
            // The caller owns the reader and its position; it is neither created nor disposed
            // here.
            var serializer = new DataContractSerializer(dataContractType);
            return serializer.ReadObject(reader);
        }

        /// <summary>
        /// Deserializes the specified XML string.
        /// </summary>
        /// <typeparam name="T">Type of object in the XML string to deserialize.</typeparam>
        /// <param name="reader">The XML reader to use.</param>
        /// <returns>The object.</returns>
        public static T Deserialize<T>(XmlReader reader)
        {
            var serializer = new DataContractSerializer(typeof(T));
            return (T)serializer.ReadObject(reader);
        }

        /// <summary>
        /// Deserializes the specified XML string.
        /// </summary>
        /// <typeparam name="T">Type of object in the XML string to deserialize.</typeparam>
        /// <param name="encoding">The encoding to use.</param>
        /// <param name="xml">The XML string to deserialize.</param>
        /// <returns>The object.</returns>
        public static T Deserialize<T>(Encoding encoding, string xml)
        {
            // Null or empty text gives default(T) rather than a parse error; the non-generic
            // overload has no such check.
            if (string.IsNullOrEmpty(xml))
            {
                return default(T);
            }

            MemoryStream stream = null;

            try
            {
                stream = new MemoryStream(xml.ToByteArray(encoding));
                stream.Flush();
                var reader = XmlReader.Create(stream);

                try
                {
                    // Once the reader exists, the outer finally no longer disposes the stream; it
                    // is disposed there only if XmlReader.Create fails.
                    stream = null;
                    var serializer = new DataContractSerializer(typeof(T));
                    var o = (T)serializer.ReadObject(reader);
                    return o;
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Dispose();
                    }
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Serializes the specified object into an XML string.
        /// </summary>
        /// <typeparam name="T">Type of object to serialize.</typeparam>
        /// <param name="obj">The object.</param>
        /// <returns>The XML string.</returns>
        public static string Serialize<T>(object obj)
        {
            StringWriter writer = null;

            try
            {
                writer = new StringWriter(CultureInfo.CurrentCulture);
                using (var writerText = new XmlTextWriter(writer))
                {
                    var serializer = new DataContractSerializer(typeof(T));
                    serializer.WriteObject(writerText, obj);
                    // The text writer must be flushed before the string is read, or buffered
                    // output would be missing from the result.
                    writerText.Flush();
                    return writer.ToString();
                }
            }
            finally
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
            }
        }

        /// <summary>
        /// Serializes the specified object into an XML string.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>The XML string.</returns>
        public static string Serialize(object obj)
        {
            if (obj == null)
            {
                // A null object gives null, so callers cannot tell it apart from a failed lookup
                // on the result.
                return null;
            }

            var dataContractType = obj.GetType();
            StringWriter writer = null;

            try
            {
                writer = new StringWriter(CultureInfo.CurrentCulture);
                using (var writerText = new XmlTextWriter(writer))
                {
                    var serializer = new DataContractSerializer(dataContractType);
                    serializer.WriteObject(writerText, obj);
                    // The text writer must be flushed before the string is read, or buffered
                    // output would be missing from the result.
                    writerText.Flush();
                    return writer.ToString();
                }
            }
            finally
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
            }
        }
    }

}
