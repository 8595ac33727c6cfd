/*
 * Holds a snapshot of Aspose.Words font attributes as plain settable properties, so one run's font
 * values can be kept apart from the document and later written onto other fonts. Apart from Border
 * and Shading, each property stores a value rather than a live font.
 */
using System.Drawing;
using Aspose.Words;

namespace Lie.Legacy
{
    public class FontContainer
    {
        /// <summary>
        /// Bold, BoldBi, Italic, ItalicBi and Underline are written back onto a target font only
        /// when the caller asks to keep document format; the other values are copied back whenever
        /// the container is applied.
        /// </summary>
        public bool AllCaps { get; set; }
        public bool Bidi { get; set; }
        public bool Bold { get; set; }
        public bool BoldBi { get; set; }
        /// <summary>
        /// Border and Shading hold Aspose.Words objects, not copied values. When either is null,
        /// the border and shading copy helpers skip it without error.
        /// </summary>
        public Border Border { get; set; }
        public Color Color { get; set; }
        public bool ComplexScript { get; set; }
        public bool DoubleStrikeThrough { get; set; }
        public bool Emboss { get; set; }
        public bool Engrave { get; set; }
        public bool Hidden { get; set; }
        public Color HighlightColor { get; set; }
        public bool Italic { get; set; }
        public bool ItalicBi { get; set; }
        public double Kerning { get; set; }
        public int LocaleId { get; set; }
        public int LocaleIdBi { get; set; }
        public int LocaleIdFarEast { get; set; }
        public string Name { get; set; }
        public string NameAscii { get; set; }
        public string NameBi { get; set; }
        public string NameFarEast { get; set; }
        public string NameOther { get; set; }
        public bool NoProofing { get; set; }
        public bool Outline { get; set; }
        public double Position { get; set; }
        public int Scaling { get; set; }
        public Shading Shading { get; set; }
        public bool Shadow { get; set; }
        public double Size { get; set; }
        public double SizeBi { get; set; }
        public bool SmallCaps { get; set; }
        public double Spacing { get; set; }
        public bool StrikeThrough { get; set; }
        public Style Style { get; set; }
        public StyleIdentifier StyleIdentifier { get; set; }
        public string StyleName { get; set; }
        public bool Subscript { get; set; }
        public bool Superscript { get; set; }
        public TextEffect TextEffect { get; set; }
        public Underline Underline { get; set; }
        public Color UnderlineColor { get; set; }
    }
}
