/*
 * Reads formatting templates from a template Word document. Text formats come from the nodes after
 * named bookmarks. For the property table, header texts, cell formats and column widths come from
 * the table that AsposeHelper finds for another bookmark. TableHelper reads these properties when
 * it writes a standard table. A null document leaves every template null and the width at 0.
 */
using System;
using System.Linq;
using Aspose.Words;

namespace Lie.Legacy
{
    public class TemplateContainer
    {
        public TemplateContainer(Document document)
        {
            if (document != null)
            {
                LcaHeading = ReadTemplate(document, "PCRTemplate_LCA_Heading");
                LcaProperty = ReadTemplate(document, "PCRTemplate_LCA_Property");
                LcaText = ReadTemplate(document, "PCRTemplate_LCA_Text");
                // Starting value; the three header cell widths are added to it.
                LcaPropertyTableWidth = 219.75;

                var tableRows = AsposeHelper.GetLcaTableRowsForBookmarkName(document, "PCRTemplate_LCA_PropertyTable");
                // Row 0 is read as the header row and row 1 as the data row, each with three
                // cells; cell i supplies the format of column i+1.
                if (tableRows.Count > 0)
                {
                    var headRow = tableRows[0];

                    var cell = headRow.Cells[0];
                    // Each column's format comes from the first run of the cell's first paragraph,
                    // and its header text comes from the cell text.
                    LcaPropertyTableHeaderRowColumn1 = new FormatKeeper(GetRun(cell));
                    LcaPropertyTableHeaderRowColumn1Text = GetCellText(cell, "Bezeichnung");
                    // Example: header cells 100, 60 and 60 points wide raise the width from 219.75
                    // to 439.75.
                    LcaPropertyTableWidth += cell.CellFormat.Width;

                    cell = headRow.Cells[1];
                    LcaPropertyTableHeaderRowColumn2 = new FormatKeeper(GetRun(cell));
                    LcaPropertyTableHeaderRowColumn2Text = GetCellText(cell, "Wert");
                    LcaPropertyTableWidth += cell.CellFormat.Width;

                    cell = headRow.Cells[2];
                    LcaPropertyTableHeaderRowColumn3 = new FormatKeeper(GetRun(cell));
                    LcaPropertyTableHeaderRowColumn3Text = GetCellText(cell, "Einheit");
                    LcaPropertyTableWidth += cell.CellFormat.Width;

                    // Data cells supply only formats; their text is not used.
                    var dataRow = tableRows[1];

                    cell = dataRow.Cells[0];
                    LcaPropertyTableDataRowColumn1 = new FormatKeeper(GetRun(cell));

                    cell = dataRow.Cells[1];
                    LcaPropertyTableDataRowColumn2 = new FormatKeeper(GetRun(cell));

                    cell = dataRow.Cells[2];
                    LcaPropertyTableDataRowColumn3 = new FormatKeeper(GetRun(cell));
                }
            }
        }

        public FormatKeeper LcaHeading { get; set; }

        public FormatKeeper LcaProperty { get; set; }

        public FormatKeeper LcaPropertyTableDataRowColumn1 { get; set; }

        public FormatKeeper LcaPropertyTableDataRowColumn2 { get; set; }

        public FormatKeeper LcaPropertyTableDataRowColumn3 { get; set; }

        public FormatKeeper LcaPropertyTableHeaderRowColumn1 { get; set; }

        public string LcaPropertyTableHeaderRowColumn1Text { get; set; }

        public FormatKeeper LcaPropertyTableHeaderRowColumn2 { get; set; }

        public string LcaPropertyTableHeaderRowColumn2Text { get; set; }

        public FormatKeeper LcaPropertyTableHeaderRowColumn3 { get; set; }

        public string LcaPropertyTableHeaderRowColumn3Text { get; set; }

        public double LcaPropertyTableWidth { get; set; }

        public FormatKeeper LcaText { get; set; }

        /// <summary>
        /// Strips the end-of-cell control characters from the cell text; an empty or
        /// whitespace-only cell returns the default, e.g. Bezeichnung.
        /// </summary>
        private static string GetCellText(Aspose.Words.Tables.Cell oCell, string strDefaultString)
        {
            var resultString = strDefaultString;

            if (oCell != null && oCell.Range != null && !string.IsNullOrWhiteSpace(oCell.Range.Text))
            {
                resultString = oCell.Range.Text.Replace(ControlChar.Cell, string.Empty);
            }

            return resultString;
        }

        /// <summary>
        /// The first run of the first paragraph, or null when the cell, its first paragraph or its
        /// runs are missing.
        /// </summary>
        private static Run GetRun(Aspose.Words.Tables.Cell cell)
        {
            return cell != null && cell.FirstParagraph != null && cell.FirstParagraph.Runs != null && cell.FirstParagraph.Runs.Count > 0 ?
                cell.FirstParagraph.Runs.Cast<Run>().FirstOrDefault()
                : null;
        }

        /// <summary>
        /// Null when the document has no bookmark of that name; otherwise the format is taken from
        /// the node right after the bookmark start.
        /// </summary>
        private static FormatKeeper ReadTemplate(Document document, string name)
        {
            var templateBookmark = document.Range.Bookmarks[name];
            if (templateBookmark == null) return null;
            return new FormatKeeper(templateBookmark.BookmarkStart.NextSibling);
        }
    }
}
