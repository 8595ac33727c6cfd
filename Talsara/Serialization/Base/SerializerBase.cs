using System;
using System.IO;

namespace Talsara.Serialization.Base
{
    /// <summary>
    /// Base of the serializers: a subclass writes and reads streams, this class builds bytes,
    /// files and deep copies on top of that.
    /// </summary>
    public abstract class SerializerBase : ISerializer
    {
        public abstract void Serialize<T>(Stream stream, T dataObject) where T : class;

        public virtual T Deserialize<T>(Stream stream) where T : class
        {
            return (T)Deserialize(stream, typeof(T));
        }

        public abstract object Deserialize(Stream stream, Type type);

        public T Deserialize<T>(byte[] serial) where T : class
        {
            using (var stream = new MemoryStream(serial))
            {
                return Deserialize<T>(stream);
            }
        }

        public byte[] Serialize<T>(T obj) where T : class
        {
            using (var stream = new MemoryStream())
            {
                Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public void ExportTo<T>(T obj, string path) where T : class
        {
            using (var stream = File.Create(path))
            {
                Serialize(stream, obj);
            }
        }

        public T ImportFrom<T>(string path) where T : class
        {
            using (var stream = File.OpenRead(path))
            {
                return Deserialize<T>(stream);
            }
        }

        public T DeepCopy<T>(T obj) where T : class
        {
            return (T)DeepCopy((object)obj);
        }

        /// <summary>
        /// Writes the object and reads it back as its runtime type; null stays null.
        /// </summary>
        public object DeepCopy(object obj)
        {
            if (obj == null) return null;
            using (var stream = new MemoryStream())
            {
                Serialize(stream, obj);
                stream.Position = 0;
                return Deserialize(stream, obj.GetType());
            }
        }
    }
}
