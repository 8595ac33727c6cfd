/*
 * Captures formatting from a source node and its ancestors and reapplies it to other document
 * nodes or to a DocumentBuilder. The constructor walks up from the given node and records the
 * nearest Paragraph's format and break font, the nearest Run's font copied into a FontContainer,
 * and the nearest Cell's format; every later Apply call reads these fields. ApplyFormat(Node)
 * visits the node and then its descendants depth first, trying each as image, table, row, cell,
 * paragraph and run. The builder overloads instead push paragraph, font and, for tables, cell
 * settings onto the builder's current formatting. An optional ImageSizeKeeper supplies size
 * adjustments that image shapes consume one at a time.
 */
using Aspose.Words.Drawing;
using Aspose.Words.Tables;

namespace Lie.Legacy
{
    using System;

    using Aspose.Words;

    using Shared.Logging;

    public class FormatKeeper
    {
        /// <summary>
        /// 格納対象属性
        /// </summary>
        private CellFormat cellFormat = null;

        /// <summary>
        /// Assigned together with paragraphFormat from the same Paragraph, so both come from one
        /// source paragraph.
        /// </summary>
        private Font paragraphBreakFont = null;

        private ParagraphFormat paragraphFormat = null;

        /// <summary>
        /// A value snapshot made by ConvertFont at construction, so later edits to the source run
        /// do not reach it; null when no Run lies on the ancestor path.
        /// </summary>
        private FontContainer runFont = null;

        /// <summary>
        /// Extraction happens only here, so one keeper carries the formatting of a single source
        /// location for its whole life.
        /// </summary>
        public FormatKeeper(Node node)
        {
            this.ExtractFormat(node);
        }

        /// <summary>
        /// フォーマットの適用オプション
        /// </summary>
        [Flags]
        public enum ApplyOption
        {
            None = 0,
            /// <summary>
            /// Makes column sizing use page width minus left and right margins instead of the
            /// section's text column width.
            /// </summary>
            UsePageWidthForTable = 1,
        }

        /// <summary>
        /// When set, each image shape visited by ApplyImage pops one item from it, so the order in
        /// which images are visited decides which item each image gets.
        /// </summary>
        public ImageSizeKeeper ImageSizeKeeper { private get; set; }

        /// <summary>
        /// Options are passed unchanged down the recursion, so the table width choice holds for
        /// every nested cell.
        /// </summary>
        public void ApplyFormat(Node node, ApplyOption options = ApplyOption.None)
        {
            if (node == null)
            {
                return;
            }

            // Each handler below gets the node cast to its own type and returns at once on null,
            // so for any node only the handler matching its type does work.
            var paragraph = node as Paragraph;

            this.ApplyImage(node as Shape);
            ApplyTable(node as Table);
            ApplyRow(node as Row);
            ApplyCell(node as Cell, options);
            this.ApplyParagraphFormat(paragraph);
            this.ApplyFont(node as Run);

            // Children are visited after the parent. KeepWithNext and KeepTogether set on a
            // table's paragraphs survive the later paragraph pass, because ApplyParagraphFormat
            // copies neither property.
            if (node.IsComposite)
            {
                foreach (Node innernode in ((CompositeNode)node).ChildNodes)
                {
                    this.ApplyFormat(innernode, options);
                }
            }
        }

        /// <summary>
        /// Passes keepDocumentFormat as false, so the builder keeps its own bold, italic and
        /// underline while the other font attributes come from the captured run. Cell format is not
        /// touched.
        /// </summary>
        public void ApplyFormat(DocumentBuilder builder)
        {
            if (builder == null)
            {
                return;
            }

            this.ApplyParagraphFormat(builder.ParagraphFormat);
            ApplyFont(builder.Font, this.runFont, false);
        }

        /// <summary>
        /// Like the builder overload above, but it also copies bold, italic and underline and
        /// applies the captured cell format. A cellWidth above zero overrides the captured width.
        /// </summary>
        public void ApplyTableFormat(DocumentBuilder builder, bool displayFrame, double cellWidth)
        {
            if (builder == null)
            {
                return;
            }

            this.ApplyParagraphFormat(builder.ParagraphFormat);
            ApplyFont(builder.Font, this.runFont, true);
            this.ApplyCellFormat(builder.CellFormat, displayFrame, cellWidth);
        }

        /// <summary>
        /// Copies five border attributes. A null on either side makes this a no-op, which lets
        /// callers pass borders that may be absent.
        /// </summary>
        private static void ApplyBorder(Border target, Border source)
        {
            if (target == null || source == null)
            {
                return;
            }

            target.Color = source.Color;
            target.DistanceFromText = source.DistanceFromText;
            target.LineStyle = source.LineStyle;
            target.LineWidth = source.LineWidth;
            target.Shadow = source.Shadow;
        }

        /// <summary>
        /// Replaces each cell's preferred width, whatever its type, with an absolute point width
        /// computed from its row and section.
        /// </summary>
        private static void ApplyCell(Cell cell, ApplyOption options)
        {
            if (cell == null)
            {
                return;
            }

            // The width is computed once, so it is not scaled by the fixed rate a second time.
            double width = GetTableColumnWidthInPoints(cell.ParentRow, cell.CellFormat.PreferredWidth, options);
            cell.CellFormat.PreferredWidth = PreferredWidth.FromPoints(width);
            cell.CellFormat.Width = width;
            // Wrapping is turned off for every visited cell, regardless of the source cell format.
            cell.CellFormat.WrapText = false;
        }

        private static void ApplyCellBorders(BorderCollection target, BorderCollection source, bool displayFrame)
        {
            if (target == null || source == null)
            {
                return;
            }

            // Without a frame the captured borders are ignored: all four edges get zero width and
            // no line style.
            if (!displayFrame)
            {
                target.Bottom.LineWidth = target.Top.LineWidth = target.Left.LineWidth = target.Right.LineWidth = 0;
                target.Bottom.LineStyle = target.Top.LineStyle = target.Left.LineStyle = target.Right.LineStyle = LineStyle.None;
            }
            else
            {
                ApplyBorder(target.Bottom, source.Bottom);
                ApplyBorder(target.Top, source.Top);
                ApplyBorder(target.Left, source.Left);
                ApplyBorder(target.Right, source.Right);
            }
        }

        /// <summary>
        /// Copies the container onto a live font. StyleIdentifier, Subscript and Superscript are
        /// not written here.
        /// </summary>
        private static void ApplyFont(Font targetFont, FontContainer sourceFont, bool keepDocumentFormat = false)
        {
            if (targetFont == null || sourceFont == null)
            {
                return;
            }

            // Name and Size are always copied, before any optional group.
            targetFont.Name = sourceFont.Name;
            targetFont.Size = sourceFont.Size;

            // Only when true are bold, italic and underline taken from the container. Otherwise
            // the target keeps its own values for these.
            if (keepDocumentFormat)
            {
                targetFont.Bold = sourceFont.Bold;
                targetFont.BoldBi = sourceFont.BoldBi;
                targetFont.Italic = sourceFont.Italic;
                targetFont.ItalicBi = sourceFont.ItalicBi;
                targetFont.Underline = sourceFont.Underline;
            }

            targetFont.AllCaps = sourceFont.AllCaps;
            targetFont.Bidi = sourceFont.Bidi;
            ApplyBorder(targetFont.Border, sourceFont.Border);
            targetFont.Color = sourceFont.Color;
            targetFont.ComplexScript = sourceFont.ComplexScript;
            targetFont.DoubleStrikeThrough = sourceFont.DoubleStrikeThrough;
            targetFont.Emboss = sourceFont.Emboss;
            targetFont.Engrave = sourceFont.Engrave;
            targetFont.Hidden = sourceFont.Hidden;
            targetFont.HighlightColor = sourceFont.HighlightColor;
            targetFont.Kerning = sourceFont.Kerning;
            targetFont.LocaleId = sourceFont.LocaleId;
            targetFont.LocaleIdBi = sourceFont.LocaleIdBi;
            targetFont.LocaleIdFarEast = sourceFont.LocaleIdFarEast;
            targetFont.NameAscii = sourceFont.NameAscii;
            targetFont.NameBi = sourceFont.NameBi;
            targetFont.NameFarEast = sourceFont.NameFarEast;
            targetFont.NameOther = sourceFont.NameOther;
            targetFont.NoProofing = sourceFont.NoProofing;
            targetFont.Outline = sourceFont.Outline;
            targetFont.Position = sourceFont.Position;
            targetFont.Scaling = sourceFont.Scaling;
            ApplyShading(targetFont.Shading, sourceFont.Shading);
            targetFont.Shadow = sourceFont.Shadow;
            targetFont.SizeBi = sourceFont.SizeBi;
            targetFont.SmallCaps = sourceFont.SmallCaps;
            targetFont.Spacing = sourceFont.Spacing;
            targetFont.StrikeThrough = sourceFont.StrikeThrough;
            targetFont.StyleName = sourceFont.StyleName;
            targetFont.TextEffect = sourceFont.TextEffect;
            targetFont.UnderlineColor = sourceFont.UnderlineColor;
        }

        /// <summary>
        /// Used for paragraph break fonts. Unlike the container overload, it copies StyleIdentifier
        /// and never copies bold, italic or underline.
        /// </summary>
        private static void ApplyFont(Font targetFont, Font oSourceFont)
        {
            if (targetFont == null || oSourceFont == null)
            {
                return;
            }

            targetFont.Name = oSourceFont.Name;
            targetFont.Size = oSourceFont.Size;

            targetFont.AllCaps = oSourceFont.AllCaps;
            targetFont.Bidi = oSourceFont.Bidi;
            ApplyBorder(targetFont.Border, oSourceFont.Border);
            targetFont.Color = oSourceFont.Color;
            targetFont.ComplexScript = oSourceFont.ComplexScript;
            targetFont.DoubleStrikeThrough = oSourceFont.DoubleStrikeThrough;
            targetFont.Emboss = oSourceFont.Emboss;
            targetFont.Engrave = oSourceFont.Engrave;
            targetFont.Hidden = oSourceFont.Hidden;
            targetFont.HighlightColor = oSourceFont.HighlightColor;
            targetFont.Kerning = oSourceFont.Kerning;
            targetFont.LocaleId = oSourceFont.LocaleId;
            targetFont.LocaleIdBi = oSourceFont.LocaleIdBi;
            targetFont.LocaleIdFarEast = oSourceFont.LocaleIdFarEast;
            targetFont.NameAscii = oSourceFont.NameAscii;
            targetFont.NameBi = oSourceFont.NameBi;
            targetFont.NameFarEast = oSourceFont.NameFarEast;
            targetFont.NameOther = oSourceFont.NameOther;
            targetFont.NoProofing = oSourceFont.NoProofing;
            targetFont.Outline = oSourceFont.Outline;
            targetFont.Position = oSourceFont.Position;
            targetFont.Scaling = oSourceFont.Scaling;
            ApplyShading(targetFont.Shading, oSourceFont.Shading);
            targetFont.Shadow = oSourceFont.Shadow;
            targetFont.SizeBi = oSourceFont.SizeBi;
            targetFont.SmallCaps = oSourceFont.SmallCaps;
            targetFont.Spacing = oSourceFont.Spacing;
            targetFont.StrikeThrough = oSourceFont.StrikeThrough;
            targetFont.StyleIdentifier = oSourceFont.StyleIdentifier;
            targetFont.StyleName = oSourceFont.StyleName;
            targetFont.TextEffect = oSourceFont.TextEffect;
            targetFont.UnderlineColor = oSourceFont.UnderlineColor;
        }

        /// <summary>
        /// Copies the collection-wide settings and then each of the six edges.
        /// </summary>
        private static void ApplyParagraphBorders(BorderCollection target, BorderCollection source)
        {
            if (target == null || source == null)
            {
                return;
            }

            try
            {
                // The collection-wide setters run before the per-edge copies, so an edge that
                // differs from the source collection's own values keeps its own border.
                target.Color = source.Color;
                target.DistanceFromText = source.DistanceFromText;
                target.LineStyle = source.LineStyle;
                target.LineWidth = source.LineWidth;
                target.Shadow = source.Shadow;

                ApplyBorder(target.Bottom, source.Bottom);
                ApplyBorder(target.Top, source.Top);
                ApplyBorder(target.Left, source.Left);
                ApplyBorder(target.Right, source.Right);
                ApplyBorder(target.Horizontal, source.Horizontal);
                ApplyBorder(target.Vertical, source.Vertical);
            }
            catch (Exception ex)
            {
                ClientEventSource.Log.OnApplyParagraphBordersFailed(ex);
            }
        }

        private static void ApplyRow(Row row)
        {
            if (row == null)
            {
                return;
            }

            // Keeps each visited row from splitting across a page break.
            row.RowFormat.AllowBreakAcrossPages = false;
        }

        /// <summary>
        /// Copies pattern colors and texture. Null on either side is a no-op.
        /// </summary>
        private static void ApplyShading(Shading target, Shading source)
        {
            if (target == null || source == null)
            {
                return;
            }

            target.BackgroundPatternColor = source.BackgroundPatternColor;
            target.ForegroundPatternColor = source.ForegroundPatternColor;
            target.Texture = source.Texture;
        }

        private static void ApplyTabStops(TabStopCollection oTarget, TabStopCollection oSource)
        {
            if (oTarget == null || oSource == null)
            {
                return;
            }

            // [NOTE] TabStopコレクションは通常のコレクションと違い、一度クリアしないと重複した値が発生することがある
            oTarget.Clear();

            for (int i = 0; i < oSource.Count; i++)
            {
                // Stops are re-added in source order by position, alignment and leader.
                TabStop oTabStop = oSource[i];

                oTarget.Add(oTabStop.Position, oTabStop.Alignment, oTabStop.Leader);
            }
        }

        private static void ApplyTable(Table table)
        {
            if (table == null)
            {
                return;
            }

            // The table is indented by the first cell's left padding, and its preferred width is
            // set to automatic.
            table.LeftIndent = table.FirstRow.FirstCell.CellFormat.LeftPadding;
            table.PreferredWidth = PreferredWidth.Auto;

            // The deep search also reaches paragraphs in nested tables. Each one is kept with the
            // next and kept together.
            foreach (Paragraph paragraph in table.GetChildNodes(NodeType.Paragraph, true))
            {
                paragraph.ParagraphFormat.KeepWithNext = true;
                paragraph.ParagraphFormat.KeepTogether = true;
            }
        }

        /// <summary>
        /// Returns null for a null font. Otherwise it copies attribute values one by one into a new
        /// container.
        /// </summary>
        private static FontContainer ConvertFont(Font sourceFont)
        {
            if (sourceFont == null)
            {
                return null;
            }

            FontContainer containerFont = null;

            try
            {
                containerFont = new FontContainer
                                    {
                                        Name = sourceFont.Name,
                                        Size = sourceFont.Size, 
                                        AllCaps = sourceFont.AllCaps,
                                        Bidi = sourceFont.Bidi,
                                        Bold = sourceFont.Bold,
                                        BoldBi = sourceFont.BoldBi,
                                    };
                // The container's Border and Shading start out null, and the copy helpers skip a
                // null target.
                ApplyBorder(containerFont.Border, sourceFont.Border);
                containerFont.Color = sourceFont.Color;
                containerFont.ComplexScript = sourceFont.ComplexScript;
                containerFont.DoubleStrikeThrough = sourceFont.DoubleStrikeThrough;
                containerFont.Emboss = sourceFont.Emboss;
                containerFont.Engrave = sourceFont.Engrave;
                containerFont.Hidden = sourceFont.Hidden;
                containerFont.HighlightColor = sourceFont.HighlightColor;
                containerFont.Italic = sourceFont.Italic;
                containerFont.ItalicBi = sourceFont.ItalicBi;
                containerFont.Kerning = sourceFont.Kerning;
                containerFont.LocaleId = sourceFont.LocaleId;
                containerFont.LocaleIdBi = sourceFont.LocaleIdBi;
                containerFont.LocaleIdFarEast = sourceFont.LocaleIdFarEast;
                containerFont.NameAscii = sourceFont.NameAscii;
                containerFont.NameBi = sourceFont.NameBi;
                containerFont.NameFarEast = sourceFont.NameFarEast;
                containerFont.NameOther = sourceFont.NameOther;
                containerFont.NoProofing = sourceFont.NoProofing;
                containerFont.Outline = sourceFont.Outline;
                containerFont.Position = sourceFont.Position;
                containerFont.Scaling = sourceFont.Scaling;
                ApplyShading(containerFont.Shading, sourceFont.Shading);
                containerFont.Shadow = sourceFont.Shadow;
                containerFont.SizeBi = sourceFont.SizeBi;
                containerFont.SmallCaps = sourceFont.SmallCaps;
                containerFont.Spacing = sourceFont.Spacing;
                containerFont.StrikeThrough = sourceFont.StrikeThrough;
                containerFont.StyleIdentifier = sourceFont.StyleIdentifier;
                containerFont.StyleName = sourceFont.StyleName;
                containerFont.Subscript = sourceFont.Subscript;
                containerFont.Superscript = sourceFont.Superscript;
                containerFont.TextEffect = sourceFont.TextEffect;
                containerFont.Underline = sourceFont.Underline;
                containerFont.UnderlineColor = sourceFont.UnderlineColor;

                return containerFont;
            }
            catch(Exception ex)
            {
                // A failing read is written to the console. The container is then returned with
                // the fields read so far, or as null if the initializer itself threw.
                Console.WriteLine(ex);
            }

            return containerFont;
        }

        /// <summary>
        /// Converts one preferred width into points by sharing the available width among the row's
        /// cells. Example: text width 400 and cells of 100pt, 50% and auto give 100, 150 and 150,
        /// which add up to 400.
        /// </summary>
        private static double GetTableColumnWidthInPoints(
            Row row,
            PreferredWidth preferredWidth,
            ApplyOption options)
        {
            if (row == null || preferredWidth == null)
            {
                return 0;
            }

            double totalFixed = 0;
            double totalRelative = 0;
            int relativeCount = 0;
            int autoCount = 0;

            // Tallies the row. Points widths are summed into totalFixed and percent values into
            // totalRelative, and auto and percent cells are counted; other width types count
            // nowhere.
            foreach (Cell cell in row.Cells)
            {
                if (cell.CellFormat.PreferredWidth.Type == PreferredWidthType.Auto)
                {
                    autoCount++;
                }
                else if (cell.CellFormat.PreferredWidth.Type == PreferredWidthType.Percent)
                {
                    totalRelative += cell.CellFormat.PreferredWidth.Value;
                    relativeCount++;
                }
                else if (cell.CellFormat.PreferredWidth.Type == PreferredWidthType.Points)
                {
                    totalFixed += cell.CellFormat.PreferredWidth.Value;
                }
            }

            // The row must sit inside a Section, because its page setup supplies the width being
            // shared.
            Section section = (Section)row.GetAncestor(NodeType.Section);

            // Calculate optimal column widths.
            double pageWidth;
            PageSetup pageSetup = section.PageSetup;
            if ((options & ApplyOption.UsePageWidthForTable) == ApplyOption.UsePageWidthForTable)
            {
                pageWidth = pageSetup.PageWidth - pageSetup.LeftMargin - pageSetup.RightMargin;
            }
            else
            {
                pageWidth = pageSetup.TextColumns.Width;
            }

            double rate = 1;
            double totalRest = 0;
            double autoWidth = 0;

            // && binds tighter than ||. Fixed widths are scaled when every sized cell is in
            // points, or when their sum exceeds the page. Example: 300pt and 200pt on a 400pt page
            // give rate 0.8, so 240 and 160.
            if (totalFixed > 0 && totalRelative <= 0 && autoCount <= 0 || totalFixed > pageWidth)
            {
                // In this branch totalRest and autoWidth stay 0, so percent and auto cells come
                // out at 0.
                rate = pageWidth / totalFixed;
            }
            else
            {
                // Calculate remaining width for columns.
                int total = relativeCount + autoCount;
                // Example: page 400, fixed 100, one percent cell at 50 and one auto cell. That
                // gives width 300, cellwidth 150 and autoWidth 150, and totalRest = 150 / 50 = 3
                // points per percent.
                double width = pageWidth - totalFixed;
                if (total > 0)
                {
                    double cellwidth = width / total;
                    double relwidth = relativeCount * cellwidth;

                    autoWidth = cellwidth;
                    totalRest = relwidth / totalRelative;
                }
            }

            // Points widths are multiplied by rate, which stays 1 unless the branch above scaled
            // it.
            if (preferredWidth.Type == PreferredWidthType.Points)
            {
                return rate * preferredWidth.Value;
            }

            if (preferredWidth.Type == PreferredWidthType.Percent)
            {
                // Percent widths are converted at the per-percent rate. For example, 50 × 3 = 150.
                return totalRest * preferredWidth.Value;
            }

            // Auto cells, and any other width type, receive the equal share.
            return autoWidth;
        }

        /// <summary>
        /// Applies the captured cell format onto a builder's cell format. It does nothing when no
        /// Cell was captured.
        /// </summary>
        private void ApplyCellFormat(CellFormat target, bool displayFrame, double cellWidth)
        {
            if (target == null || this.cellFormat == null)
            {
                return;
            }

            ApplyCellBorders(target.Borders, this.cellFormat.Borders, displayFrame);

            // For example, cellWidth 120 sets Width to 120 and the preferred width to 120pt. A
            // value of 0 or less keeps the captured cell's own width and preferred width.
            if (cellWidth > 0)
            {
                target.Width = cellWidth;
                target.PreferredWidth = PreferredWidth.FromPoints(cellWidth);
            }
            else
            {
                target.Width = this.cellFormat.Width;
                target.PreferredWidth = this.cellFormat.PreferredWidth;
            }
            
            target.BottomPadding = this.cellFormat.BottomPadding;
            target.FitText = this.cellFormat.FitText;
            target.HorizontalMerge = this.cellFormat.HorizontalMerge;
            target.LeftPadding = this.cellFormat.LeftPadding;
            target.Orientation = this.cellFormat.Orientation;
            target.RightPadding = this.cellFormat.RightPadding;
            ApplyShading(target.Shading, this.cellFormat.Shading);
            target.TopPadding = this.cellFormat.TopPadding;
            target.VerticalAlignment = this.cellFormat.VerticalAlignment;
            target.VerticalMerge = this.cellFormat.VerticalMerge;
            target.WrapText = this.cellFormat.WrapText;
        }

        /// <summary>
        /// Prefers the captured run font. When no Run was found but a Paragraph was, the paragraph
        /// break font is used instead, which never carries bold, italic or underline.
        /// </summary>
        private void ApplyFont(Run run)
        {
            if (run == null)
            {
                return;
            }

            if (this.runFont != null)
            {
                ApplyFont(run.Font, this.runFont, false);
            }
            else if (this.paragraphFormat != null)
            {
                ApplyFont(run.Font, this.paragraphBreakFont);
            }
        }

        /// <summary>
        /// Only image shapes are resized. The parent paragraph and section must be reachable for
        /// the width lookup.
        /// </summary>
        private void ApplyImage(Shape shape)
        {
            if (shape == null || shape.ShapeType != ShapeType.Image)
            {
                return;
            }

            // 与えられた画像サイズを幅に合わせて自動リサイズする
            double width = shape.ParentParagraph.ParentSection.PageSetup.TextColumns.Width;
            double scale = width / shape.Width;
            shape.Width = width;
            shape.Height = shape.Height * scale;

            if (this.ImageSizeKeeper != null)
            {
                // An item is consumed even when it carries no values. A null item leaves just the
                // fit-to-width result.
                ImageSizeKeeperItem item = this.ImageSizeKeeper.PopImageSizeKeeperItem();

                if (item == null)
                {
                    return;
                }

                // Scale changes only the width. Without a Ratio the height stays at its
                // fit-to-width value, so the aspect ratio changes; for example, scale 0.5 turns
                // 400×200 into 200×200.
                if (item.Scale.HasValue)
                {
                    shape.Width = shape.Width * item.Scale.Value;
                }

                if (item.Ratio.HasValue)
                {
                    // The height is set to width divided by the ratio, so ratio 2 on width 200
                    // gives 100. A ratio of zero or less is ignored.
                    if (item.Ratio.Value > 0)
                    {
                        shape.Height = shape.Width / item.Ratio.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the paragraph settings and then copies the break font from the captured
        /// paragraph break font.
        /// </summary>
        private void ApplyParagraphFormat(Paragraph paragraph)
        {
            if (paragraph == null)
            {
                return;
            }

            this.ApplyParagraphFormat(paragraph.ParagraphFormat);
            ApplyFont(paragraph.ParagraphBreakFont, this.paragraphBreakFont);
        }

        private void ApplyParagraphFormat(ParagraphFormat target)
        {
            if (target == null || this.paragraphFormat == null)
            {
                return;
            }

            // A target paragraph that is a list item is left untouched, keeping the indents and
            // spacing its list supplies.
            if (target.IsListItem)
            {
                return;
            }

            // A failure stops the remaining copies and is logged, so properties after the failing
            // one keep their old values.
            try
            {
                target.SpaceAfter = this.paragraphFormat.SpaceAfter;
                target.SpaceAfterAuto = this.paragraphFormat.SpaceAfterAuto;
                target.SpaceBefore = this.paragraphFormat.SpaceBefore;
                target.SpaceBeforeAuto = this.paragraphFormat.SpaceBeforeAuto;
                target.Alignment = this.paragraphFormat.Alignment;
                target.Bidi = this.paragraphFormat.Bidi;
                ApplyParagraphBorders(target.Borders, this.paragraphFormat.Borders);
                target.DropCapPosition = this.paragraphFormat.DropCapPosition;

                // When the source paragraph is itself a list item, its indents come from list
                // numbering. The target is reset to zero indents instead of copying them.
                if (this.paragraphFormat.IsListItem)
                {
                    target.FirstLineIndent = 0;
                    target.LeftIndent = 0;
                }
                else
                {
                    target.FirstLineIndent = this.paragraphFormat.FirstLineIndent;
                    target.LeftIndent = this.paragraphFormat.LeftIndent;
                }
                
                target.LineSpacing = this.paragraphFormat.LineSpacing;
                target.LineSpacingRule = this.paragraphFormat.LineSpacingRule;
                target.LinesToDrop = this.paragraphFormat.LinesToDrop;
                target.NoSpaceBetweenParagraphsOfSameStyle = this.paragraphFormat.NoSpaceBetweenParagraphsOfSameStyle;
                target.OutlineLevel = this.paragraphFormat.OutlineLevel;
                target.PageBreakBefore = this.paragraphFormat.PageBreakBefore;
                target.RightIndent = this.paragraphFormat.RightIndent;
                ApplyShading(target.Shading, this.paragraphFormat.Shading);
                target.StyleName = this.paragraphFormat.StyleName;
                target.SuppressAutoHyphens = this.paragraphFormat.SuppressAutoHyphens;
                target.SuppressLineNumbers = this.paragraphFormat.SuppressLineNumbers;
                ApplyTabStops(target.TabStops, this.paragraphFormat.TabStops);
                target.WidowControl = this.paragraphFormat.WidowControl;
            }
            catch (Exception ex)
            {
                ClientEventSource.Log.ApplyParagraphFormatFailed(ex);
            }
        }

        /// <summary>
        /// Walks from the node up through its ancestors. For each of Paragraph, Run and Cell it
        /// keeps only the first, that is the nearest, match.
        /// </summary>
        private void ExtractFormat(Node node)
        {
            bool existsParagraph = false;
            bool existsRun = false;
            bool existsCell = false;

            // The loop ends at the root, where ParentNode is null. A null node captures nothing,
            // and every Apply method then has nothing to apply.
            while (node != null)
            {
                if (!existsParagraph)
                {
                    Paragraph paragraph = node as Paragraph;
                    if (paragraph != null)
                    {
                        existsParagraph = true;
                        this.paragraphFormat = paragraph.ParagraphFormat;
                        this.paragraphBreakFont = paragraph.ParagraphBreakFont;
                    }
                }

                if (!existsRun)
                {
                    Run run = node as Run;
                    if (run != null)
                    {
                        existsRun = true;
                        this.runFont = ConvertFont(run.Font);
                    }
                }

                if (!existsCell)
                {
                    Cell cell = node as Cell;
                    if (cell != null)
                    {
                        existsCell = true;
                        this.cellFormat = cell.CellFormat;
                    }
                }

                node = node.ParentNode;
            }
        }
    }
}
