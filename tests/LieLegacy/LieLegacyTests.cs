/*
 * Tests the legacy document rendering against small documents built in memory with bookmarks and
 * named image shapes. The private helpers create a bookmarked field, read a bookmark's text, read
 * a cell's visible text, and collect the rows of the table around a bookmark. The tests cover
 * filling text properties and logos, rendering result tables, syncing tables and HTML into
 * bookmarks, and clearing, painting and colouring bookmark content. They also round-trip the
 * container file and check that a newer file version is refused. The class sits in the
 * LocalizationHelper collection, so xUnit does not run it in parallel with other tests that use
 * the shared culture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Aspose.Words;
using Aspose.Words.Drawing;
using Aspose.Words.Tables;
using Lie.Legacy;
using Lie.Legacy.Extensions;
using Talsara.Localization;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Exceptions;
using Xunit;

namespace Lie.Tests.LieLegacy
{
    /// <summary>
    /// Templates are built as stand-in documents holding the bookmarks and image shapes the
    /// rendering looks for.
    /// </summary>
    [Collection("LocalizationHelper")]
    public class LieLegacyTests
    {
        /// <summary>
        /// Writes the text (default "?") between the bookmark's start and end, then breaks the
        /// paragraph after the end. Each field gets its own paragraph, and the bookmark text is
        /// exactly the written text.
        /// </summary>
        private static void Field(DocumentBuilder builder, string name, string text = "?")
        {
            builder.StartBookmark(name);
            builder.Write(text);
            builder.EndBookmark(name);
            builder.Writeln();
        }

        /// <summary>
        /// The bookmark indexer returns null for a missing name, so this works only for bookmarks
        /// that still exist.
        /// </summary>
        private static string Text(Document document, string bookmarkName)
        {
            return document.Range.Bookmarks[bookmarkName].Text;
        }

        /// <summary>
        /// A cell's text ends with the cell mark '\a' and may include a paragraph mark. Trimming
        /// both leaves the visible text, which is "" for an empty cell.
        /// </summary>
        private static string CellText(Node cell)
        {
            return cell.GetText().TrimEnd('\a', '\r');
        }

        /// <summary>
        /// Uses the table that contains the bookmark start and returns all its rows, not only those
        /// inside the bookmark.
        /// </summary>
        private static Row[] Rows(Document document, string bookmarkName)
        {
            return ((Table)document.Range.Bookmarks[bookmarkName].BookmarkStart.GetAncestor(NodeType.Table)).Rows.OfType<Row>().ToArray();
        }

        [Fact]
        public void ReplaceTextPropertiesFillsOwnersAuthorsNumbersDatesAndNamesWithPlaceholdersForMissingData()
        {
            var document = new Document();
            var builder = new DocumentBuilder(document);
            // Twelve plain fields, each prefilled with "?", so a slot the method leaves alone
            // still shows "?".
            foreach (string name in new[] { "IBUProp_Inhaber_Name_Seite10", "IBUProp_Inhaber_Fax_Seite10", "IBUProp_Inhaber_Name_Seite10_2", "IBUProp_Inhaber_Name_Seite10_3",
                "IBUProp_Oekobilanzierer_Name_Seite10", "IBUProp_Oekobilanzierer_Name_Seite10_2", "IBUProp_Deklarationsnummer_Seite4", "IBUProp_Ausstellungsdatum_Seite4",
                "IBUProp_Datum_PCR_Seite5", "IBUProp_Name_Verifizierer_Seite5", "IBUProp_Produkt_Fuss1", "IBUProp_Produkt_Fuss2" })
            {
                Field(builder, name);
            }

            builder.StartTable();
            builder.InsertCell();
            // The eco number field sits in a one-row table, so removing that row shows up as the
            // bookmark disappearing.
            Field(builder, "IBUProp_Econummer_Tabellenzeile_Seite4", "ECO");
            builder.EndRow();
            builder.EndTable();
            // The shape is placed in the paragraph of the first owner field and starts without an
            // image, so HasImage at the end shows that something was inserted.
            var shape = new Shape(document, ShapeType.Image) { Name = "EPDImage_Inhaber_der_Deklaration", Width = 100, Height = 50 };
            document.Range.Bookmarks["IBUProp_Inhaber_Name_Seite10"].BookmarkStart.ParentNode.AppendChild(shape);

            var data = new EpdDocumentPoco
            {
                DeclarationNumber = "EPD-1",
                ProductName = "Brick",
                PublishingDate = new DateTime(2024, 3, 21),
                PcrDate = new DateTime(2020, 3, 1),
                Inspector = new UserPoco { Firstname = "Eva", Lastname = "Muster", Gender = GenderType.Female },
                Owners = { new DeclarationOwnerPoco { Id = Guid.NewGuid(), Name = "Zeta Bau" }, new DeclarationOwnerPoco { Id = Guid.NewGuid(), Name = "Alpha", IsFirstDeclarationOwner = true } },
                Authors = { new LegalPersonPoco { Name = "Zeta LCA" }, new LegalPersonPoco { Name = "Alpha LCA" } }
            };

            // The asset resolver returns null for every name, so no logo file is found.
            IbuHelper.ReplaceTextProperties(document, data, name => null);

            // The flagged owner fills the unsuffixed slot and the other owner fills _2. Slot _3
            // has no owner and shows "Name", while the missing fax shows "-".
            Assert.Equal("Alpha", Text(document, "IBUProp_Inhaber_Name_Seite10"));
            Assert.Equal("-", Text(document, "IBUProp_Inhaber_Fax_Seite10"));
            Assert.Equal("Zeta Bau", Text(document, "IBUProp_Inhaber_Name_Seite10_2"));
            Assert.Equal("Name", Text(document, "IBUProp_Inhaber_Name_Seite10_3"));
            // The author listed second fills the first author slot, and the one listed first fills
            // _2.
            Assert.Equal("Alpha LCA", Text(document, "IBUProp_Oekobilanzierer_Name_Seite10"));
            Assert.Equal("Zeta LCA", Text(document, "IBUProp_Oekobilanzierer_Name_Seite10_2"));
            Assert.Equal("EPD-1", Text(document, "IBUProp_Deklarationsnummer_Seite4"));
            // The publishing date is written as dd.MM.yyyy and the PCR date as MM-yyyy.
            Assert.Equal("21.03.2024", Text(document, "IBUProp_Ausstellungsdatum_Seite4"));
            Assert.Equal("03-2020", Text(document, "IBUProp_Datum_PCR_Seite5"));
            // The inspector's first and last names are followed by a sign for the gender.
            Assert.Equal("Eva Muster ♀", Text(document, "IBUProp_Name_Verifizierer_Seite5"));
            Assert.Equal("Brick", Text(document, "IBUProp_Produkt_Fuss1"));
            Assert.Equal("Brick", Text(document, "IBUProp_Produkt_Fuss2"));
            // Not an ECO EPD: the eco number row goes; the owner without logo gets the placeholder.
            Assert.Null(document.Range.Bookmarks["IBUProp_Econummer_Tabellenzeile_Seite4"]);
            Assert.True(shape.HasImage);
        }

        [Fact]
        public void UpdateDocumentImagesTakesTheLogoOfTheAuthorWhoseTextFillsTheFirstSlot()
        {
            var document = new Document();
            var shape = new Shape(document, ShapeType.Image) { Name = "EPDImage_Ersteller_der_Ökobilanz", Width = 100, Height = 100 };
            ((Paragraph)document.GetChildNodes(NodeType.Paragraph, true)[0]).AppendChild(shape);
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string name in new[] { "wide.png", "tall.png" })
            {
                // wide.png is 20×10 and tall.png is 10×20, so the inserted image's pixel width
                // shows which file was used.
                using (var bitmap = name == "wide.png" ? new Bitmap(20, 10) : new Bitmap(10, 20)) bitmap.Save(Path.Combine(folder, name));
            }

            var data = new EpdDocumentPoco { Authors = { new LegalPersonPoco { Name = "Zeta", Logo = "wide.png" }, new LegalPersonPoco { Name = "Alpha", Logo = "tall.png" } } };
            // The resolver maps each logo name into the temporary folder.
            IbuHelper.UpdateDocumentImages(document, data, name => Path.Combine(folder, name));

            // Width 10 is tall.png, the logo of the author listed second, who fills the first
            // author slot in the previous test.
            Assert.Equal(10, shape.ImageData.ImageSize.WidthPixels);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RenderLcaDataTableWritesVisibleColumnsValuesAndUnitsAndTheSystemBoundaryTable()
        {
            var document = new Document();
            var builder = new DocumentBuilder(document);
            Field(builder, "IBULCA_T1_HeadingAdd");
            // Builds a 3×4 table of "x" cells with IBULCA_T1 running from the last cell of row 0
            // to the last cell of row 2.
            builder.StartTable();
            for (int row = 0; row < 3; row++)
            {
                for (int cell = 0; cell < 4; cell++)
                {
                    builder.InsertCell();
                    if (row == 0 && cell == 3) builder.StartBookmark("IBULCA_T1");
                    builder.Write("x");
                    if (row == 2 && cell == 3) builder.EndBookmark("IBULCA_T1");
                }

                builder.EndRow();
            }

            builder.EndTable();
            // One row of module fields, A1, B3, C3 and D, for the system boundary marks.
            builder.StartTable();
            foreach (string module in new[] { "A1", "B3", "C3", "D" })
            {
                builder.InsertCell();
                Field(builder, "IBULCA_T0_" + module);
            }

            builder.EndRow();
            builder.EndTable();

            var lca = new LcaPoco { Name = "Declared unit", Value = "1", Unit = "m3" };
            // Six columns in this order, with only A1A3 and D visible.
            foreach (LcaColumn column in new[] { LcaColumn.A1A3, LcaColumn.A1, LcaColumn.A2, LcaColumn.A3, LcaColumn.C3, LcaColumn.D })
            {
                lca.TableColumns.Add(new LcaColumnDefinitionPoco { ProgId = (int)column, Name = column.ToString(), IsVisible = column == LcaColumn.A1A3 || column == LcaColumn.D });
            }

            var table = new LcaTablePoco { TableType = LcaTableType.EnvironmentalImpact };
            table.Rows.Add(new LcaRowDefinitionPoco { ProgId = 1, RowType = LcaRowType.GWP, UnitId = 12, ShowExponential = true });
            table.Rows.Add(new LcaRowDefinitionPoco { ProgId = 2, RowType = LcaRowType.ODP, UnitId = 13 });
            // Twelve values for 2 rows × 6 columns, filled row by row. GWP gets 6030 under A1A3
            // and -12.5 under D; ODP gets 0.1234 and null.
            double?[] values = { 6030, 1, 2, 3, 4, -12.5, 0.1234, 1, 2, 3, 4, null };
            table.Values.AddRange(values.Select(v => new LcaValuePoco { Value = v }));
            lca.Tables.Add(table);
            int lcid = LocalizationHelper.CurrentCulture.LCID;
            // Unit texts are keyed by unit id, an underscore and the current culture's LCID. Only
            // unit 12 is present, so the ODP row's unit 13 renders as "[]".
            var units = new Dictionary<string, LocalizedUnitPoco> { { "12_" + lcid, new LocalizedUnitPoco { Shortname = "kg CO_(2)-Äq." } } };
            var labels = new Dictionary<LcaRowType, string> { { LcaRowType.GWP, "Global warming potential" }, { LcaRowType.ODP, "Ozone depletion" } };

            // The same label map is passed for both label parameters, and the map keyed by table
            // type is empty.
            IbuHelper.RenderLcaDataTable(document, new EpdDocumentPoco { Lca = lca }, units, labels, labels, "Legend", new Dictionary<LcaTableType, string>());

            Row[] rows = Rows(document, "IBULCA_T1");
            // The first two header cells, the label and unit columns, are skipped; the names of
            // the visible columns follow.
            Assert.Equal(new[] { "A1A3", "D" }, rows[0].Cells.OfType<Cell>().Skip(2).Select(CellText));
            // GWP has ShowExponential, so 6030 becomes 6.03E+3 and -12.5 becomes -1.25E+1. For
            // ODP, 0.1234 is cut to two decimals and the null value becomes "-".
            Assert.Equal(new[] { "Global warming potential", "[kg CO2-Äq.]", "6.03E+3", "-1.25E+1" }, rows[1].Cells.OfType<Cell>().Select(CellText));
            Assert.Equal(new[] { "Ozone depletion", "[]", "0.12", "-" }, rows[2].Cells.OfType<Cell>().Select(CellText));
            // The "_(2)" in the unit text turns into a separate subscript run holding "2".
            Run subscript = rows[1].Cells[1].FirstParagraph.Runs.OfType<Run>().Single(r => r.Font.Subscript);
            Assert.Equal("2", subscript.Text);
            // The heading addition is written as value, unit and name.
            Assert.Equal("1 m3 Declared unit", Text(document, "IBULCA_T1_HeadingAdd"));
            // A1 gets X although its own column is hidden, while A1A3 is visible. C3, defined but
            // hidden, gets MND, and B3, with no column, gets MNR.
            Assert.Equal("X", Text(document, "IBULCA_T0_A1"));
            Assert.Equal("MNR", Text(document, "IBULCA_T0_B3"));
            Assert.Equal("MND", Text(document, "IBULCA_T0_C3"));
            Assert.Equal("X", Text(document, "IBULCA_T0_D"));
        }

        [Fact]
        public void TableHelperSyncWritesTitleTextsRowsAndUnitsIntoTheBookmark()
        {
            var document = new Document();
            var builder = new DocumentBuilder(document);
            Field(builder, "PCRTemplate_LCA_Heading", "Heading");
            // The template table has a header row Name/Value/Unit and a sample row n/v/u. The
            // EndRow after "Unit" closes the header, and the EndRow after the loop closes the
            // sample row.
            builder.StartBookmark("PCRTemplate_LCA_PropertyTable");
            builder.StartTable();
            foreach (string cellText in new[] { "Name", "Value", "Unit", "n", "v", "u" })
            {
                builder.InsertCell();
                builder.Write(cellText);
                if (cellText == "Unit") builder.EndRow();
            }

            builder.EndRow();
            builder.EndTable();
            builder.EndBookmark("PCRTemplate_LCA_PropertyTable");
            builder.Writeln();
            // This is the bookmark the table is synced into; its "old" text must be gone
            // afterwards.
            Field(builder, "EPDEdit_Table", "old");

            var container = new EpdDocumentContainer(new EpdDocumentPoco { Culture = "de-DE" }, document);
            // The unit text under "0_1031" is what the engineering property row shows as its name,
            // as asserted below.
            container.Units.Add("0_1031", new LocalizedUnitPoco { DisplayText = "Rohdichte" });
            var tablePoco = new StandardTablePoco
            {
                Title = "Technical data",
                PreText = "<p>Before</p>",
                PostText = "<p>After</p>",
                IsVisible = true,
                IsUnitVisible = true,
                ShowBorder = true,
                Rows =
                {
                    new StandardRowPoco { Name = "Density", Addon = "(dry)", Value = "2.5", Unit = "kg/m3", ValueType = global::VeldaZo.Enums.ValueType.String, IsVisible = true, OrderKey = 2 },
                    new StandardRowPoco { RowType = RowType.StandardEngineeringProperty, Value = "10", Unit = "kg", ValueType = global::VeldaZo.Enums.ValueType.String, IsVisible = true, OrderKey = 1 },
                    new StandardRowPoco { Name = "Hidden", IsVisible = false }
                }
            };

            Bookmark bookmark = document.Range.Bookmarks["EPDEdit_Table"];
            // Sync replaces the target bookmark's content with the title, pre-text, a table copied
            // from the template, and post-text.
            TableHelper.Sync(bookmark, tablePoco, new TemplateContainer(document), container);

            List<Node> content = bookmark.GetContent().ToList();
            string text = string.Concat(content.OfType<Run>().Select(r => r.Text));
            // The HTML pre-text and post-text arrive as plain runs with the tags removed.
            Assert.StartsWith("Technical dataBefore", text);
            Assert.EndsWith("After", text);
            Assert.DoesNotContain("old", text);
            Row[] rows = content.OfType<Table>().Single().Rows.OfType<Row>().ToArray();
            Assert.Equal(new[] { "Name", "Value", "Unit" }, rows[0].Cells.OfType<Cell>().Select(CellText));
            // The engineering property takes its name from the unit text and writes no unit while unset.
            Assert.Equal(new[] { "Rohdichte", "10", "" }, rows[1].Cells.OfType<Cell>().Select(CellText));
            // Name and Addon are joined with a space. Rows follow OrderKey (1 before 2), the
            // hidden row is dropped, and the sample row is not kept, so three rows remain.
            Assert.Equal(new[] { "Density (dry)", "2.5", "kg/m3" }, rows[2].Cells.OfType<Cell>().Select(CellText));
            Assert.Equal(3, rows.Length);
        }

        [Fact]
        public void InsertHtmlContentKeepsTheTemplateFormatAndTheBookmarkContentCanBeReadPaintedAndCleared()
        {
            var document = new Document();
            var builder = new DocumentBuilder(document);
            builder.Write("Intro ");
            builder.Font.Name = "Arial";
            builder.Font.Size = 9;
            builder.ParagraphFormat.Borders.Bottom.Color = Color.Blue;
            Field(builder, "EPDEdit_Text", "old text");
            Bookmark bookmark = document.Range.Bookmarks["EPDEdit_Text"];
            // Captures the formatting of the template run before the content is cleared, so the
            // inserted HTML can take the template font and paragraph borders.
            var keeper = new FormatKeeper(bookmark.GetContent().OfType<Run>().Single());

            bookmark.ClearContent();
            Assert.Empty(bookmark.GetContent());
            // Inserts at the bookmark start. The two <p> elements give two paragraphs, and <b>
            // gives the bold run.
            IbuHelper.InsertHtmlContent(bookmark.BookmarkStart, "<p>First <b>bold</b></p><p>Second</p>", keeper);

            Run[] runs = bookmark.GetContent().OfType<Run>().ToArray();
            Assert.Equal(new[] { "First ", "bold", "Second" }, runs.Select(r => r.Text));
            Assert.All(runs, r => Assert.Equal("Arial", r.Font.Name));
            Assert.All(runs, r => Assert.Equal(9.0, r.Font.Size));
            Assert.True(runs[1].Font.Bold);
            // Only the bottom edge has a border, and the copied paragraph keeps it that way.
            Assert.Equal(Color.Blue, ((Paragraph)runs[2].ParentNode).ParagraphFormat.Borders.Bottom.Color);
            Assert.Equal(Color.Empty, ((Paragraph)runs[2].ParentNode).ParagraphFormat.Borders.Top.Color);

            // Paint sets the highlight colour only on runs inside the bookmark; the "Intro " run
            // before it keeps its own.
            bookmark.Paint(Color.Red);
            Assert.All(runs, r => Assert.Equal(Color.Red, r.Font.HighlightColor));
            Assert.NotEqual(Color.Red, document.GetChildNodes(NodeType.Run, true).OfType<Run>().First().Font.HighlightColor);

            bookmark.ClearContent();
            Assert.Empty(bookmark.GetContent());
            // After multi-paragraph content is cleared, the bookmark's start and end sit in the
            // same paragraph.
            Assert.Same(bookmark.BookmarkStart.ParentNode, bookmark.BookmarkEnd.ParentNode);
            Assert.DoesNotContain("Second", document.GetText());
        }

        [Fact]
        public void ClearingABookmarkKeepsTheBookmarksInsideItInOrder()
        {
            var document = new Document();
            var builder = new DocumentBuilder(document);
            // The outer bookmark holds "a", an inner bookmark spanning a paragraph break and "c",
            // then " d" and "e".
            builder.StartBookmark("EPDEdit_Outer");
            builder.Write("a");
            builder.StartBookmark("EPDEdit_Inner");
            builder.Writeln();
            builder.Write("c");
            builder.EndBookmark("EPDEdit_Inner");
            builder.Writeln(" d");
            builder.Write("e");
            builder.EndBookmark("EPDEdit_Outer");
            builder.Writeln(" after");

            document.Range.Bookmarks["EPDEdit_Outer"].ClearContent();

            Bookmark inner = document.Range.Bookmarks["EPDEdit_Inner"];
            // Clearing the outer bookmark leaves the inner one whole and empty instead of losing
            // its end node.
            Assert.NotNull(inner.BookmarkEnd);
            Assert.Equal("", inner.Text);
            Assert.Equal("", Text(document, "EPDEdit_Outer"));
        }

        [Fact]
        public void GetContentOfABookmarkWithoutEndIsEmpty()
        {
            var document = new Document();
            var builder = new DocumentBuilder(document);
            builder.StartBookmark("EPDEdit_Open");
            builder.Write("text");

            Assert.Empty(document.Range.Bookmarks["EPDEdit_Open"].GetContent());
            // A bookmark with no end has empty content, while GetNodeListFromTo with a null end
            // node throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => AsposeHelper.GetNodeListFromTo(document.FirstChild, null));
        }

        [Fact]
        public void HighlightForEditColoursOnlyEditableBookmarks()
        {
            var document = new Document();
            var builder = new DocumentBuilder(document);
            Field(builder, "EPDEdit_A", "editable");
            Field(builder, "IBUProp_Fixed", "fixed");
            Field(builder, "PCRLCA_B", "lca");

            // Sets the font colour, not the highlight, of runs in EPDEdit_ and PCRLCA_ bookmarks;
            // the IBUProp_ field stays unchanged.
            IbuHelper.HighlightForEdit(document, Color.DarkSlateGray);

            Dictionary<string, Color> colours = document.GetChildNodes(NodeType.Run, true).OfType<Run>().ToDictionary(r => r.Text, r => r.Font.Color);
            Assert.Equal(Color.DarkSlateGray, colours["editable"]);
            Assert.Equal(Color.DarkSlateGray, colours["lca"]);
            Assert.NotEqual(Color.DarkSlateGray, colours["fixed"]);
            // The prefix check is case-sensitive, so a lowercase "epdedit_" prefix does not count
            // as editable.
            Assert.False("epdedit_A".IsEditableBookmark());
        }

        [Fact]
        public void EpdDocumentContainerSavesAndOpensDataDocumentUnitsAndAssetsAndRefusesNewerFiles()
        {
            var document = new Document();
            Field(new DocumentBuilder(document), "EPDEdit_Text", "Product text");
            var data = new EpdDocumentPoco { ProductName = "Brick", Culture = "de-DE", Owners = { new DeclarationOwnerPoco { Name = "Alpha", Logo = "logo.png" } } };
            var container = new EpdDocumentContainer(data, document);
            // The unit key has the form unit id, underscore, LCID, matching the entry's UnitId and
            // LCID.
            container.Units.Add("12_1031", new LocalizedUnitPoco { UnitId = 12, LCID = 1031, DisplayText = "kg CO2-Äq." });
            string logo = Path.GetTempFileName();
            File.WriteAllBytes(logo, new byte[] { 1, 2, 3 });
            // AddAsset stores the file's bytes under the asset name, and Save writes data,
            // document, units and assets to one file.
            container.AddAsset("logo.png", logo);
            string file = Path.GetTempFileName();
            container.Save(file);

            // Load unpacks into a fresh asset folder. The indexer returns an asset's file path, or
            // null for an unknown name.
            EpdDocumentContainer opened = EpdDocumentContainer.Load(file);

            Assert.Equal("Brick", opened.Document.ProductName);
            Assert.Equal("Alpha", opened.Document.Owners.Single().Name);
            Assert.Equal("Product text", Text(opened.AsposeDocument, "EPDEdit_Text"));
            Assert.Equal("kg CO2-Äq.", opened.Units["12_1031"].DisplayText);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(opened["logo.png"]));
            Assert.NotEqual(container.AssetFolder, opened.AssetFolder);
            Assert.Null(opened["missing.png"]);

            // ToBytes returns a zip package. Its header.xml is rewritten here with FileVersion one
            // higher than the current one.
            byte[] bytes = opened.ToBytes();
            using (var stream = new MemoryStream())
            {
                stream.Write(bytes, 0, bytes.Length);
                // leaveOpen keeps the stream usable, and the archive must be disposed before
                // ToArray so its updated entries are written into the stream.
                using (var package = new ZipArchive(stream, ZipArchiveMode.Update, true))
                {
                    ZipArchiveEntry header = package.GetEntry("header.xml");
                    XElement element;
                    using (Stream s = header.Open()) element = XElement.Load(s);
                    element.SetAttributeValue("FileVersion", EpdDocumentContainer.FileVersion + 1);
                    header.Delete();
                    using (Stream s = package.CreateEntry("header.xml").Open()) element.Save(s);
                }

                // FromBytes refuses the newer version and reports the version it found.
                var exception = Assert.Throws<NewerFileVersionException>(() => EpdDocumentContainer.FromBytes(stream.ToArray()));
                Assert.Equal(EpdDocumentContainer.FileVersion + 1, exception.FoundFileVersion);
            }

            // Both containers unpacked assets into their own folders, so both folders are removed.
            foreach (string folder in new[] { container.AssetFolder, opened.AssetFolder }) Directory.Delete(folder, true);
            File.Delete(logo);
            File.Delete(file);
        }
    }
}
