// Stand-in for Aspose.Words (a paid library that may not be used here): the formats of runs, paragraphs and
// pages as plain properties, with only the members Lie.Legacy and Lie.Client call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;

namespace Aspose.Words
{
    public enum ParagraphAlignment
    {
        /// <summary>
        /// Only Left and Center exist here; the ParagraphAlignment of Aspose.Words also has Right
        /// and Justify, among others.
        /// </summary>
        Left,
        Center
    }

    public enum LineStyle
    {
        None
    }

    public enum Underline
    {
        None,
        Single
    }

    public enum TextEffect
    {
        None
    }

    public enum TextOrientation
    {
        Horizontal
    }

    public enum DropCapPosition
    {
        None
    }

    public enum LineSpacingRule
    {
        Multiple
    }

    public enum TextureIndex
    {
        TextureNone
    }

    public enum TabAlignment
    {
        Left
    }

    public enum TabLeader
    {
        None
    }

    public enum StyleIdentifier
    {
        Normal = 0,
        Heading1 = 1,
        Heading2 = 2,
        User = 4094
    }

    public class Font
    {
        public string Name { get; set; } = "Times New Roman";
        public double Size { get; set; } = 12;
        public bool AllCaps { get; set; }
        public bool Bidi { get; set; }
        public bool Bold { get; set; }
        public bool BoldBi { get; set; }
        public Border Border { get; } = new Border();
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
        public int LocaleId { get; set; } = 1033;
        public int LocaleIdBi { get; set; }
        public int LocaleIdFarEast { get; set; }
        public string NameAscii { get; set; }
        public string NameBi { get; set; }
        public string NameFarEast { get; set; }
        public string NameOther { get; set; }
        public bool NoProofing { get; set; }
        public bool Outline { get; set; }
        public double Position { get; set; }
        public int Scaling { get; set; } = 100;
        public Shading Shading { get; } = new Shading();
        public bool Shadow { get; set; }
        public double SizeBi { get; set; } = 12;
        public bool SmallCaps { get; set; }
        public double Spacing { get; set; }
        public bool StrikeThrough { get; set; }
        public StyleIdentifier StyleIdentifier { get; set; }
        public string StyleName { get; set; }
        public bool Subscript { get; set; }
        public bool Superscript { get; set; }
        public TextEffect TextEffect { get; set; }
        public Underline Underline { get; set; }
        public Color UnderlineColor { get; set; }
    }

    public class ParagraphFormat
    {
        public ParagraphAlignment Alignment { get; set; }
        public bool Bidi { get; set; }
        public BorderCollection Borders { get; } = new BorderCollection();
        public DropCapPosition DropCapPosition { get; set; }
        public double FirstLineIndent { get; set; }
        public bool IsListItem { get; internal set; }
        public bool KeepTogether { get; set; }
        public bool KeepWithNext { get; set; }
        public double LeftIndent { get; set; }
        public double LineSpacing { get; set; } = 12;
        public LineSpacingRule LineSpacingRule { get; set; }
        public int LinesToDrop { get; set; }
        public bool NoSpaceBetweenParagraphsOfSameStyle { get; set; }
        public int OutlineLevel { get; set; }
        public bool PageBreakBefore { get; set; }
        public double RightIndent { get; set; }
        public Shading Shading { get; } = new Shading();
        public double SpaceAfter { get; set; }
        public bool SpaceAfterAuto { get; set; }
        public double SpaceBefore { get; set; }
        public bool SpaceBeforeAuto { get; set; }
        public bool SuppressAutoHyphens { get; set; }
        public bool SuppressLineNumbers { get; set; }
        public TabStopCollection TabStops { get; } = new TabStopCollection();
        public bool WidowControl { get; set; } = true;

        /// <summary>A built-in style name ("Normal", "Heading 1") gives its identifier; any other name is a user style.</summary>
        public string StyleName { get; set; } = "Normal";

        /// <summary>
        /// Each call builds a detached Style that holds only the name; in Aspose.Words it is the
        /// document's own style object, with its formatting.
        /// </summary>
        public Style Style => new Style(StyleName);
    }

    public class Style
    {
        internal Style(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public StyleIdentifier StyleIdentifier
        {
            get
            {
                StyleIdentifier identifier;
                string name = (Name ?? string.Empty).Replace(" ", string.Empty);
                // Only Normal, Heading 1 and Heading 2 map to identifiers; any other built-in
                // name, such as "Heading 3", gives User here, whereas Aspose.Words reports the
                // identifier of every built-in style.
                return Regex.IsMatch(name, "^[A-Za-z]+[0-9]*$") && Enum.TryParse(name, out identifier) ? identifier : StyleIdentifier.User;
            }
        }
    }

    public class Border
    {
        public Color Color { get; set; }
        public double DistanceFromText { get; set; }
        public LineStyle LineStyle { get; set; }
        public double LineWidth { get; set; }
        public bool Shadow { get; set; }
    }

    /// <summary>The collection-wide properties read the left border and set all six.</summary>
    public class BorderCollection
    {
        public Border Top { get; } = new Border();
        public Border Bottom { get; } = new Border();
        public Border Left { get; } = new Border();
        public Border Right { get; } = new Border();
        public Border Horizontal { get; } = new Border();
        public Border Vertical { get; } = new Border();

        public Color Color
        {
            get { return Left.Color; }
            set { foreach (Border border in All) border.Color = value; }
        }

        public double DistanceFromText
        {
            get { return Left.DistanceFromText; }
            set { foreach (Border border in All) border.DistanceFromText = value; }
        }

        public LineStyle LineStyle
        {
            get { return Left.LineStyle; }
            set { foreach (Border border in All) border.LineStyle = value; }
        }

        public double LineWidth
        {
            get { return Left.LineWidth; }
            set { foreach (Border border in All) border.LineWidth = value; }
        }

        public bool Shadow
        {
            get { return Left.Shadow; }
            set { foreach (Border border in All) border.Shadow = value; }
        }

        private Border[] All => new[] { Top, Bottom, Left, Right, Horizontal, Vertical };
    }

    public class Shading
    {
        public Color BackgroundPatternColor { get; set; }
        public Color ForegroundPatternColor { get; set; }
        public TextureIndex Texture { get; set; }
    }

    public class TabStop
    {
        private TabStop()
        {
        }

        internal TabStop(double position, TabAlignment alignment, TabLeader leader)
        {
            Position = position;
            Alignment = alignment;
            Leader = leader;
        }

        public double Position { get; private set; }
        public TabAlignment Alignment { get; private set; }
        public TabLeader Leader { get; private set; }
    }

    public class TabStopCollection
    {
        internal List<TabStop> stops = new List<TabStop>();

        public int Count => stops.Count;

        public TabStop this[int index] => stops[index];

        /// <summary>
        /// Appends in call order and keeps a second stop at the same position, whereas Aspose.Words
        /// replaces a tab stop that already sits at that position.
        /// </summary>
        public void Add(double position, TabAlignment alignment, TabLeader leader)
        {
            stops.Add(new TabStop(position, alignment, leader));
        }

        public void Clear()
        {
            stops.Clear();
        }
    }

    /// <summary>US Letter with one-inch side margins, as in a new document.</summary>
    public class PageSetup
    {
        public double PageWidth { get; set; } = 612;
        public double PageHeight { get; set; } = 792;
        public double LeftMargin { get; set; } = 72;
        public double RightMargin { get; set; } = 72;

        public TextColumnCollection TextColumns => new TextColumnCollection(this);
    }

    /// <summary>One text column spanning the page between the side margins.</summary>
    public class TextColumnCollection
    {
        private readonly PageSetup pageSetup;

        internal TextColumnCollection(PageSetup pageSetup)
        {
            this.pageSetup = pageSetup;
        }

        public double Width => pageSetup.PageWidth - pageSetup.LeftMargin - pageSetup.RightMargin;
    }
}
