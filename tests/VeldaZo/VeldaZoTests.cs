/*
 * Tests the VeldaZo data objects. NewLca builds a small LCA fixture, and RoundTrip copies an
 * object through DataContractSerializer using the known types of IEpdDocumentService, which gives
 * an independent copy that the tests use as the server version. The tests check that a full EPD
 * document keeps its data, its bookmark subtypes and its shared references through serialization.
 * They also check how ConflictVerificator.HasConflictsNonRecursive judges scalars, lists and
 * nested data, that AdoptValues leaves no conflict, and that GetCells gives back the table's own
 * value objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Interfaces.Services;
using VeldaZo.Tools;
using Xunit;

namespace Lie.Tests.VeldaZo
{
    public class VeldaZoTests
    {
        /// <summary>
        /// Builds 3 columns and 2 rows with row ProgIds 1 and 2; each cell value is 100 times the
        /// row ProgId plus the column ProgId, so row 2 gives 200 plus the column's ProgId.
        /// </summary>
        private static LcaPoco NewLca()
        {
            var lca = new LcaPoco { Name = "Declared unit", Value = "1", Unit = "m3", Type = BookmarkType.LCA };
            lca.TableColumns.Add(new LcaColumnDefinitionPoco { Id = 1, ProgId = (int)LcaColumn.A1A3, Name = "A1A3", ColumnOrderKey = 0, IsVisible = true });
            lca.TableColumns.Add(new LcaColumnDefinitionPoco { Id = 2, ProgId = (int)LcaColumn.C3, Name = "C3", ColumnOrderKey = 1 });
            lca.TableColumns.Add(new LcaColumnDefinitionPoco { Id = 3, ProgId = (int)LcaColumn.D, Name = "D", ColumnOrderKey = 2, IsVisible = true });
            var table = new LcaTablePoco { TableType = LcaTableType.EnvironmentalImpact };
            table.Rows.Add(new LcaRowDefinitionPoco { Id = 10, ProgId = 1, RowType = LcaRowType.GWP, UnitId = 12, ShowExponential = true });
            table.Rows.Add(new LcaRowDefinitionPoco { Id = 11, ProgId = 2, RowType = LcaRowType.ODP, UnitId = 13 });
            // Values are added row by row, so Values[0] to [2] belong to row 1 and Values[3] is
            // the first cell of row 2.
            foreach (var row in table.Rows)
            {
                foreach (var column in lca.TableColumns)
                {
                    table.Values.Add(new LcaValuePoco { RowProgId = row.ProgId, ColumnProgId = column.ProgId, Value = row.ProgId * 100 + column.ProgId });
                }
            }
            lca.Tables.Add(table);
            return lca;
        }

        private static T RoundTrip<T>(T obj)
        {
            // The known types let the serializer write and read the derived bookmark classes held
            // in Bookmarks; the stream is rewound before reading.
            var serializer = new DataContractSerializer(typeof(T), KnownTypesCache.GetKnownTypes(typeof(IEpdDocumentService)));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void EpdDocumentSurvivesTheDataContractRoundTripWithTheContractsKnownTypes()
        {
            var author = new LegalPersonPoco { Id = Guid.NewGuid(), Name = "LCA Consult", Country = "Germany", ContactInfoId = 7, ContactInfoVersion = 3 };
            var table = new StandardTablePoco { Name = "EPDEdit_Table", Type = BookmarkType.StandardTable, Title = "Technical data", IsUnitVisible = true };
            table.Rows.Add(new StandardRowPoco { Name = "Density", Value = "2.5", Unit = "kg/m3", ValueType = global::VeldaZo.Enums.ValueType.Double, RowType = RowType.FreeRow });
            var text = new TextBookmarkPoco { Name = "EPDEdit_Text", Type = BookmarkType.Text, Text = "<p>Product</p>", LastChangedDate = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc) };
            text.CommentStack.Comments.Add(new CommentPoco { AuthorName = "Inspector", Text = "ok", Created = DateTime.UtcNow });
            var document = new EpdDocumentPoco
            {
                Epd2LanguageId = 42,
                Culture = "de-DE",
                Status = EpdStatus.PassedVerificationRemovedFromAssuranceSystem,
                ProductName = "Brick",
                Inspector = new UserPoco { Id = Guid.NewGuid(), Role = "Inspector", Lastname = "Beispiel" },
                Lca = NewLca()
            };
            document.Owners.Add(new DeclarationOwnerPoco { Id = Guid.NewGuid(), Name = "Maker", IsFirstDeclarationOwner = true });
            // The same author object is added twice to check that the shared reference survives.
            document.Authors.Add(author);
            document.Authors.Add(author);
            document.Bookmarks.Add(text);
            document.Bookmarks.Add(table);

            var copy = RoundTrip(document);

            Assert.Equal(42, copy.Epd2LanguageId);
            Assert.Equal(EpdStatus.PassedVerificationRemovedFromAssuranceSystem, copy.Status);
            Assert.Equal("Inspector", copy.Inspector.Role);
            Assert.True(copy.Owners.Single().IsFirstDeclarationOwner);
            Assert.Equal(7, copy.Authors[0].ContactInfoId);
            // IsReference keeps one author listed twice as one object.
            Assert.Same(copy.Authors[0], copy.Authors[1]);
            var copiedText = Assert.IsType<TextBookmarkPoco>(copy.Bookmarks[0]);
            Assert.Equal("<p>Product</p>", copiedText.Text);
            Assert.Equal(text.LastChangedDate, copiedText.LastChangedDate);
            Assert.Equal("ok", copiedText.CommentStack.Comments.Single().Text);
            var copiedTable = Assert.IsType<StandardTablePoco>(copy.Bookmarks[1]);
            Assert.Equal("2.5", copiedTable.Rows.Single().Value);
            // ValueAsDouble parses the copied string "2.5".
            Assert.Equal(2.5, copiedTable.Rows.Single().ValueAsDouble);
            Assert.Equal(3, copy.Lca.TableColumns.Count);
            Assert.Equal(document.Lca.Tables[0].Values.Select(v => v.Value), copy.Lca.Tables[0].Values.Select(v => v.Value));
            // The round-tripped LCA values must not count as changed against the originals.
            Assert.False(ConflictVerificator.HasConflictsNonRecursive(document.Lca.Tables[0].Values, copy.Lca.Tables[0].Values));
        }

        [Fact]
        public void ConflictVerificatorFindsAChangedScalarAndAChangedListButNoneOnEqualData()
        {
            var local = new TextBookmarkPoco { Name = "EPDEdit_Text", Text = "a", LastChangedDate = new DateTime(2024, 1, 1) };
            // The copy holds equal data in separate objects, so there is no conflict yet.
            var server = RoundTrip(local);
            Assert.False(ConflictVerificator.HasConflictsNonRecursive(local, server));
            server.Text = "b";
            Assert.True(ConflictVerificator.HasConflictsNonRecursive(local, server));
            // Without a server version there is nothing to conflict with.
            Assert.False(ConflictVerificator.HasConflictsNonRecursive(local, null));

            IList<LegalPersonPoco> localAuthors = new List<LegalPersonPoco> { new LegalPersonPoco { Id = Guid.NewGuid(), Name = "A" }, new LegalPersonPoco { Id = Guid.NewGuid(), Name = "B" } };
            // The list itself is round-tripped, so every element of serverAuthors is a separate
            // copy.
            IList<LegalPersonPoco> serverAuthors = RoundTrip(new List<LegalPersonPoco>(localAuthors));
            Assert.False(ConflictVerificator.HasConflictsNonRecursive(localAuthors, serverAuthors));
            // A changed element makes the lists conflict.
            serverAuthors[1].Name = "C";
            Assert.True(ConflictVerificator.HasConflictsNonRecursive(localAuthors, serverAuthors));
            // The name is set back so that only the removed element differs.
            serverAuthors[1].Name = "B";
            serverAuthors.RemoveAt(0);
            Assert.True(ConflictVerificator.HasConflictsNonRecursive(localAuthors, serverAuthors));

            // Non-recursive: a change inside the tables is not a conflict of the LCA itself.
            var localLca = NewLca();
            var serverLca = NewLca();
            // Only a value inside the table changes, which the LCA-level check does not see.
            serverLca.Tables[0].Values[0].Value = -1;
            Assert.False(ConflictVerificator.HasConflictsNonRecursive(localLca, serverLca));
        }

        [Fact]
        public void AdoptingTheServerTableLeavesNoConflictAndSharesNoRow()
        {
            var local = new StandardTablePoco { Name = "EPDEdit_Table", Title = "old" };
            var server = new StandardTablePoco { Name = "EPDEdit_Table", Title = "new", ShowBorder = true, LastChangedDate = DateTime.UtcNow };
            server.Rows.Add(new StandardRowPoco { Name = "Density", Value = "3" });
            // Title, ShowBorder, LastChangedDate and the rows all differ here.
            Assert.True(ConflictVerificator.HasConflictsNonRecursive(local, server));

            // After adopting, the tests expect no conflict in the table or its rows, and rows that
            // are copies rather than the server's objects, so later server edits do not reach the
            // local table.
            local.AdoptValues(server);

            Assert.False(ConflictVerificator.HasConflictsNonRecursive(local, server));
            Assert.False(ConflictVerificator.HasConflictsNonRecursive(local.Rows, server.Rows));
            Assert.NotSame(server.Rows[0], local.Rows[0]);
        }

        [Fact]
        public void GetCellsReturnsOneCellPerColumnOfTheRow()
        {
            var lca = NewLca();
            var table = lca.Tables[0];

            // Rows[1] is the row with ProgId 2, and one cell is asked for each of the 3 columns.
            var cells = LcaTablePoco.GetCells(table, table.Rows[1], lca.TableColumns.Count);

            Assert.Equal(lca.TableColumns.Select(c => c.ProgId), cells.Select(c => c.ColumnProgId));
            Assert.All(cells, c => Assert.Equal(2, c.RowProgId));
            // The cells are the table's own values, so an edit through them reaches the table.
            cells[0].Value = null;
            Assert.Null(table.Values[3].Value);
            // A new row with default values is not part of the table, and GetCells rejects it with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => LcaTablePoco.GetCells(table, new LcaRowDefinitionPoco(), lca.TableColumns.Count));
        }
    }
}
