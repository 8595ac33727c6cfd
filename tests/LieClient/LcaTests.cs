/*
 * Checks how LCA values get into an LcaPoco: typed into a row wrapper as text in the current
 * culture, or imported from an .xls sheet built with NPOI. Values are read back through
 * ClientTestData.ValueOf by row ProgId and LcaColumn. WriteSheet writes a header row and 25 data
 * rows and lets each test fill the cells of every row. ExcelColumn maps an LCA column to the sheet
 * column the import reads it from.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Lie.Client.Domain;
using Lie.Client.Tools;
using NPOI.HSSF.UserModel;
using VeldaZo;
using VeldaZo.Enums;
using Xunit;

namespace Lie.Tests.LieClient
{
    public class LcaTests
    {
        [Fact]
        public void ATypedCellIsParsedInTheCurrentCultureStoredInTheTableAndAsksForADocumentUpdate()
        {
            var lca = ClientTestData.NewLca();
            var table = lca.Tables[0];
            var row = table.Rows[0];
            // The wrapper is built over the first row's cells, so setting a column property writes
            // straight into the table.
            var wrapper = new LcaTableRowWrapper(row, LcaTablePoco.GetCells(table, row, lca.TableColumns.Count));
            var updates = 0;
            // This counts DocumentUpdateRequired, which the asserts show fires only when a stored
            // value really changes.
            wrapper.DocumentUpdateRequired += (s, e) => updates++;
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The culture is switched on this thread and restored in finally, so the comma
                // below is read as a decimal separator.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

                wrapper.B1 = "1,5";
                Assert.Equal(1.5, ClientTestData.ValueOf(lca, row.ProgId, LcaColumn.B1));
                Assert.Equal(1, updates);

                // The same number typed again changes nothing.
                wrapper.B1 = "1,50";
                Assert.Equal(1, updates);

                // Text that is no number clears the value to null, shows as an empty string and
                // counts as a change; the neighbouring B2 cell keeps its 7.
                wrapper.B1 = "abc";
                Assert.Null(ClientTestData.ValueOf(lca, row.ProgId, LcaColumn.B1));
                Assert.Equal(string.Empty, wrapper.B1);
                Assert.Equal(2, updates);
                Assert.Equal(7, ClientTestData.ValueOf(lca, row.ProgId, LcaColumn.B2));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheExcelImportFillsTheValuesShowsTheColumnsWithValuesAndReadsTheExponentialFlagWithColumnAEmpty()
        {
            var lca = ClientTestData.NewLca();
            // Row 1 gets text in sheet column 1, the exponential flag. Row 2 gets D as the text
            // 3E-05, and every other row gets i * 1.5 in D, so row 3 holds 4.5.
            var file = WriteSheet(lca, (sheetRow, i) =>
            {
                if (i == 1)
                {
                    sheetRow.CreateCell(1).SetCellValue("x");
                }
                // A small value can come as text in exponent notation.
                var cell = sheetRow.CreateCell(ExcelColumn(lca, LcaColumn.D));
                if (i == 2)
                {
                    cell.SetCellValue("3E-05");
                }
                else
                {
                    cell.SetCellValue(i * 1.5);
                }
            });
            try
            {
                ExcelImportHelper.ImportLcaExcelTemplate(lca, file);
            }
            finally
            {
                file.Delete();
            }

            // Sheet row 1 feeds the table's first row, so its flag cell sets ShowExponential there
            // and not on the second row.
            Assert.True(lca.Tables[0].Rows[0].ShowExponential);
            Assert.False(lca.Tables[0].Rows[1].ShowExponential);
            Assert.Equal(4.5, ClientTestData.ValueOf(lca, 3, LcaColumn.D));
            // The text 3E-05 in sheet row 2 is read as a number and stored for ProgId 2.
            Assert.Equal(3E-05, ClientTestData.ValueOf(lca, 2, LcaColumn.D));
            // B1 was left empty in the sheet, so ProgId 3 has no value there.
            Assert.Null(ClientTestData.ValueOf(lca, 3, LcaColumn.B1));
            // The first data column is empty, so A1 to A3 are shown along with the one filled.
            Assert.Equal(new[] { "A1", "A2", "A3", "D" }, lca.TableColumns.Where(c => c.IsVisible).Select(c => c.Name).OrderBy(n => n).ToArray());
        }

        [Fact]
        public void AnExcelValueThatIsNoNumberStopsTheImportBeforeAnyValueChanges()
        {
            var lca = ClientTestData.NewLca();
            // Each row gets C1 as the text "2" except row 5, whose "n/a" can't be parsed.
            var file = WriteSheet(lca, (sheetRow, i) => sheetRow.CreateCell(ExcelColumn(lca, LcaColumn.C1)).SetCellValue(i == 5 ? "n/a" : "2"));
            try
            {
                var error = Assert.Throws<InvalidOperationException>(() => ExcelImportHelper.ImportLcaExcelTemplate(lca, file));
                Assert.Contains("floating point number", error.Message);
            }
            finally
            {
                file.Delete();
            }

            // The import stops before storing anything: ProgId 1 keeps its earlier 7 although its
            // sheet row was valid, and LastChangedDate stays as it was.
            Assert.Equal(7, ClientTestData.ValueOf(lca, 1, LcaColumn.C1));
            Assert.Equal(new DateTime(2020, 1, 1), lca.LastChangedDate);
        }

        /// <summary>
        /// The template's columns: A the indicator (left empty here), B the exponential flag, then
        /// one per LCA column in ColumnOrderKey order.
        /// </summary>
        private static int ExcelColumn(LcaPoco lca, LcaColumn column)
        {
            // Adding 2 skips columns A and B, so ColumnOrderKey 0 lands in sheet column 2.
            return lca.TableColumns.Single(c => c.ProgId == (int)column).ColumnOrderKey + 2;
        }

        private static FileInfo WriteSheet(LcaPoco lca, Action<HSSFRow, int> fillRow)
        {
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet("Sheet1");
            // Row 0 holds only a header text in its first cell; the data rows are numbered from 1,
            // the same number passed to fillRow.
            sheet.CreateRow(0).CreateCell(0).SetCellValue("Indicator");
            for (var i = 1; i <= 25; i++)
            {
                fillRow((HSSFRow)sheet.CreateRow(i), i);
            }
            // The file gets a unique name in the temp folder; the caller deletes it after the
            // import.
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls"));
            using (var stream = file.Create())
            {
                workbook.Write(stream);
            }
            return file;
        }
    }
}
