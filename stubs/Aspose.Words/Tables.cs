// Stand-in for Aspose.Words (a paid library that may not be used here): tables, rows and cells of the node
// tree and their formats as plain properties, with only the members Lie.Legacy calls.
using System.Linq;

namespace Aspose.Words.Tables
{
    public enum PreferredWidthType
    {
        Auto,
        Percent,
        Points
    }

    public enum CellVerticalAlignment
    {
        Top,
        Center
    }

    public enum CellMerge
    {
        None
    }

    public sealed class PreferredWidth
    {
        private PreferredWidth()
        {
        }

        public static PreferredWidth Auto => new PreferredWidth { Type = PreferredWidthType.Auto };

        public PreferredWidthType Type { get; private set; }

        public double Value { get; private set; }

        public static PreferredWidth FromPoints(double points)
        {
            return new PreferredWidth { Type = PreferredWidthType.Points, Value = points };
        }
    }

    public class Table : CompositeNode
    {
        public Table(Document doc) : base(doc)
        {
        }

        public override NodeType NodeType => NodeType.Table;

        public NodeCollection Rows => new NodeCollection(this, NodeType.Row, false);

        public Row FirstRow => children.OfType<Row>().FirstOrDefault();

        public double LeftIndent { get; set; }

        /// <summary>
        /// Only stored: no cell's CellFormat.LeftPadding follows it, whereas in Aspose.Words this
        /// value is the table's default padding to the left of the contents of its cells.
        /// </summary>
        public double LeftPadding { get; set; }

        public PreferredWidth PreferredWidth { get; set; } = PreferredWidth.Auto;
    }

    public class Row : CompositeNode
    {
        public Row(Document doc) : base(doc)
        {
        }

        public override NodeType NodeType => NodeType.Row;

        public CellCollection Cells => new CellCollection(this);

        public Cell FirstCell => children.OfType<Cell>().FirstOrDefault();

        public Table ParentTable => parent as Table;

        public RowFormat RowFormat { get; } = new RowFormat();

        public override string GetText()
        {
            return base.GetText() + ControlChar.Cell;
        }
    }

    public class Cell : CompositeNode
    {
        internal CellFormat cellFormat = new CellFormat();

        public Cell(Document doc) : base(doc)
        {
        }

        public override NodeType NodeType => NodeType.Cell;

        public CellFormat CellFormat => cellFormat;

        public Paragraph FirstParagraph => children.OfType<Paragraph>().FirstOrDefault();

        public NodeCollection Paragraphs => new NodeCollection(this, NodeType.Paragraph, false);

        public Row ParentRow => parent as Row;
    }

    public class CellCollection : NodeCollection
    {
        internal CellCollection(Row row) : base(row, NodeType.Cell, false)
        {
        }

        public new Cell this[int index] => (Cell)base[index];
    }

    public class CellFormat
    {
        public BorderCollection Borders { get; } = new BorderCollection();
        public double BottomPadding { get; set; }
        public bool FitText { get; set; }
        public CellMerge HorizontalMerge { get; set; }
        public double LeftPadding { get; set; }
        public TextOrientation Orientation { get; set; }
        public PreferredWidth PreferredWidth { get; set; } = PreferredWidth.Auto;
        public double RightPadding { get; set; }
        public Shading Shading { get; } = new Shading();
        public double TopPadding { get; set; }
        public CellVerticalAlignment VerticalAlignment { get; set; }
        public CellMerge VerticalMerge { get; set; }
        public double Width { get; set; }
        public bool WrapText { get; set; } = true;
    }

    public class RowFormat
    {
        public bool AllowBreakAcrossPages { get; set; } = true;
    }
}
