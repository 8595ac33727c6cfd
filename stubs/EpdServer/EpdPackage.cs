// Stand-in for the EPD server: TEMPORARY package format until EpdDocumentContainer arrives.
using System.IO;
using System.Runtime.Serialization;
using VeldaZo;
using VeldaZo.Tools;

namespace EpdServer
{
    internal static class EpdPackage
    {
        private static DataContractSerializer Serializer
        {
            get { return new DataContractSerializer(typeof(EpdDocumentPoco), KnownTypesCache.GetKnownTypes(null)); }
        }

        public static EpdDocumentPoco ReadDocument(byte[] package)
        {
            using (var stream = new MemoryStream(package))
            {
                return (EpdDocumentPoco)Serializer.ReadObject(stream);
            }
        }

        public static byte[] Write(byte[] package, EpdDocumentPoco document)
        {
            return Create(document);
        }

        public static byte[] Create(EpdDocumentPoco document)
        {
            using (var stream = new MemoryStream())
            {
                Serializer.WriteObject(stream, document);
                return stream.ToArray();
            }
        }
    }
}
