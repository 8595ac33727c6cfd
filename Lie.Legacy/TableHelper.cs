/*
 * Writes a standard property table into a Word document at a bookmark. Sync clears the bookmark,
 * then uses a DocumentBuilder to write an optional title, optional HTML pre-text, a table with a
 * header row and one row per visible data row, and optional HTML post-text. Fonts and cell formats
 * come from a TemplateContainer, and engineering property labels come from the
 * EpdDocumentContainer. Units of engineering properties go through AsposeUnitWriter so that ^ and
 * _ markup becomes superscript and subscript.
 */
using System;
using System.Linq;
using Aspose.Words;
using Aspose.Words.Tables;
using VeldaZo;
using Lie.Legacy.Extensions;
using Shared.Logging;

namespace Lie.Legacy
{
    public static class TableHelper
    {
        /// <summary>
        /// Shared by every Sync call, so only one table is written at a time across all documents.
        /// </summary>
        private static readonly object _lock = new object();

        public static void Sync(Bookmark bookmark, StandardTablePoco tablePoco, TemplateContainer templateContainer, EpdDocumentContainer container)
        {
            lock (_lock)
            {
                // The argument checks run before the try, so these exceptions reach the caller
                // instead of being logged.
                if (bookmark == null) throw new ArgumentNullException("bookmark");
                if (tablePoco == null) throw new ArgumentNullException("tablePoco");
                if (templateContainer == null) throw new ArgumentNullException("templateContainer");
                if (container == null) throw new ArgumentNullException("container");

                try
                {
                    // FIRST: Clear the bookmark. That means:
                    // All previous bookmark content will be removed.
                    bookmark.ClearContent();

                    // A table that is hidden, or has neither a title nor any rows, leaves the
                    // bookmark empty after clearing.
                    if (!HasContent(tablePoco)) return;

                    var oBuilder = new DocumentBuilder(bookmark.BookmarkStart.Document);
                    // isStart true and isAfter true place the cursor just after the bookmark
                    // start, so everything written lands inside the bookmark.
                    oBuilder.MoveToBookmark(bookmark.Name, true, true);

                    // Built from the node that follows the bookmark start once the content is
                    // cleared; its ApplyFormat is called on the builder after the post-text.
                    var tableFormartKeeper = new FormatKeeper(bookmark.BookmarkStart.NextSibling);

                    // Starting the first line in a new Row
                    oBuilder.Writeln();

                    // Set the table title.
                    string documentSubTitle = tablePoco.Title;

                    if (!string.IsNullOrEmpty(documentSubTitle))
                    {
                        if (templateContainer.LcaHeading != null) templateContainer.LcaHeading.ApplyFormat(oBuilder);
                        oBuilder.Writeln(documentSubTitle);
                    }

                    // Set the table's pre-text.
                    string preText = tablePoco.PreText;

                    if (!string.IsNullOrEmpty(preText))
                    {
                        if (templateContainer.LcaText != null) templateContainer.LcaText.ApplyFormat(oBuilder);
                        oBuilder.InsertHtml(preText);
                    }

                    bool showBorder = tablePoco.ShowBorder;
                    // The document's culture name is converted to a locale id for the engineering
                    // property labels; an invalid culture leaves 2057.
                    int lcid = 2057;
                    try
                    {
                        lcid = new System.Globalization.CultureInfo(container.Document.Culture).LCID;
                    }
                    catch (Exception)
                    {
                        // ignore the exception, the lcid stays en-GB as default
                    }

                    double sizeDescription = 54.9375;
                    double sizeUnit = 54.9375;
                    // Hiding the unit column gives its width to the value column: widths
                    // 109.875/54.9375/54.9375 become 109.875/109.875, so both layouts total
                    // 219.75.
                    if (!tablePoco.IsUnitVisible)
                    {
                        sizeDescription += sizeUnit;
                        sizeUnit = 0;
                    }

                    oBuilder.StartTable();
                    oBuilder.InsertCell();
                    if (templateContainer.LcaPropertyTableHeaderRowColumn1 != null) templateContainer.LcaPropertyTableHeaderRowColumn1.ApplyTableFormat(oBuilder, showBorder, 109.875);
                    // Header texts come from the template table, with German defaults when the
                    // template supplied none.
                    oBuilder.Write(templateContainer.LcaPropertyTableHeaderRowColumn1Text ?? "Bezeichnung");
                    oBuilder.InsertCell();
                    if (templateContainer.LcaPropertyTableHeaderRowColumn2 != null) templateContainer.LcaPropertyTableHeaderRowColumn2.ApplyTableFormat(oBuilder, showBorder, sizeDescription);
                    oBuilder.Write(templateContainer.LcaPropertyTableHeaderRowColumn2Text ?? "Wert");
                    if (tablePoco.IsUnitVisible)
                    {
                        oBuilder.InsertCell();
                        if (templateContainer.LcaPropertyTableHeaderRowColumn3 != null) templateContainer.LcaPropertyTableHeaderRowColumn3.ApplyTableFormat(oBuilder, showBorder, sizeUnit);
                        oBuilder.Write(templateContainer.LcaPropertyTableHeaderRowColumn3Text ?? "Einheit");
                    }

                    // Hidden rows are skipped and the rest are sorted by OrderKey. Each pass
                    // starts with EndRow, which closes the header or previous row before the new
                    // cells; the EndRow after the loop closes the last row.
                    foreach (StandardRowPoco it in tablePoco.Rows.Where(r => r.IsVisible).OrderBy(it => it.OrderKey))
                    {
                        oBuilder.EndRow();
                        oBuilder.InsertCell();
                        if (templateContainer.LcaPropertyTableDataRowColumn1 != null) templateContainer.LcaPropertyTableDataRowColumn1.ApplyTableFormat(oBuilder, showBorder, 109.875);
                        // Engineering property rows take their label from the container, in the
                        // document's language, instead of the row name.
                        if (it.RowType == VeldaZo.Enums.RowType.StandardEngineeringProperty)
                        {
                            oBuilder.Write(container.GetEngineeringPropertyDisplayText(it.EngineeringUnit, lcid) ?? string.Empty);
                        }
                        else
                        {
                            oBuilder.Write(it.Name ?? string.Empty);
                        }
                        // An addon is appended after one space, e.g. name Density with addon (dry)
                        // reads Density (dry).
                        if (!string.IsNullOrEmpty(it.Addon))
                        {
                            oBuilder.Write(new string(' ', 1));
                            oBuilder.Write(it.Addon);
                        }

                        oBuilder.InsertCell();
                        if (templateContainer.LcaPropertyTableDataRowColumn2 != null) templateContainer.LcaPropertyTableDataRowColumn2.ApplyTableFormat(oBuilder, showBorder, sizeDescription);
                        oBuilder.Write(it.DisplayValue ?? string.Empty);

                        if (tablePoco.IsUnitVisible)
                        {
                            oBuilder.InsertCell();
                            if (templateContainer.LcaPropertyTableDataRowColumn3 != null) templateContainer.LcaPropertyTableDataRowColumn3.ApplyTableFormat(oBuilder, showBorder, sizeUnit);
                            // For engineering properties the unit is rendered with sub- and
                            // superscript markup, and nothing is written when the unit is Unset;
                            // other row types write the unit text unchanged.
                            if (it.RowType == VeldaZo.Enums.RowType.StandardEngineeringProperty)
                            {
                                if (it.EngineeringUnit != VeldaZo.Enums.EngineeringUnit.Unset)
                                {
                                    AsposeUnitWriter.WriteUnitString(oBuilder, it.Unit ?? string.Empty);
                                }
                            }
                            else
                            {
                                oBuilder.Write(it.Unit ?? string.Empty);
                            }
                        }
                    }
                    oBuilder.EndRow();
                    oBuilder.EndTable();

                    // Set the table's post-text.
                    string postText = tablePoco.PostText;

                    // Post-text is HTML, like the pre-text, and is inserted after the table has
                    // ended.
                    if (!string.IsNullOrEmpty(postText))
                    {
                        if (templateContainer.LcaText != null) templateContainer.LcaText.ApplyFormat(oBuilder);
                        oBuilder.InsertHtml(postText);
                    }

                    // Reapply format
                    if (tableFormartKeeper != null) tableFormartKeeper.ApplyFormat(oBuilder);
                }
                catch (Exception ex)
                {
                    // Any failure while writing is logged and not rethrown, so the bookmark may
                    // keep a partly written table.
                    ClientEventSource.Log.OnSyncStandardTableFailed(ex);
                }
            }
        }

        private static bool HasContent(StandardTablePoco poco)
        {
            if (poco == null) return false;

            if (!poco.IsVisible) return false;

            // Rows.Any counts hidden rows too, so a visible table with no title whose rows are all
            // hidden still gets a header-only table.
            return !string.IsNullOrEmpty(poco.Title) || poco.Rows.Any();
        }
    }
}
