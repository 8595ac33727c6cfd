/*
 * Copies an exception and its chain of inner exceptions into plain string members that the XML and
 * data-contract serializers can write. Entries in Data become key/value string pairs. Value-type
 * values are stored through ToString, other values through their own XML serialization, and a
 * failed serialization is stored as text in place of the value.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Talsara.Serialization;

namespace Talsara.Logging
{
    [DataContract]
    public class SerializableException
    {
        private SerializableKeyValuePair[] data;
        public SerializableException()
        {
        }

        public SerializableException(Exception exception)
            : this()
        {
            SetValues(exception);
        }

        [DataMember]
        public SerializableKeyValuePair[] Data
        {
            // The getter never returns null: a missing array is replaced by an empty one, which is
            // then kept.
            get { return (data) ?? (data = new SerializableKeyValuePair[0]); }
            set { data = value; }
        }

        [XmlAttribute]
        [DataMember]
        public string ExceptionType { get; set; }

        [XmlAttribute]
        [DataMember]
        public string HelpLink { get; set; }

        [DataMember]
        public SerializableException InnerException { get; set; }

        [DataMember]
        public string Message { get; set; }

        [XmlAttribute]
        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public string StackTrace { get; set; }

        private void SetData(ICollection collection)
        {
            if (collection == null)
            {
                return;
            }

            // Exception.Data is an IDictionary, and enumerating it yields DictionaryEntry items,
            // so this query collects its entries. The KeyValuePair query covers collections that
            // enumerate pairs instead.
            var queriedDictionaryEntries =
                collection
                    .OfType<DictionaryEntry>()
                    .Select(dictionaryEntry => new SerializableKeyValuePair(dictionaryEntry.Key, dictionaryEntry.Value));
            var queriedKeyValuePairs =
                collection.OfType<System.Collections.Generic.KeyValuePair<Object, Object>>()
                    .Where(valuePair => valuePair.Key != null)
                    .Select(valuePair => new SerializableKeyValuePair(valuePair.Key, valuePair.Value));
            // Pairs come first and dictionary entries after them, each in the collection's
            // enumeration order.
            data = queriedKeyValuePairs.Concat(queriedDictionaryEntries).ToArray();
        }

        private void SetValues(Exception exception)
        {
            if (exception != null)
            {
                ExceptionType = exception.GetType().ToString();
                // A null help link, source or stack trace becomes an empty string, while Message
                // is copied as it is; the stack trace is null for an exception that was never
                // thrown.
                HelpLink = exception.HelpLink ?? string.Empty;
                Message = exception.Message;
                Source = exception.Source ?? string.Empty;
                StackTrace = exception.StackTrace ?? string.Empty;
                SetData(exception.Data);
                if (exception.InnerException != null)
                {
                    // This recursion follows InnerException to the end of the chain, one nested
                    // object per level. For an AggregateException only the first inner exception
                    // is followed, because that is what InnerException returns.
                    InnerException = new SerializableException(exception.InnerException);
                }
            }
        }
    }

    [DataContract]
    [XmlType(TypeName = "KeyValuePair")]
    public struct SerializableKeyValuePair
    {
        public SerializableKeyValuePair(Object key, Object value)
            : this()
        {
            // A null key stays null; any other key is stored as its ToString text.
            Key = key != null ? key.ToString() : null;

            if (value != null)
            {
                // Value types are stored as text, so an int 42 becomes "42". A string is a
                // reference type, so it goes through the XML serializer below rather than
                // ToString.
                if (value.GetType().IsValueType)
                {
                    Value = value.ToString();
                }
                else
                {
                    try
                    {
                        var body = FlexibleSerializer.Serialize(value, SerializerType.Xml, Type.EmptyTypes);
                        Value = System.Text.Encoding.UTF8.GetString(body, 0, body.Length);
                    }
                    catch (Exception exception)
                    {
                        // The serializer's message is wrapped in a SerializationException element,
                        // so the pair is still kept instead of the whole copy failing.
                        Value = String.Format("<SerializationException>{0}</SerializationException>", exception.Message);
                    }
                }

            }
        }

        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
