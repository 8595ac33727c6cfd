using Talsara.Serialization.Base;
using Talsara.Serialization.Serializers;
using System;
using System.IO;
using System.Windows.Markup;
using System.Xml;

namespace Talsara.Wpf.Serialization
{
    /// <summary>
    /// Serializer implementation of <c>IXamlSerializer</c>
    /// </summary>
    public class XamlSerializer : SerializerBase, IXamlSerializer
    {
        /// <summary>
        /// Serializes the specified data in the given stream.
        /// </summary>
        /// <typeparam name="T">The type of the serialized data</typeparam>
        /// <param name="stream">The alredy opened and writable stree where the data have to be serialized</param>
        /// <param name="dataObject">The object containing the data to serialize</param>
        /// <exception cref="ArgumentNullException">stream</exception>
        /// <exception cref="ArgumentNullException">dataObject</exception>
        public override void Serialize<T>(Stream stream, T dataObject)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            if (dataObject == null)
                throw new ArgumentNullException("dataObject");

            // Fragment conformance and no XML declaration let the output be a bare XAML fragment.
            // Namespace declarations already in scope are not repeated.
            XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings()
            {
                Indent = true,
                ConformanceLevel = ConformanceLevel.Fragment,
                OmitXmlDeclaration = true,
                NamespaceHandling = NamespaceHandling.OmitDuplicates
            });

            // Expression mode writes bindings and similar expressions as markup instead of their
            // current evaluated values.
            XamlDesignerSerializationManager manager = new XamlDesignerSerializationManager(writer)
            {
                XamlWriterMode = XamlWriterMode.Expression
            };

            XamlWriter.Save(dataObject, manager);
        }

        /// <summary>
        /// Deserializes the data taken from the specified opened and readable stream.
        /// </summary>
        /// <typeparam name="T">The expected type of the deserialized data</typeparam>
        /// <param name="stream">The alredy opened and readable stream from which to get data</param>
        /// <returns>The deserialization result</returns>
        /// <exception cref="ArgumentNullException">stream</exception>
        public override T Deserialize<T>(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            // The stream is not closed here and stays owned by the caller.
            XmlReader reader = XmlReader.Create(stream);

            // Malformed markup throws from XamlReader.Load. A root object that is not a T fails at
            // the cast.
            return (T)XamlReader.Load(reader);
        }

        /// <summary>
        /// Deserializes the data taken from the specified opened and readable stream.
        /// </summary>
        /// <param name="stream">The alredy opened and readable stream from which to get data</param>
        /// <param name="type">The expected type of the deserialized data</param>
        /// <returns>
        /// The deserialization result
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// stream
        /// or
        /// type
        /// </exception>
        public override object Deserialize(Stream stream, Type type)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (type == null)
                throw new ArgumentNullException("type");

            // The type argument is only checked for null. The root element of the markup decides
            // the returned object.
            return Deserialize<object>(stream); // can throw exceptions
        }
        /// <summary>
        /// Gets or sets the additional types.
        /// </summary>
        /// <value>The additional types.</value>
        public Type[] AdditionalTypes { get; set; }
    }
}
