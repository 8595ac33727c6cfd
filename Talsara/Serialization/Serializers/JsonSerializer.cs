/*
 * Writes and reads JSON with Json.NET over UTF-8 streams, taking its settings from the overridable
 * Settings property that subclasses replace.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Talsara.Serialization.Base;

namespace Talsara.Serialization.Serializers
{
    /// <summary>
    /// JSON (UTF-8) through Json.NET.
    /// </summary>
    public class JsonSerializer : SerializerBase
    {
        protected virtual JsonSerializerSettings Settings
        {
            // A new settings object per call means every call starts from Json.NET defaults.
            get { return new JsonSerializerSettings(); }
        }

        public override void Serialize<T>(Stream stream, T dataObject)
        {
            // UTF8Encoding(false) writes no byte order mark; the writer is flushed but not
            // disposed, so the caller's stream stays open.
            var writer = new StreamWriter(stream, new UTF8Encoding(false));
            Newtonsoft.Json.JsonSerializer.Create(Settings).Serialize(writer, dataObject);
            writer.Flush();
        }

        public override object Deserialize(Stream stream, Type type)
        {
            var reader = new StreamReader(stream, Encoding.UTF8);
            return Newtonsoft.Json.JsonSerializer.Create(Settings).Deserialize(reader, type);
        }
    }
}
