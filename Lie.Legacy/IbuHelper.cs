/*
 * Fills an Aspose.Words template with EPD data and marks its editable parts. Text placeholders for
 * declaration owners, LCA authors, numbers, dates and product data are replaced by bookmark name.
 * Missing data falls back to German placeholder labels or a placeholder logo. The LCA result
 * tables are rebuilt per template table by filling the label cells, deleting the value cells and
 * cloning one template cell per visible column. The public methods are separate entry points that
 * share no static state and only modify the passed Document. RenderLcaDataTable,
 * ReplaceTextProperties and UpdateDocumentImages log failures through ClientEventSource instead of
 * rethrowing, so the document can be left partly filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Words;
using Aspose.Words.Tables;
using Talsara.DataStructures;
using Talsara.Extensions;
using Talsara.Localization;
using VeldaZo;
using VeldaZo.Enums;
using Lie.Legacy.Exceptions;
using Lie.Legacy.Extensions;
using Lie.Legacy.Properties;
using Shared.Logging;

namespace Lie.Legacy
{
    /// <summary>
    /// Stateless static helpers. Every method receives the Aspose Document it modifies, and nothing
    /// is cached between calls.
    /// </summary>
    public static class IbuHelper
    {
        #region Public methods

        /// <summary>
        /// Colors every node that lies between the start and end of an editable bookmark. It walks
        /// the whole tree once in pre-order and keeps a single on/off flag. A null document is
        /// ignored.
        /// </summary>
        public static void HighlightForEdit( Document document, Color color )
        {
            if( document == null )
            {
                return;
            }

            // Traversal starts at the document node itself, so nodes in headers, footers and
            // bodies of every section are visited.
            Node node = document;
            bool scanMode = false;
            while( node != null )
            {
                // The flag is set before the coloring step, so the BookmarkStart node itself is
                // passed to ColorEditableNode. The cast is valid because the node type was just
                // checked.
                if( node.NodeType == NodeType.BookmarkStart && IsEditableBookmark( ( ( BookmarkStart )node ).Name ) )
                {
                    scanMode = true;
                }

                // The flag is cleared before coloring, so the BookmarkEnd is not colored. The flag
                // is a single boolean, not a counter, so with overlapping editable bookmarks the
                // first end reached switches coloring off.
                if( node.NodeType == NodeType.BookmarkEnd && IsEditableBookmark( ( ( BookmarkEnd )node ).Name ) )
                {
                    scanMode = false;
                }

                if( scanMode )
                {
                    AsposeHelper.ColorEditableNode( node, color );
                }

                // NextPreOrder is bounded by the document and returns null after the last node,
                // which ends the loop.
                node = node.NextPreOrder( document );
            }
        }

        /// <summary>
        ///     Inserts given html string to document at the position of given node.
        /// </summary>
        /// <param name="insertAfterNode">Node representing insertion position.</param>
        /// <param name="html">Valid html fragment.</param>
        /// <param name="formatKeeper">Instance keeping format of node or null (none will be created).</param>
        public static void InsertHtmlContent( Node insertAfterNode, string html, FormatKeeper formatKeeper )
        {
            // Blank or whitespace-only input inserts nothing and leaves formatKeeper unchanged,
            // including its ImageSizeKeeper.
            if( string.IsNullOrWhiteSpace( html ) )
            {
                return;
            }

            if( formatKeeper != null )
            {
                // The size keeper is built from the raw html, before preprocessing, so it sees the
                // image markup exactly as passed in.
                formatKeeper.ImageSizeKeeper = new ImageSizeKeeper( html );
            }

            string completedHtml = AsposeHelper.HtmlPreProcessing( html );
            // When preprocessing leaves only whitespace, an empty Document is inserted instead of
            // parsing, so InsertDocument is still called with a non-null document.
            Document doc = string.IsNullOrWhiteSpace( completedHtml ) ? new Document() : AsposeHelper.GetDocumentFromHtml( completedHtml );
            AsposeHelper.InsertDocument( insertAfterNode, doc, formatKeeper );
        }

        /// <summary>
        /// Extension method on string. It returns true only for names that begin with one of the
        /// two prefixes below. The comparison is case-sensitive, so a name written in lower case is
        /// not editable. Null, empty and whitespace names return false.
        /// </summary>
        public static bool IsEditableBookmark( this string bookmarkName )
        {
            if( string.IsNullOrWhiteSpace( bookmarkName ) )
            {
                return false;
            }

            if( bookmarkName.StartsWith( "EPDEdit" ) )
            {
                return true;
            }

            if( bookmarkName.StartsWith( "PCRLCA" ) )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills the system-boundary table T0 and then each LCA table T1, T2 and so on in the order
        /// of data.Lca.Tables. Template rows are found by the bookmark IBULCA_Tn; row 0 is the
        /// header and row i+1 holds table row i. Column visibility comes from
        /// data.Lca.TableColumns, which CheckForValidity may change first. Label dictionaries are
        /// looked up by row type and the legend dictionary by table type, so a missing key throws
        /// and is logged.
        /// </summary>
        public static void RenderLcaDataTable(
            Document document,
            EpdDocumentPoco data,
            Dictionary<string, LocalizedUnitPoco> units,
            IDictionary<LcaRowType, string> lcaRowLabelShort,
            IDictionary<LcaRowType, string> lcaRowLabelLong,
            string legendTableHeader,
            IDictionary<LcaTableType, string> legendTableBodies
        )
        {
            // Everything, including the argument checks, runs inside this try. A null document or
            // data therefore ends in a log entry at the catch below rather than an exception at
            // the caller.
            try
            {
                if( document == null )
                {
                    throw new ArgumentNullException( "document" );
                }

                if( data == null )
                {
                    throw new ArgumentNullException( "data" );
                }

                // Without any column definitions nothing is rendered, not even the T0
                // system-boundary marks.
                if( data.Lca.TableColumns.None() )
                {
                    return;
                }

                // This must run before the T0 fields and the visible-column list are computed. It
                // can switch A1–A3 visibility on the data objects, and both steps read IsVisible.
                CheckForValidity( data.Lca.TableColumns );

                // The system boundary table "T0" marks each module as declared when one of its
                // columns (the module, its variants, or A1A3 for A1–A3) is visible.
                ReplaceSystemBoundaryField( document, data, "A1", LcaColumn.A1, LcaColumn.A1A3 );
                ReplaceSystemBoundaryField( document, data, "A2", LcaColumn.A2, LcaColumn.A1A3 );
                ReplaceSystemBoundaryField( document, data, "A3", LcaColumn.A3, LcaColumn.A1A3 );
                ReplaceSystemBoundaryField( document, data, "A4", LcaColumn.A4 );
                ReplaceSystemBoundaryField( document, data, "A5", LcaColumn.A5 );
                ReplaceSystemBoundaryField( document, data, "B1", LcaColumn.B1, LcaColumn.B11, LcaColumn.B12, LcaColumn.B13 );
                ReplaceSystemBoundaryField( document, data, "B2", LcaColumn.B2, LcaColumn.B21, LcaColumn.B22, LcaColumn.B23 );
                ReplaceSystemBoundaryField( document, data, "B3", LcaColumn.B3, LcaColumn.B31, LcaColumn.B32, LcaColumn.B33 );
                ReplaceSystemBoundaryField( document, data, "B4", LcaColumn.B4, LcaColumn.B41, LcaColumn.B42, LcaColumn.B43 );
                ReplaceSystemBoundaryField( document, data, "B5", LcaColumn.B5, LcaColumn.B51, LcaColumn.B52, LcaColumn.B53 );
                ReplaceSystemBoundaryField( document, data, "B6", LcaColumn.B6, LcaColumn.B61, LcaColumn.B62, LcaColumn.B63 );
                ReplaceSystemBoundaryField( document, data, "B7", LcaColumn.B7, LcaColumn.B71, LcaColumn.B72, LcaColumn.B73 );
                ReplaceSystemBoundaryField( document, data, "C1", LcaColumn.C1 );
                ReplaceSystemBoundaryField( document, data, "C2", LcaColumn.C2, LcaColumn.C21, LcaColumn.C22, LcaColumn.C23 );
                ReplaceSystemBoundaryField( document, data, "C3", LcaColumn.C3, LcaColumn.C31, LcaColumn.C32, LcaColumn.C33 );
                ReplaceSystemBoundaryField( document, data, "C4", LcaColumn.C4, LcaColumn.C41, LcaColumn.C42, LcaColumn.C43 );
                // Module D counts as declared when D or any of D1, D2 or D3 is visible.
                ReplaceSystemBoundaryField( document, data, "D", LcaColumn.D, LcaColumn.D1, LcaColumn.D2, LcaColumn.D3 );

                // Numbering starts at 1 because T0 is the system-boundary table filled above. The
                // first entry of data.Lca.Tables uses the bookmarks IBULCA_T1, IBULCA_T1_Legend
                // and IBULCA_T1_HeadingAdd.
                int tCounter = 1;
                foreach( LcaTablePoco table in data.Lca.Tables )
                {
                    string tableName = string.Format( "T{0}", tCounter++ );
                    // The visible set is the same for every table, because CheckForValidity ran
                    // once before the loop.
                    LcaColumnDefinitionPoco[] visibleColumns = data.Lca.TableColumns.Where( c => c.IsVisible ).ToArray();
                    List<Row> rows = AsposeHelper.GetLcaTableRowsForBookmarkName( document, string.Format( CultureInfo.InvariantCulture, "{0}{1}", "IBULCA_", tableName ) );
                    // A table without template rows ends the whole method, not just this
                    // iteration, so any later tables in data.Lca.Tables are not rendered either.
                    if( rows.Count == 0 )
                    {
                        return;
                    }

                    // Get Reference-Table to copy from.
                    Row referenceRow = rows[0];
                    // Cells 0–2 are addressed directly below. This exception is caught by the
                    // outer catch and only logged.
                    if( referenceRow.Cells.Count < 3 )
                    {
                        throw new CorruptedTemplateException( "Es gibt weniger als drei LCA Columns!", null );
                    }

                    // Fix widths of the label and unit columns so later columns can share the remaining width.
                    referenceRow.Cells[0].CellFormat.Width = 35.00;
                    referenceRow.Cells[0].CellFormat.PreferredWidth = PreferredWidth.FromPoints( 35.00 );

                    referenceRow.Cells[1].CellFormat.Width = 200.00;
                    referenceRow.Cells[1].CellFormat.PreferredWidth = PreferredWidth.FromPoints( 200.00 );

                    referenceRow.Cells[2].CellFormat.Width = 60.00;
                    referenceRow.Cells[2].CellFormat.PreferredWidth = PreferredWidth.FromPoints( 60.00 );

                    DocumentBuilder docBuilder = new DocumentBuilder( document );

                    // Fill labels and units of each row.
                    for( int rowCounter = 0; rowCounter < table.Rows.Count; rowCounter++ )
                    {
                        // Requires at least table.Rows.Count + 1 template rows. Otherwise indexing
                        // the list throws and the outer catch logs it, leaving this table half
                        // filled.
                        Row lcaRow = rows[rowCounter + 1];
                        LcaRowDefinitionPoco rowDefinitionPoco = table.Rows[rowCounter];
                        LcaRowType rowType = rowDefinitionPoco.RowType;
                        // Missing row types throw KeyNotFoundException, which is caught and logged
                        // below. Cells 0 and 1 written in this loop are overwritten in the value
                        // loop further down. Cell 2, holding the unit code, is later removed
                        // together with the value cells.
                        string rowLabelShort = lcaRowLabelShort[rowType];

                        lcaRow.Cells[0].FirstParagraph.ChildNodes.Clear();
                        lcaRow.Cells[0].FirstParagraph.ChildNodes.Add( new Run( document, rowLabelShort ) );

                        lcaRow.Cells[0].CellFormat.Width = 35.00;
                        lcaRow.Cells[0].CellFormat.PreferredWidth = PreferredWidth.FromPoints( 35.00 );

                        string rowLabelLong = lcaRowLabelLong[rowType];

                        lcaRow.Cells[1].FirstParagraph.ChildNodes.Clear();
                        lcaRow.Cells[1].FirstParagraph.ChildNodes.Add( new Run( document, rowLabelLong ) );

                        lcaRow.Cells[1].CellFormat.Width = 200.00;
                        lcaRow.Cells[1].CellFormat.PreferredWidth = PreferredWidth.FromPoints( 200.00 );

                        string unitCode = rowDefinitionPoco.UnitCode;
                        lcaRow.Cells[2].FirstParagraph.ChildNodes.Clear();
                        lcaRow.Cells[2].FirstParagraph.ChildNodes.Add( new Run( document, unitCode ) );

                        lcaRow.Cells[2].CellFormat.Width = 60.00;
                        lcaRow.Cells[2].CellFormat.PreferredWidth = PreferredWidth.FromPoints( 60.00 );
                    }

                    // Calculate total section width and available width for visible columns
                    PageSetup pageSetup = ( ( Section )referenceRow.GetAncestor( NodeType.Section ) ).PageSetup;
                    double totalSectionWidthPt = pageSetup.PageWidth - pageSetup.LeftMargin - pageSetup.RightMargin;
                    double row0WidthPt = referenceRow.Cells[1].CellFormat.Width;
                    double row1WidthPt = referenceRow.Cells[2].CellFormat.Width;
                    double remainingMinWidthPt = row0WidthPt + row1WidthPt;
                    double remainingSpacePt = totalSectionWidthPt - remainingMinWidthPt;
                    // Math.Max guards against dividing by zero when no column is visible.
                    double maxWidthPerColumnPt = remainingSpacePt / Math.Max( 1, visibleColumns.Length );

                    // Use short row labels and a separate legend table when there are many columns.
                    bool transpose = visibleColumns.Length > 6;
                    double transposeRow1WidthPt = row1WidthPt;

                    // Clear legend text.
                    string bmNameLegend = string.Format( CultureInfo.InvariantCulture, "IBULCA_{0}_Legend", tableName );
                    Bookmark lcaLegendBookmark = document.Range.Bookmarks[bmNameLegend];
                    if( lcaLegendBookmark != null )
                    {
                        lcaLegendBookmark.ClearContent();
                    }

                    double cellNormalWidthPt;
                    double transposeRow0WidthPt;
                    // In transposed mode the 35-point label cell and the 60-point cell are
                    // reserved instead of 200 + 60. Example: 481 − 95 = 386 points, shared by 8
                    // visible columns, gives 48.25 points each.
                    if( transpose )
                    {
                        double column0WidthPt = referenceRow.Cells[0].CellFormat.Width;
                        double remainingMinWidthInverced = column0WidthPt + row1WidthPt;
                        double remainingSpaceInverced = totalSectionWidthPt - remainingMinWidthInverced;
                        cellNormalWidthPt = remainingSpaceInverced / Math.Max( 1, visibleColumns.Length );
                        // transposeRow0WidthPt is the width later given to cell 0 of every row: 35
                        // here, raised to 40 by the Math.Max below.
                        transposeRow0WidthPt = column0WidthPt;
                    }
                    else
                    {
                        cellNormalWidthPt = maxWidthPerColumnPt;

                        // Only in non-transposed mode, the start of the table bookmark is moved to
                        // the beginning of header cell 1. Cells after index 1 are removed further
                        // down, while cells 0 and 1 are kept.
                        Bookmark semiColumnHeader = document.Range.Bookmarks[string.Format( CultureInfo.InvariantCulture, "{0}{1}", "IBULCA_", tableName )];
                        if( semiColumnHeader != null )
                        {
                            BookmarkStart semiColumnHeaderBookmarkStart = semiColumnHeader.BookmarkStart;
                            semiColumnHeaderBookmarkStart.ParentNode.RemoveChild( semiColumnHeaderBookmarkStart );

                            // Move bookmark to cell one.
                            referenceRow.Cells[1].FirstParagraph.InsertAfter( semiColumnHeaderBookmarkStart, null );
                        }

                        // Non-transposed, cell 0 of every row takes the 200-point width that cell
                        // 1 had, so the long label column stays wide.
                        transposeRow0WidthPt = row0WidthPt;
                    }

                    // The legend table is built only when the table is transposed and the template
                    // contains the legend bookmark.
                    if( transpose && lcaLegendBookmark != null )
                    {
                        // Store formatting.
                        FormatKeeper formatKeeper = new FormatKeeper( referenceRow.FirstCell.FirstParagraph );

                        LcaTableType tableType = table.TableType;

                        // Create the legend table.
                        Table headerTable = new Table( document );
                        Row headerRow = new Row( document );
                        headerTable.Rows.Add( headerRow );

                        // Create legend heading cell.
                        Cell headerCellLeft1 = new Cell( document );
                        headerCellLeft1.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
                        headerRow.Cells.Add( headerCellLeft1 );
                        Paragraph paragraphLeft = new Paragraph( document );
                        paragraphLeft.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                        headerCellLeft1.Paragraphs.Add( paragraphLeft );
                        Run runLeft = new Run( document, legendTableHeader );
                        paragraphLeft.Runs.Add( runLeft );
                        formatKeeper.ApplyFormat( paragraphLeft, FormatKeeper.ApplyOption.None );

                        // Create legend body cell.
                        Cell headerCellRight = new Cell( document );
                        headerCellRight.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
                        headerRow.Cells.Add( headerCellRight );
                        Paragraph paragraphRight = new Paragraph( document );
                        paragraphRight.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                        headerCellRight.Paragraphs.Add( paragraphRight );
                        // A missing table type in legendTableBodies throws KeyNotFoundException,
                        // which aborts rendering and is logged.
                        Run runRight = new Run( document, legendTableBodies[tableType] );
                        paragraphRight.Runs.Add( runRight );
                        formatKeeper.ApplyFormat( paragraphRight, FormatKeeper.ApplyOption.None );

                        // Insert the legend table after the legend bookmark's paragraph.
                        Table refTable = referenceRow.ParentTable;
                        // Copying indent and padding lines the legend table up with the LCA
                        // table's left edge.
                        headerTable.LeftIndent = refTable.LeftIndent;
                        headerTable.LeftPadding = refTable.LeftPadding;
                        // The paragraph holding the legend bookmark start is split in two. A
                        // childless clone is inserted after it, and every node after the bookmark
                        // start is moved into that clone. The legend table is then inserted
                        // directly after the original paragraph, so it sits between the text
                        // before and after the bookmark start. This assumes the bookmark start's
                        // parent is a Paragraph that is a direct child of the section body.
                        BookmarkStart semiColumnHeaderBookmarkStart = lcaLegendBookmark.BookmarkStart;
                        Paragraph bmParagraph = ( Paragraph )semiColumnHeaderBookmarkStart.ParentNode;
                        Paragraph newParagraph = ( Paragraph )bmParagraph.Clone( false );
                        bmParagraph.ParentSection.Body.InsertAfter( newParagraph, bmParagraph );
                        while( semiColumnHeaderBookmarkStart.NextSibling != null )
                        {
                            Node nextSibling = semiColumnHeaderBookmarkStart.NextSibling;
                            newParagraph.AppendChild( nextSibling );
                        }

                        bmParagraph.ParentSection.Body.InsertAfter( headerTable, bmParagraph );
                    }

                    // Value, unit and name are joined with single spaces and trimmed. For example
                    // Value "1", Unit "kg" and an empty Name give "1 kg". Null parts become empty
                    // strings.
                    string headline = string.Format( "{0} {1} {2}", data.Lca?.Value ?? string.Empty, data.Lca?.Unit ?? string.Empty, data.Lca?.Name ?? string.Empty ).Trim();
                    AsposeHelper.ReplaceText( document, string.Format( CultureInfo.InvariantCulture, "IBULCA_{0}_HeadingAdd", tableName ), headline );

                    // Adapt header of table.
                    Row headerTableRow = rows[0];

                    // The template cell is removed and cloned once per visible column, keeping its format.
                    int cellNumber = Math.Min( 3, headerTableRow.Cells.Count - 1 );
                    Cell cellReferenced = headerTableRow.Cells[cellNumber];
                    cellReferenced.FirstParagraph?.ChildNodes.Clear();
                    cellReferenced.CellFormat.Width = cellNormalWidthPt;
                    cellReferenced.CellFormat.PreferredWidth = PreferredWidth.FromPoints( cellNormalWidthPt );
                    // The paragraph was emptied just above, so FirstChild is null here and the
                    // keeper is built from the paragraph itself.
                    FormatKeeper cellReferencedFormatKeeper = new FormatKeeper( cellReferenced.FirstParagraph?.FirstChild ?? cellReferenced.FirstParagraph );
                    // RemoveAt detaches the template cell. The cellReferenced variable still holds
                    // it, so it can be cloned for each column.
                    headerTableRow.Cells.RemoveAt( cellNumber );

                    // Cells 0 and 1 are kept and everything from index 2 on is removed, so the
                    // header ends with exactly two fixed cells before the column cells are
                    // appended.
                    Cell[] remainingCells = headerTableRow.Cells.OfType<Cell>().Skip( 2 ).ToArray();
                    foreach( Cell cell in remainingCells )
                    {
                        headerTableRow.Cells.Remove( cell );
                    }

                    // Write column names in separate cells.
                    foreach( LcaColumnDefinitionPoco column in visibleColumns )
                    {
                        // Create several Cells similar to the first one.
                        Cell cell = ( Cell )cellReferenced.Clone( true );
                        // The clone carries the width set on the template above,
                        // cellNormalWidthPt, so every column cell gets the same width.
                        headerTableRow.Cells.Add( cell );
                        docBuilder.MoveTo( cell.FirstParagraph );
                        docBuilder.Write( column.Name );
                    }

                    // Adapt widths of columns to be displayed.
                    headerTableRow.Cells[0].CellFormat.Width = Math.Max( transposeRow0WidthPt, 40 );
                    headerTableRow.Cells[1].CellFormat.Width = Math.Max( transposeRow1WidthPt, 60 );
                    headerTableRow.Cells[0].CellFormat.PreferredWidth = PreferredWidth.FromPoints( headerTableRow.Cells[0].CellFormat.Width );
                    headerTableRow.Cells[1].CellFormat.PreferredWidth = PreferredWidth.FromPoints( headerTableRow.Cells[1].CellFormat.Width );

                    // The matrix is built with the count of all column definitions, hidden ones
                    // included. It is indexed below by row and by each column's position among all
                    // definitions.
                    SuperMatrix<LcaValuePoco> valueMatrix = new SuperMatrix<LcaValuePoco>( table.Values, data.Lca.TableColumns.Count );

                    for( int rowIndex = 0; rowIndex < table.Rows.Count; rowIndex++ )
                    {
                        LcaRowDefinitionPoco lcaRowDefinition = table.Rows[rowIndex];
                        LcaRowType rowType = lcaRowDefinition.RowType;
                        // Transposed tables have a 40-point first column, so they get the short
                        // label. The long meaning is shown in the legend table instead.
                        string headerString = transpose ? lcaRowLabelShort[rowType] : lcaRowLabelLong[rowType];

                        // Adapt current values of table.
                        Row lcaRow = rows[rowIndex + 1];

                        // Use this row's template cell for the value cells.
                        cellReferenced = lcaRow.Cells[cellNumber];
                        cellReferenced.FirstParagraph?.ChildNodes.Clear();

                        // Adapt widths of columns to be displayed.
                        cellReferenced.CellFormat.Width = cellNormalWidthPt;
                        cellReferenced.CellFormat.PreferredWidth = PreferredWidth.FromPoints( cellNormalWidthPt );
                        // The same FirstChild fallback applies: the paragraph was just cleared, so
                        // the paragraph is captured. Reassigning the variable means the last row's
                        // keeper is the one applied to the table after the loop.
                        cellReferencedFormatKeeper = new FormatKeeper( cellReferenced.FirstParagraph?.FirstChild ?? cellReferenced.FirstParagraph );
                        lcaRow.Cells.RemoveAt( cellNumber );

                        lcaRow.Cells[0].FirstParagraph.ChildNodes.Clear();
                        lcaRow.Cells[0].FirstParagraph.ChildNodes.Add( new Run( lcaRow.Document, headerString ) );

                        lcaRow.Cells[1].FirstParagraph.ChildNodes.Clear();

                        // Keys combine the unit id and the current culture's LCID. For example
                        // unit id 12 under de-DE (LCID 1031) gives "12_1031". A missing key yields
                        // an empty formula, which is rendered as "[]".
                        string key = string.Format( "{0}_{1}", lcaRowDefinition.UnitId, LocalizationHelper.CurrentCulture.LCID );
                        LocalizedUnitPoco unit = units.ContainsKey( key ) ? units[key] : null;
                        string formula = unit != null ? unit.Shortname : string.Empty;
                        InsertFormulaToNode( lcaRow.Cells[1].FirstParagraph, formula );

                        // Delete value columns, keeping the label and unit columns.
                        Cell[] remaining = lcaRow.Cells.OfType<Cell>().Skip( 2 ).ToArray();
                        foreach( Cell cell in remaining )
                        {
                            lcaRow.Cells.Remove( cell );
                        }

                        int columnIndex = 0;
                        // All column definitions are walked, not just visibleColumns, so
                        // columnIndex keeps its position in the value matrix. Example: with
                        // columns A, B, C and B hidden, C reads matrix column 2 and becomes the
                        // second cell after the two fixed cells.
                        foreach( LcaColumnDefinitionPoco definitionPoco in data.Lca.TableColumns )
                        {
                            if( !definitionPoco.IsVisible )
                            {
                                ++columnIndex;
                                continue;
                            }

                            LcaValuePoco valuePoco = valueMatrix[rowIndex, columnIndex];

                            // Create several cells similar to the first one.
                            Cell cell = ( Cell )cellReferenced.Clone( true );
                            lcaRow.Cells.Add( cell );
                            docBuilder.MoveTo( cell.FirstParagraph );
                            // Values always use the invariant culture, so the decimal separator is
                            // a point whatever the document language is.
                            docBuilder.Write( GetValueForDocument( lcaRowDefinition.ShowExponential, valuePoco, CultureInfo.InvariantCulture ) );
                            ++columnIndex;
                        }

                        // Adapt widths of columns to be displayed.
                        lcaRow.Cells[0].CellFormat.Width = Math.Max( transposeRow0WidthPt, 40 );
                        lcaRow.Cells[1].CellFormat.Width = Math.Max( transposeRow1WidthPt, 60 );
                        lcaRow.Cells[0].CellFormat.PreferredWidth = PreferredWidth.FromPoints( lcaRow.Cells[0].CellFormat.Width );
                        lcaRow.Cells[1].CellFormat.PreferredWidth = PreferredWidth.FromPoints( lcaRow.Cells[1].CellFormat.Width );
                    }

                    // Only the keeper from the last data row's template cell is applied to the
                    // whole table. If the table has no rows, the header's keeper is applied.
                    cellReferencedFormatKeeper.ApplyFormat( referenceRow.ParentTable, FormatKeeper.ApplyOption.None );

                    // Widen the second column a little.
                    foreach( Row row in referenceRow.ParentTable.Rows )
                    {
                        Cell cell = row.Cells[1];
                        if( cell.CellFormat.Width > 65 )
                        {
                            cell.CellFormat.Width += 1;
                        }
                        else
                        {
                            cell.CellFormat.Width += 2;
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                // Any failure stops all remaining tables. Changes already made to the document
                // stay in place.
                ClientEventSource.Log.OnLcaTableRenderErrorOccured( ex );
            }
        }

        /// <summary>
        /// Appends a unit formula to node in square brackets. Text in "_( )" becomes subscript and
        /// text in "^( )" or after a bare "^" becomes superscript. The patterns are tried in a
        /// fixed order and the first match wins. Text that matches none is written as is.
        /// </summary>
        private static void InsertFormulaToNode( CompositeNode node, string formula )
        {
            // Example: "kg CO_(2) eq." gives "kg CO", a subscript "2" and " eq.". The trailing
            // group needs at least two characters and must not start with '^', so "kg CO_(2)" with
            // nothing after it does not match.
            Regex simple = new Regex( @"(.+)_\(([^\)]+)\)([^^].+)" );
            // Example: "m_(x)^(3) ab" gives "m", a subscript "x", a superscript "3" and " ab". The
            // simple pattern fails on such input because '^' follows the closing parenthesis.
            Regex withExponent = new Regex( @"(.+)_\(([^\)]+)\)\^\(([^\)]+)\)([^^].+)" );
            // Example: "m^3" gives "m" followed by a superscript "3". The greedy first group
            // splits at the last '^'.
            Regex base2Power = new Regex( @"(.+)\^(.+)" );
            // The brackets are written for every formula, so an empty one produces "[]".
            node.ChildNodes.Add( new Run( node.Document, "[" ) );
            Run run;
            Match match;
            if( ( match = simple.Match( formula ) ).Success )
            {
                node.ChildNodes.Add( new Run( node.Document, match.Groups[1].Value ) );
                run = new Run( node.Document, match.Groups[2].Value );
                run.Font.Subscript = true;
                node.ChildNodes.Add( run );
                node.ChildNodes.Add( new Run( node.Document, match.Groups[3].Value ) );
            }
            else if( ( match = withExponent.Match( formula ) ).Success )
            {
                node.ChildNodes.Add( new Run( node.Document, match.Groups[1].Value ) );
                run = new Run( node.Document, match.Groups[2].Value );
                run.Font.Subscript = true;
                node.ChildNodes.Add( run );
                run = new Run( node.Document, match.Groups[3].Value );
                run.Font.Superscript = true;
                node.ChildNodes.Add( run );
                node.ChildNodes.Add( new Run( node.Document, match.Groups[4].Value ) );
            }
            else if( ( match = base2Power.Match( formula ) ).Success )
            {
                node.ChildNodes.Add( new Run( node.Document, match.Groups[1].Value ) );
                run = new Run( node.Document, match.Groups[2].Value );
                run.Font.Superscript = true;
                node.ChildNodes.Add( run );
            }
            else
            {
                node.ChildNodes.Add( new Run( node.Document, formula ) );
            }
            
            node.ChildNodes.Add( new Run( node.Document, "]" ) );
        }

        /// <summary>
        /// Replaces the text and logo placeholders for declaration owners, LCA authors, numbers,
        /// dates, manufacturer, product and PCR. A null document or resolver throws before the try,
        /// so those errors reach the caller. Null data does nothing. The logo names are turned into
        /// paths by imagePathResolver, and a blank path puts in the placeholder logo.
        /// </summary>
        public static void ReplaceTextProperties( Document document, EpdDocumentPoco data, Func<string, string> imagePathResolver )
        {
            if( document == null )
            {
                throw new ArgumentNullException( "document" );
            }

            if( data == null )
            {
                return;
            }

            if( imagePathResolver == null )
            {
                throw new ArgumentNullException( "imagePathResolver" );
            }

            try
            {
                // The owner flagged as first wins. Otherwise the first owner is used, so
                // declarationOwner is null only when Owners is empty.
                DeclarationOwnerPoco declarationOwner = data.Owners.FirstOrDefault( o => o.IsFirstDeclarationOwner ) ?? data.Owners.FirstOrDefault();

                if( declarationOwner != null )
                {
                    AsposeHelper.ReplaceText( document, "IBUProp_Deklarationsinhaber_PLZOrt", declarationOwner.PostalCode + " " + declarationOwner.City );
                    AsposeHelper.ReplaceText( document, "IBUProp_Deklarationsinhaber_klein_Seite5", declarationOwner.Name );
                    AsposeHelper.ReplaceText( document, "IBUProp_Deklarationsinhaber_Straße", declarationOwner.Street + " " + declarationOwner.HouseNumber );
                    AsposeHelper.ReplaceText( document, "IBUProp_Deklarationsinhaber_klein_Seite4", declarationOwner.Name );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Ort_Seite10", declarationOwner.PostalCode + " " + declarationOwner.City );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Land_Seite10", declarationOwner.Country );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Mail_Seite10", declarationOwner.Email );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Fax_Seite10", declarationOwner.Fax, "-" );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Name_Seite10", declarationOwner.Name );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Straße_Seite10", declarationOwner.Street + " " + declarationOwner.HouseNumber );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Tel_Seite10", declarationOwner.Phone );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Web_Seite10", declarationOwner.Website, "-" );
                    ReplaceImageOrSetPlaceholder( document, "EPDImage_Inhaber_der_Deklaration", imagePathResolver.Invoke( declarationOwner.Logo ) );
                }
                else
                {
                    // Without any owner, the page 4/5 fields receive null and the page 10 fields
                    // receive German placeholder labels plus the placeholder logo.
                    AsposeHelper.ReplaceText( document, "IBUProp_Deklarationsinhaber_PLZOrt", null );
                    AsposeHelper.ReplaceText( document, "IBUProp_Deklarationsinhaber_klein_Seite5", null );
                    AsposeHelper.ReplaceText( document, "IBUProp_Deklarationsinhaber_Straße", null );
                    AsposeHelper.ReplaceText( document, "IBUProp_Deklarationsinhaber_klein_Seite4", null );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Ort_Seite10", "PLZ, Ort" );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Land_Seite10", "Land" );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Mail_Seite10", "e-mail" );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Fax_Seite10", "Nummer" );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Name_Seite10", "Name" );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Straße_Seite10", "Straße, Nr." );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Tel_Seite10", "Nummer" );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Web_Seite10", "Web-Adresse" );
                    ReplaceImageOrSetPlaceholder( document, "EPDImage_Inhaber_der_Deklaration", null );
                }

                // owners is the suffix counter. When the declaration owner already filled the
                // unsuffixed page 10 slot, further owners start at "_2". Example: owners [A
                // (first), B, C] fill "_2" with B and "_3" with C, and slots "_4" and "_5" get
                // placeholders. Without an owner, the counter starts at 1, and the first pass
                // writes nothing because ownerCounter is 1.
                int owners = declarationOwner != null ? 2 : 1;
                for( int ownerCounter = 1; ownerCounter <= 5; ownerCounter++ )
                {
                    string ownerNumber = owners == 1 ? string.Empty : "_" + owners;

                    if( ownerCounter > data.Owners.Count )
                    {
                        if( ownerCounter > 1 )
                        {
                            string owner = "IBUProp_Inhaber_Seite10" + ownerNumber;
                            // For EPDs with this status, the three block bookmarks of an empty
                            // slot become a single space instead of showing placeholder labels.
                            if( data.Status == EpdStatus.PassedVerificationRemovedFromAssuranceSystem )
                            {
                                AsposeHelper.ReplaceText( document, owner + "_1", " " );
                                AsposeHelper.ReplaceText( document, owner + "_2", " " );
                                AsposeHelper.ReplaceText( document, owner + "_3", " " );
                            }
                            else
                            {
                                AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Ort_Seite10" + ownerNumber, "PLZ, Ort" );
                                AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Land_Seite10" + ownerNumber, "Land" );
                                AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Mail_Seite10" + ownerNumber, "e-mail" );
                                AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Fax_Seite10" + ownerNumber, "Nummer" );
                                AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Name_Seite10" + ownerNumber, "Name" );
                                AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Straße_Seite10" + ownerNumber, "Straße, Nr." );
                                AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Tel_Seite10" + ownerNumber, "Nummer" );
                                AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Web_Seite10" + ownerNumber, "Web-Adresse" );
                                ReplaceImageOrSetPlaceholder( document, "EPDImage_Inhaber_der_Deklaration" + ownerNumber, null );
                            }
                        }

                        owners++;
                        continue;
                    }

                    // ReSharper disable once PossibleMultipleEnumeration
                    DeclarationOwnerPoco dataOwner = data.Owners.ToArray()[ownerCounter - 1];
                    if( dataOwner == null )
                    {
                        string owner = "IBUProp_Inhaber_Seite10" + ownerNumber;
                        if( data.Status == EpdStatus.PassedVerificationRemovedFromAssuranceSystem )
                        {
                            AsposeHelper.ReplaceText( document, owner + "_1", " " );
                            AsposeHelper.ReplaceText( document, owner + "_2", " " );
                            AsposeHelper.ReplaceText( document, owner + "_3", " " );
                        }
                        else
                        {
                            AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Ort_Seite10" + ownerNumber, "PLZ, Ort" );
                            AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Land_Seite10" + ownerNumber, "Land" );
                            AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Mail_Seite10" + ownerNumber, "e-mail" );
                            AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Fax_Seite10" + ownerNumber, "Nummer" );
                            AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Name_Seite10" + ownerNumber, "Name" );
                            AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Straße_Seite10" + ownerNumber, "Straße, Nr." );
                            AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Tel_Seite10" + ownerNumber, "Nummer" );
                            AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Web_Seite10" + ownerNumber, "Web-Adresse" );
                            ReplaceImageOrSetPlaceholder( document, "EPDImage_Inhaber_der_Deklaration" + ownerNumber, null );
                        }

                        owners++;
                        continue;
                    }

                    // The declaration owner was already written to the unsuffixed slot above.
                    // Skipping it without advancing owners lets the next owner take its suffix.
                    if( declarationOwner != null && dataOwner.Id == declarationOwner.Id )
                    {
                        continue;
                    }

                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Ort_Seite10" + ownerNumber, dataOwner.PostalCode + " " + dataOwner.City );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Land_Seite10" + ownerNumber, dataOwner.Country );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Mail_Seite10" + ownerNumber, dataOwner.Email );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Fax_Seite10" + ownerNumber, dataOwner.Fax, "-" );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Name_Seite10" + ownerNumber, dataOwner.Name );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Straße_Seite10" + ownerNumber, dataOwner.Street + " " + dataOwner.HouseNumber );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Tel_Seite10" + ownerNumber, dataOwner.Phone );
                    AsposeHelper.ReplaceText( document, "IBUProp_Inhaber_Web_Seite10" + ownerNumber, dataOwner.Website, "-" );
                    ReplaceImageOrSetPlaceholder( document, "EPDImage_Inhaber_der_Deklaration" + ownerNumber, imagePathResolver.Invoke( dataOwner.Logo ) );
                    owners++;
                }

                AsposeHelper.ReplaceText( document, "IBUProp_Deklarationsnummer_Seite4", data.DeclarationNumber );
                AsposeHelper.ReplaceText( document, "IBUProp_Deklarationsnummer_Seite5", data.DeclarationNumber );

                // The eco number reuses the declaration number. Without the eco option, the whole
                // table row holding it is removed instead.
                if( data.OptionEcoEpd )
                {
                    AsposeHelper.ReplaceText( document, "IBUProp_Econummer_Seite4", data.DeclarationNumber );
                }
                else
                {
                    AsposeHelper.RemoveTableRow( document, "IBUProp_Econummer_Tabellenzeile_Seite4" );
                }

                AsposeHelper.ReplaceDateText( document, "IBUProp_Ausstellungsdatum_Seite4", data.PublishingDate, null, null );
                AsposeHelper.ReplaceDateText( document, "IBUProp_Ausstellungsdatum_Seite5", data.PublishingDate, null, null );
                AsposeHelper.ReplaceDateText( document, "IBUProp_Gültigkeit_Seite4", data.ExpiresDate, null, null );
                AsposeHelper.ReplaceDateText( document, "IBUProp_Gültigkeit_Seite5", data.ExpiresDate, null, null );
                // The unsuffixed author fields start with placeholder labels and logo. The loop
                // below then targets these same unsuffixed names for the first author.
                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Ort_Seite10", "PLZ, Ort" );
                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Land_Seite10", "Land" );
                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Mail_Seite10", "e-mail" );
                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Fax_Seite10", "Nummer" );
                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Name_Seite10", "Name" );
                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Straße_Seite10", "Straße, Nr." );
                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Tel_Seite10", "Nummer" );
                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Web_Seite10", "Web-Adresse" );
                ReplaceImageOrSetPlaceholder( document, "EPDImage_Ersteller_der_Ökobilanz", null );

                // Authors always begin at the unsuffixed slot, unlike owners, because no author is
                // written before the loop.
                owners = 1;
                // Up to two authors, sorted by name, fill the unsuffixed slot and "_2".
                for( int ownerCounter = 1; ownerCounter <= 2; ownerCounter++ )
                {
                    string ownerNumber = owners == 1 ? string.Empty : "_" + owners;

                    // With no authors, the first pass leaves the placeholders set above, and the
                    // second pass fills "_2" with placeholders, or with spaces for the removed
                    // status.
                    if( ownerCounter > data.Authors.Count )
                    {
                        if( ownerCounter > 1 )
                        {
                            string owner = "IBUProp_Oekobilanzierer_Seite10" + ownerNumber;
                            if( data.Status == EpdStatus.PassedVerificationRemovedFromAssuranceSystem )
                            {
                                AsposeHelper.ReplaceText( document, owner + "_1", " " );
                                AsposeHelper.ReplaceText( document, owner + "_2", " " );
                                AsposeHelper.ReplaceText( document, owner + "_3", " " );
                            }
                            else
                            {
                                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Ort_Seite10" + ownerNumber, "PLZ, Ort" );
                                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Land_Seite10" + ownerNumber, "Land" );
                                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Mail_Seite10" + ownerNumber, "e-mail" );
                                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Fax_Seite10" + ownerNumber, "Nummer" );
                                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Name_Seite10" + ownerNumber, "Name" );
                                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Straße_Seite10" + ownerNumber, "Straße, Nr." );
                                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Tel_Seite10" + ownerNumber, "Nummer" );
                                AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Web_Seite10" + ownerNumber, "Web-Adresse" );
                                ReplaceImageOrSetPlaceholder( document, "EPDImage_Ersteller_der_Ökobilanz" + ownerNumber, null );
                            }
                        }

                        owners++;
                        continue;
                    }

                    // ReSharper disable once PossibleMultipleEnumeration
                    LegalPersonPoco author = data.Authors.OrderBy( it => it.Name ).ToArray()[ownerCounter - 1];
                    if( author == null )
                    {
                        string owner = "IBUProp_Oekobilanzierer_Seite10" + ownerNumber;
                        if( data.Status == EpdStatus.PassedVerificationRemovedFromAssuranceSystem )
                        {
                            AsposeHelper.ReplaceText( document, owner + "_1", " " );
                            AsposeHelper.ReplaceText( document, owner + "_2", " " );
                            AsposeHelper.ReplaceText( document, owner + "_3", " " );
                        }
                        else
                        {
                            AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Ort_Seite10" + ownerNumber, "PLZ, Ort" );
                            AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Land_Seite10" + ownerNumber, "Land" );
                            AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Mail_Seite10" + ownerNumber, "e-mail" );
                            AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Fax_Seite10" + ownerNumber, "Nummer" );
                            AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Name_Seite10" + ownerNumber, "Name" );
                            AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Straße_Seite10" + ownerNumber, "Straße, Nr." );
                            AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Tel_Seite10" + ownerNumber, "Nummer" );
                            AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Web_Seite10" + ownerNumber, "Web-Adresse" );
                            ReplaceImageOrSetPlaceholder( document, "EPDImage_Ersteller_der_Ökobilanz" + ownerNumber, null );
                        }

                        owners++;
                        continue;
                    }

                    AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Ort_Seite10" + ownerNumber, author.PostalCode + " " + author.City );
                    AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Land_Seite10" + ownerNumber, author.Country );
                    AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Mail_Seite10" + ownerNumber, author.Email );
                    AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Fax_Seite10" + ownerNumber, author.Fax, "-" );
                    AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Name_Seite10" + ownerNumber, author.Name );
                    AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Straße_Seite10" + ownerNumber, author.Street + " " + author.HouseNumber );
                    AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Tel_Seite10" + ownerNumber, author.Phone );
                    AsposeHelper.ReplaceText( document, "IBUProp_Oekobilanzierer_Web_Seite10" + ownerNumber, author.Website, "-" );
                    ReplaceImageOrSetPlaceholder( document, "EPDImage_Ersteller_der_Ökobilanz" + ownerNumber, imagePathResolver.Invoke( author.Logo ) );
                    owners++;
                }

                // The footer is addressed by bookmark prefix rather than by one full name, so the
                // manufacturer text goes to every bookmark that ReplaceTextForBookmarkPrefix
                // matches.
                AsposeHelper.ReplaceTextForBookmarkPrefix( document, "IBUProp_Hersteller_Fuss", data.ManufacturerName );
                AsposeHelper.ReplaceText( document, "IBUProp_Hersteller_groß_Seite4", data.ManufacturerName );
                AsposeHelper.ReplaceText( document, "IBUProp_Hersteller_groß_Seite5", data.ManufacturerName );
                AsposeHelper.ReplaceText( document, "IBUProp_Name_Vorstand_Seite5", data.EpdChairmanName );
                AsposeHelper.ReplaceText( document, "IBUProp_Name_Praesident_Seite5", data.EpdPresidentName );
                AsposeHelper.ReplaceUserText( document, "IBUProp_Name_Verifizierer_Seite5", data.Inspector );
                AsposeHelper.ReplaceText( document, "IBUProp_Produktname_Seite4", data.ProductName );
                AsposeHelper.ReplaceText( document, "IBUProp_Produktname_Seite5", data.ProductName );
                AsposeHelper.ReplaceTextForBookmarkPrefix( document, "IBUProp_Produkt_Fuss", data.ProductName );
                // The PCR and master document dates are written as a two-digit month, a hyphen and
                // a four-digit year.
                AsposeHelper.ReplaceDateText( document, "IBUProp_Datum_PCR_Seite5", data.PcrDate, "{0:MM-yyyy}", null );
                AsposeHelper.ReplaceDateText( document, "IBUProp_Datum_Masterdokument", data.MasterDocumentDate, "{0:MM-yyyy}", null );
                AsposeHelper.ReplaceText( document, "IBUProp_PCRTitel_Seite5", data.PcrName );
            }
            catch( Exception ex )
            {
                // Errors from here on are only logged. Replacements already made stay in the
                // document.
                ClientEventSource.Log.OnReplaceTextPropertiesErrorOccured( ex );
            }
        }

        /// <summary>
        /// Replaces the title, small title, headline, author and owner logos for each non-blank
        /// image name, using pathResolver to get file paths. Blank names leave the template image
        /// untouched. The author and owner logos use the same image names that
        /// ReplaceTextProperties fills.
        /// </summary>
        public static void UpdateDocumentImages( Document asposeDocument, EpdDocumentPoco document, Func<string, string> pathResolver )
        {
            try
            {
                if( !string.IsNullOrWhiteSpace( document.TitleImage ) )
                {
                    ReplaceTitleImage( asposeDocument, pathResolver.Invoke( document.TitleImage ) );
                }

                // The eco option takes precedence. The eco platform logo, resolved by its fixed
                // file name, replaces the small title image even when TitleImageSmall is set.
                if( document.OptionEcoEpd )
                {
                    ReplaceTitleImageSmall( asposeDocument, pathResolver.Invoke( "logo_eco_platform.png" ) );
                }
                else if( !string.IsNullOrWhiteSpace( document.TitleImageSmall ) )
                {
                    ReplaceTitleImageSmall( asposeDocument, pathResolver.Invoke( document.TitleImageSmall ) );
                }

                if( !string.IsNullOrWhiteSpace( document.HeadlineImage ) )
                {
                    ReplaceHeadlineImage( asposeDocument, pathResolver.Invoke( document.HeadlineImage ) );
                }

                // The first author by name, as in ReplaceTextProperties.
                LegalPersonPoco authorCompany = document.Authors.OrderBy( it => it.Name ).FirstOrDefault();
                if( !string.IsNullOrWhiteSpace( authorCompany?.Logo ) )
                {
                    ReplaceImageNameLcaLogo( asposeDocument, pathResolver.Invoke( authorCompany.Logo ) );
                }

                // Unlike ReplaceTextProperties, this uses SingleOrDefault. Two owners flagged as
                // first throw InvalidOperationException, which is logged, and the owner logo is
                // not replaced.
                DeclarationOwnerPoco declarationOwner = document.Owners.SingleOrDefault( a => a.IsFirstDeclarationOwner ) ?? document.Owners.FirstOrDefault();
                if( !string.IsNullOrWhiteSpace( declarationOwner?.Logo ) )
                {
                    ReplaceImageNameDeclarationOwnerLogo( asposeDocument, pathResolver.Invoke( declarationOwner.Logo ) );
                }
            }
            catch( Exception ex )
            {
                ClientEventSource.Log.OnUpdateDocumentImagesOccured( ex );
            }
        }

        /// <summary>
        /// Returns the embedded eco platform logo encoded as PNG bytes.
        /// </summary>
        public static byte[] GetEcoPlatformImageByteStream()
        {
            using( MemoryStream memoryStream = new MemoryStream() )
            {
                Resources.logo_eco_platform.Save( memoryStream, ImageFormat.Png );
                memoryStream.Flush();
                return memoryStream.ToArray();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Makes the A1–A3 columns consistent. The combined A1A3 column stays as it is when
        /// visible. When all of A1, A2 and A3 are visible, they stay too. Otherwise A1A3 is shown
        /// and the three single columns are hidden. Example: A1 and A2 visible, A3 and A1A3 hidden
        /// → A1A3 is shown and A1, A2 and A3 are hidden. Single throws when a name is missing or
        /// appears twice. The column objects are changed in place, so the caller's data sees the
        /// change.
        /// </summary>
        private static void CheckForValidity( List<LcaColumnDefinitionPoco> tableColumns )
        {
            LcaColumnDefinitionPoco a1A3 = tableColumns.Single( t => t.Name == "A1A3" );
            if( a1A3.IsVisible )
            {
                return;
            }

            LcaColumnDefinitionPoco a1 = tableColumns.Single( t => t.Name == "A1" );
            LcaColumnDefinitionPoco a2 = tableColumns.Single( t => t.Name == "A2" );
            LcaColumnDefinitionPoco a3 = tableColumns.Single( t => t.Name == "A3" );
            if( a1.IsVisible && a2.IsVisible && a3.IsVisible )
            {
                return;
            }

            a1A3.IsVisible = true;
            a1.IsVisible = false;
            a2.IsVisible = false;
            a3.IsVisible = false;
        }

        /// <summary>
        /// Formats a value cell. A null value becomes "-". Exponential rows use two decimals and a
        /// signed exponent, so 1234.5 gives "1.23E+3". Other rows use fixed two decimals, so 12.3
        /// gives "12.30". The separators come from cultureInfo.
        /// </summary>
        private static string GetValueForDocument( bool showExponential, LcaValuePoco valuePoco, CultureInfo cultureInfo )
        {
            if( valuePoco.Value == null )
            {
                return "-";
            }

            if( showExponential )
            {
                return string.Format( cultureInfo, "{0:0.00E+0}", valuePoco.Value );
            }

            return string.Format( cultureInfo, "{0:0.00}", valuePoco.Value );
        }

        private static void ReplaceHeadlineImage( Document document, string imagePath )
        {
            AsposeHelper.ReplaceImage( document, "EPDImage_Logo_Kopfzeile_vw_Seite5", imagePath, true, false, false );
        }

        /// <summary>
        /// Same image name as the owner logo filled by ReplaceImageOrSetPlaceholder, but passed
        /// with a different last flag.
        /// </summary>
        private static void ReplaceImageNameDeclarationOwnerLogo( Document document, string imagePath )
        {
            AsposeHelper.ReplaceImage( document, "EPDImage_Inhaber_der_Deklaration", imagePath, true, false, false );
        }

        private static void ReplaceImageNameLcaLogo( Document document, string imagePath )
        {
            AsposeHelper.ReplaceImage( document, "EPDImage_Ersteller_der_Ökobilanz", imagePath, true, false, false );
        }

        /// <summary>
        /// When imagePath is blank, the embedded placeholder logo is written as PNG to a new
        /// temporary file. That file is used as the image, and the fifth argument of ReplaceImage
        /// is set to true. A resolver that returns null or whitespace for a missing logo therefore
        /// leads here.
        /// </summary>
        private static void ReplaceImageOrSetPlaceholder( Document document, string imageName, string imagePath )
        {
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            bool placeholder = string.IsNullOrWhiteSpace( imagePath );
            if( string.IsNullOrWhiteSpace( imagePath ) )
            {
                // GetTempFileName creates an empty file, and FileMode.Create then overwrites it
                // with the PNG.
                imagePath = Path.GetTempFileName();
                using( FileStream fileStream = new FileStream( imagePath, FileMode.Create ) )
                {
                    Resources.placeholder_logo.Save( fileStream, ImageFormat.Png );
                    fileStream.Flush();
                }
            }

            AsposeHelper.ReplaceImage( document, imageName, imagePath, true, placeholder, true );
        }

        /// <summary>
        /// Writes "X" into the T0 bookmark for this module when any visible column has one of the
        /// given prog ids. Otherwise it writes "MNR" for B3, B4 and B5 and "MND" for every other
        /// module. Example: A2 with only A1A3 visible gives "X". C1 hidden gives "MND". B4 with B4
        /// and B41–B43 all hidden gives "MNR".
        /// </summary>
        private static void ReplaceSystemBoundaryField( Document document, EpdDocumentPoco data, string bookmarkExtension, params LcaColumn[] listOfColumnProgIds )
        {
            bool found = data.Lca.TableColumns.Any( c => listOfColumnProgIds.Select( it => ( int )it ).Contains( c.ProgId ) && c.IsVisible );
            ArrayList systemBoundaryWithModules = new ArrayList();
            systemBoundaryWithModules.Add( "B3" );
            systemBoundaryWithModules.Add( "B4" );
            systemBoundaryWithModules.Add( "B5" );
            string replacementText = systemBoundaryWithModules.Contains( bookmarkExtension ) ? "MNR" : "MND";
            // The bookmark name is "IBULCA_T0_" followed by the module, so "B4" targets
            // IBULCA_T0_B4.
            AsposeHelper.ReplaceText( document, string.Format( CultureInfo.InvariantCulture, "{0}{1}", "IBULCA_T0_", bookmarkExtension ), found ? "X" : replacementText );
        }

        private static void ReplaceTitleImage( Document document, string imagePath )
        {
            // The large title image is passed with flags (false, true, false), unlike the logo
            // replacements, which pass (true, false, false).
            AsposeHelper.ReplaceImage( document, "EPDImage_Titel_groß", imagePath, false, true, false );
        }

        private static void ReplaceTitleImageSmall( Document document, string imagePath )
        {
            AsposeHelper.ReplaceImage( document, "EPDImage_Titel_klein", imagePath, false, true, false );
        }

        #endregion
    }
}
