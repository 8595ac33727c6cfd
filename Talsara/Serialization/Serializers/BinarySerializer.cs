namespace Talsara.Serialization.Serializers
{
    using Base;

    using System;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;

    /// <summary>
    /// Implementation of the IBinarySerializer using the BinaryFormatter.
    /// </summary>
    public sealed class BinarySerializer : SerializerBase, IBinarySerializer
    {
        /// <summary>
        /// Serializes an object to the provided stream.
        /// 
        /// The object can be a simple or a complex object, in such case also child objects and childs child objects
        /// will be serialized, serializing each into a binary.
        /// </summary>
        /// <typeparam name="T">The type of the object to serialize.</typeparam>
        /// <param name="stream">The Stream where write the serialized data.</param>
        /// <param name="dataObject">The object to serialize.</param>
        public override void Serialize<T>(Stream stream, T dataObject)
        {
            // Every type in the graph must be marked serializable, or the formatter throws a
            // SerializationException; writing starts at the stream's current position.
            var formatter = new BinaryFormatter();
            formatter.Serialize(stream, dataObject);
        }

        /// <summary>
        /// <para>Deserializes an object from binary data.</para>
        /// 
        /// <para>The object to deserialize can be a simple or a complex object, in such case also child objects and childs
        /// child objects will be deserialized.</para>
        /// </summary>
        /// <typeparam name="T">The type of object to deserialize.</typeparam>
        /// <param name="stream">The Stream from which read the serialized data.</param>
        /// <returns>The deserialized object.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when stream is null.</exception>
        public override T Deserialize<T>(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // The object's type comes from the stream data, not from T; because as yields null on
            // a mismatch, a wrong T returns null instead of throwing.
            return this.Deserialize(stream, typeof(T)) as T;
        }

        public override object Deserialize(Stream stream, Type type)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Reads one object graph starting at the stream's current position and moves past it,
            // so the stream must sit where Serialize began writing.
            var formatter = new BinaryFormatter();
            return formatter.Deserialize(stream);
        }
    }
}
