using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Aspose.Words;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Exceptions;
using VeldaZo.Tools;

namespace Lie.Legacy
{
    /// <summary>
    /// The EPD file as it is opened, saved, uploaded and downloaded: a zip package with a header
    /// (document tag and file version), the EpdDocumentPoco, the localized units, the Word
    /// document and the assets (images, by name). While the file is open its assets are files in
    /// AssetFolder.
    /// </summary>
    public class EpdDocumentContainer
    {
        /// <summary>
        /// The file version this program writes; a file of a higher version is refused.
        /// </summary>
        public const int FileVersion = 1;

        private const string HeaderEntry = "header.xml";
        private const string DataEntry = "epd.xml";
        private const string UnitsEntry = "units.xml";
        private const string DocumentEntry = "document.docx";
        private const string AssetEntryPrefix = "assets/";

        public EpdDocumentContainer(EpdDocumentPoco document, Document asposeDocument)
        {
            Document = document;
            AsposeDocument = asposeDocument;
            Units = new Dictionary<string, LocalizedUnitPoco>();
            AssetFolder = Path.Combine(Path.GetTempPath(), "Lie.Assets", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(AssetFolder);
        }

        public EpdDocumentPoco Document { get; }

        public Document AsposeDocument { get; }

        public string AssetFolder { get; }

        /// <summary>
        /// Units by "UnitId_LCID", e.g. "12_1031".
        /// </summary>
        public Dictionary<string, LocalizedUnitPoco> Units { get; private set; }

        /// <summary>
        /// The path of the asset file, or null when the file holds no asset of that name.
        /// </summary>
        public string this[string assetName]
        {
            get
            {
                if (string.IsNullOrEmpty(assetName))
                {
                    return null;
                }

                string path = Path.Combine(AssetFolder, assetName);
                return File.Exists(path) ? path : null;
            }
        }

        /// <summary>
        /// Copies the file into the assets under the name, replacing an asset of that name. A
        /// source that is no file (e.g. a web address) or already the asset is left as it is.
        /// </summary>
        public void AddAsset(string name, string path)
        {
            string assetPath = Path.Combine(AssetFolder, name);
            if (!File.Exists(path) || string.Equals(Path.GetFullPath(path), Path.GetFullPath(assetPath), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            File.Copy(path, assetPath, true);
        }

        /// <summary>
        /// The display text of the unit in the language, or null when the file holds none.
        /// </summary>
        public string GetEngineeringPropertyDisplayText(EngineeringUnit engineeringUnit, int lcid)
        {
            LocalizedUnitPoco unit;
            return Units.TryGetValue(string.Format("{0}_{1}", (int)engineeringUnit, lcid), out unit) ? unit.DisplayText : null;
        }

        public static EpdDocumentContainer Load(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return Load(stream);
            }
        }

        public static EpdDocumentContainer FromBytes(byte[] bytes)
        {
            using (var stream = new MemoryStream(bytes))
            {
                return Load(stream);
            }
        }

        /// <summary>
        /// Throws InvalidDataException for a file that is no EPD file and NewerFileVersionException
        /// for a file of a newer version.
        /// </summary>
        public static EpdDocumentContainer Load(Stream stream)
        {
            using (var package = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                XElement header = Read(package, HeaderEntry, XElement.Load);
                if ((string)header.Attribute(Globals.DOCUMENT_CUSTOM_PROPERTY) != Globals.DOCUMENT_CUSTOM_PROPERTY_VALUE)
                {
                    throw new InvalidDataException("The file is no EPD file.");
                }

                int foundFileVersion = (int)header.Attribute("FileVersion");
                if (foundFileVersion > FileVersion)
                {
                    throw new NewerFileVersionException(FileVersion, foundFileVersion);
                }

                var container = new EpdDocumentContainer(
                    Read(package, DataEntry, s => (EpdDocumentPoco)Serializer(typeof(EpdDocumentPoco)).ReadObject(s)),
                    Read(package, DocumentEntry, s => new Document(s)));
                container.Units = Read(package, UnitsEntry, s => (Dictionary<string, LocalizedUnitPoco>)Serializer(container.Units.GetType()).ReadObject(s));
                foreach (ZipArchiveEntry entry in package.Entries.Where(e => e.FullName.StartsWith(AssetEntryPrefix, StringComparison.Ordinal) && e.Name.Length > 0))
                {
                    using (Stream source = entry.Open())
                    using (FileStream target = File.Create(Path.Combine(container.AssetFolder, entry.Name)))
                    {
                        source.CopyTo(target);
                    }
                }

                return container;
            }
        }

        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
            {
                Save(stream);
            }
        }

        public byte[] ToBytes()
        {
            using (var stream = new MemoryStream())
            {
                Save(stream);
                return stream.ToArray();
            }
        }

        public void Save(Stream stream)
        {
            using (var package = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                var header = new XElement("EpdFile", new XAttribute("FileVersion", FileVersion), new XAttribute(Globals.DOCUMENT_CUSTOM_PROPERTY, Globals.DOCUMENT_CUSTOM_PROPERTY_VALUE));
                Write(package, HeaderEntry, header.Save);
                Write(package, DataEntry, s => Serializer(typeof(EpdDocumentPoco)).WriteObject(s, Document));
                Write(package, UnitsEntry, s => Serializer(Units.GetType()).WriteObject(s, Units));
                Write(package, DocumentEntry, s => AsposeDocument.Save(s, SaveFormat.Docx));
                foreach (string file in Directory.GetFiles(AssetFolder))
                {
                    Write(package, AssetEntryPrefix + Path.GetFileName(file), s =>
                    {
                        using (FileStream source = File.OpenRead(file))
                        {
                            source.CopyTo(s);
                        }
                    });
                }
            }
        }

        private static DataContractSerializer Serializer(Type type)
        {
            return new DataContractSerializer(type, KnownTypesCache.GetKnownTypes(null));
        }

        private static T Read<T>(ZipArchive package, string entryName, Func<Stream, T> read)
        {
            ZipArchiveEntry entry = package.GetEntry(entryName) ?? throw new InvalidDataException("The EPD file lacks its part " + entryName + ".");
            using (Stream stream = entry.Open())
            {
                return read(stream);
            }
        }

        private static void Write(ZipArchive package, string entryName, Action<Stream> write)
        {
            using (Stream stream = package.CreateEntry(entryName).Open())
            {
                write(stream);
            }
        }
    }
}
