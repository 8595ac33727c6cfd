using System;
using System.IO;

namespace Talsara.Serialization.Base
{
    /// <summary>
    /// Contract for all serializer.
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// Serializes the specified object into the given stream.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="stream">The stream.</param>
        /// <param name="dataObject">The data object.</param>
        /// <returns></returns>
        void Serialize<T>(Stream stream, T dataObject) where T : class;

        /// <summary>
        /// Deserializes the given stream into an object of the given type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        T Deserialize<T>(Stream stream) where T : class;

        /// <summary>
        /// Deserializes the given stream into an object of the given type.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        object Deserialize(Stream stream, Type type);

        /// <summary>
        /// Deserializes a byte array into an object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="serial">The serial.</param>
        /// <returns></returns>
        T Deserialize<T>(byte[] serial) where T : class;

        /// <summary>
        /// Serializes the given object into a byte array.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        byte[] Serialize<T>(T obj) where T : class;

        /// <summary>
        /// Exports the given object into a file at the given path.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The object.</param>
        /// <param name="path">The path.</param>
        void ExportTo<T>(T obj, string path) where T : class;

        /// <summary>
        /// Deep copies the given object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The object.</param>
        T DeepCopy<T>(T obj) where T : class;

        /// <summary>
        /// Deep copies the given object.
        /// </summary>
        /// <param name="obj">The object.</param>
        object DeepCopy(object obj);

        /// <summary>
        /// Imports an object from serialized file
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">The path.</param>
        T ImportFrom<T>(string path) where T : class;
    }
}
