// Stand-in for Aspose.Words (a paid library that may not be used here): the stand-in's own file format, an XML
// of the node tree with every format property; the blank page images it gives in place of rendering; and the
// deep copies of formats that cloning needs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Aspose.Words.Drawing;
using Aspose.Words.Saving;
using Aspose.Words.Tables;

namespace Aspose.Words
{
    internal static class DocumentStore
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly HashSet<Type> FormatTypes = new HashSet<Type>
        {
            typeof(Font), typeof(ParagraphFormat), typeof(Border), typeof(BorderCollection), typeof(Shading), typeof(TabStopCollection),
            typeof(PageSetup), typeof(CellFormat), typeof(RowFormat), typeof(PreferredWidth), typeof(ImageData)
        };

        private static readonly MethodInfo MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>A shallow copy whose format objects are copied too.</summary>
        internal static T Copy<T>(T source) where T : class
        {
            if (source == null) return null;
            var copy = (T)MemberwiseClone.Invoke(source, null);
            for (Type type = copy.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(Members | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(copy);
                    if (value != null && FormatTypes.Contains(value.GetType())) field.SetValue(copy, Copy(value));
                    else if (value is List<TabStop>) field.SetValue(copy, new List<TabStop>((List<TabStop>)value));
                }
            }

            return copy;
        }

        internal static void Write(Document document, Stream stream)
        {
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CheckCharacters = false }))
            {
                NodeElement(document).Save(writer);
            }
        }

        internal static void Read(Document document, Stream stream)
        {
            XElement root;
            using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { CheckCharacters = false }))
            {
                root = XElement.Load(reader);
            }

            if (root.Name.LocalName != "Document") throw new InvalidDataException("This is no document of the Aspose.Words stand-in.");
            ReadNode(root, document);
        }

        internal static void WritePage(Document document, Stream stream, ImageSaveOptions options)
        {
            // The section at PageIndex stands for the page, and the PNG is a blank white sheet of
            // that section's page size, e.g. 612 points at 96 dpi gives 816 pixels wide;
            // Aspose.Words instead lays the document out into pages and renders their text and
            // images.
            var section = (Section)document.GetChildNodes(NodeType.Section, false)[options.PageIndex];
            int width = (int)Math.Ceiling(section.PageSetup.PageWidth / 72 * options.Resolution);
            int height = (int)Math.Ceiling(section.PageSetup.PageHeight / 72 * options.Resolution);
            using (var page = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(page)) graphics.Clear(Color.White);
                page.Save(stream, ImageFormat.Png);
            }
        }

        private static XElement NodeElement(Node node)
        {
            XElement element = MembersElement(node.NodeType.ToString(), node, null);
            var composite = node as CompositeNode;
            if (composite != null) element.Add(composite.children.Select(NodeElement));
            return element;
        }

        /// <summary>
        /// Only the values that differ from those of a new format object are written. The collection-wide
        /// values of a border collection are left out: its six borders carry them.
        /// </summary>
        private static XElement MembersElement(string name, object target, object defaults)
        {
            var element = new XElement(name);
            PropertyInfo[] properties = target.GetType().GetProperties(Members);
            foreach (PropertyInfo property in properties.Where(p => IsScalar(p.PropertyType) && p.GetSetMethod(true) != null && !(target is BorderCollection)))
            {
                object value = property.GetValue(target);
                if (value != null && (defaults == null || !Equals(value, property.GetValue(defaults)))) element.Add(new XAttribute(property.Name, ToText(value)));
            }

            foreach (PropertyInfo property in properties.Where(p => FormatTypes.Contains(p.PropertyType)))
            {
                object value = property.GetValue(target);
                if (value == null) continue;
                XElement child = MembersElement(property.Name, value, Activator.CreateInstance(value.GetType(), true));
                if (child.HasAttributes || child.HasElements) element.Add(child);
            }

            var tabStops = target as TabStopCollection;
            if (tabStops != null) element.Add(tabStops.stops.Select(stop => MembersElement("TabStop", stop, null)));
            return element;
        }

        private static void ReadNode(XElement element, Node node)
        {
            ReadMembers(element, node);
            var composite = node as CompositeNode;
            foreach (XElement child in element.Elements())
            {
                NodeType type;
                if (composite == null || !Enum.TryParse(child.Name.LocalName, out type)) continue;
                Node childNode = Create(type, node.Document);
                composite.AppendChild(childNode);
                ReadNode(child, childNode);
            }
        }

        /// <summary>A value not written keeps the new object's value.</summary>
        private static void ReadMembers(XElement element, object target)
        {
            foreach (PropertyInfo property in target.GetType().GetProperties(Members).Where(p => IsScalar(p.PropertyType) && p.GetSetMethod(true) != null && !(target is BorderCollection)))
            {
                XAttribute attribute = element.Attribute(property.Name);
                if (attribute != null) property.SetValue(target, FromText(property.PropertyType, attribute.Value));
            }

            foreach (XElement child in element.Elements())
            {
                PropertyInfo property = target.GetType().GetProperty(child.Name.LocalName, Members);
                if (property == null || !FormatTypes.Contains(property.PropertyType)) continue;
                if (property.GetSetMethod(true) == null)
                {
                    ReadMembers(child, property.GetValue(target));
                    continue;
                }

                object value = Activator.CreateInstance(property.PropertyType, true);
                ReadMembers(child, value);
                property.SetValue(target, value);
            }

            var tabStops = target as TabStopCollection;
            if (tabStops == null) return;
            foreach (XElement child in element.Elements("TabStop"))
            {
                var stop = (TabStop)Activator.CreateInstance(typeof(TabStop), true);
                ReadMembers(child, stop);
                tabStops.stops.Add(stop);
            }
        }

        private static Node Create(NodeType type, Document document)
        {
            switch (type)
            {
                case NodeType.Section: return new Section(document);
                case NodeType.Body: return new Body(document);
                case NodeType.Paragraph: return new Paragraph(document);
                case NodeType.Run: return new Run(document, string.Empty);
                case NodeType.Table: return new Table(document);
                case NodeType.Row: return new Row(document);
                case NodeType.Cell: return new Cell(document);
                case NodeType.BookmarkStart: return new BookmarkStart(document, string.Empty);
                case NodeType.BookmarkEnd: return new BookmarkEnd(document, string.Empty);
                case NodeType.Shape: return new Shape(document, ShapeType.Image);
                case NodeType.DrawingML: return new DrawingML(document);
                // Only these node types can be rebuilt on load, whereas Aspose.Words loads many
                // more, such as fields, comments and headers.
                default: throw new InvalidDataException("A document cannot hold a node of type " + type + " here.");
            }
        }

        private static bool IsScalar(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Color) || type == typeof(byte[]);
        }

        private static string ToText(object value)
        {
            if (value is Color) return ((Color)value).IsEmpty ? string.Empty : ((Color)value).ToArgb().ToString("X8");
            if (value is byte[]) return Convert.ToBase64String((byte[])value);
            if (value is double) return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is float) return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(Type type, string text)
        {
            if (type == typeof(Color)) return text.Length == 0 ? Color.Empty : Color.FromArgb(int.Parse(text, NumberStyles.HexNumber));
            if (type == typeof(byte[])) return Convert.FromBase64String(text);
            if (type.IsEnum) return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
