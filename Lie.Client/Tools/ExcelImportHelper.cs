/*
 * Fills an LcaPoco from an Excel template and rewrites its column visibility, row exponent flags
 * and table values from the sheet. The workbook is read through NPOI's HSSF (.xls) reader; an
 * .xlsx file is first read through the ACE OLE DB provider into a DataTable and rebuilt as an
 * in-memory .xls workbook. One pass over sheet rows 1 to 25 collects every usable cell into
 * ExcelTemplateValue records, and three later passes apply that shared collection to the document,
 * so collecting must finish first. Any mismatch in layout, row or column mapping or number format
 * ends the import with an InvalidOperationException.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using VeldaZo;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace Lie.Client.Tools
{
  internal static class ExcelImportHelper
  {
    /// <summary>
    /// Checks run before any change, so a layout mismatch leaves the document untouched; once the
    /// cell pass is done, every table value is replaced, and cells missing from the sheet become
    /// null.
    /// </summary>
    public static void ImportLcaExcelTemplate(LcaPoco lcaPoco, FileInfo excelFile)
    {
      if (excelFile == null)
      {
        throw new ArgumentException("Excel file is missing", "excelFile");
      }

      var oWorkBook = default(HSSFWorkbook);
      try
      {
        // The whole file is read into memory, so both the .xls path and the conversion work from a
        // readable stream.
        var fileStream = (Stream)new MemoryStream(File.ReadAllBytes(excelFile.FullName));
        // The suffix test is ordinal and case-sensitive, so a name ending in "XLSX" skips
        // conversion and goes straight to the HSSF reader.
        if (excelFile.FullName.EndsWith("xlsx", StringComparison.Ordinal))
        {
          fileStream = ConvertXLSXWorksheetToXLSWorksheet(fileStream, "Sheet1");
        }
        if (fileStream == null)
        {
          throw new InvalidOperationException("Error during processing! Please check your entries and note the format of the Excel spreadsheet.");
        }
        oWorkBook = new HSSFWorkbook(new POIFSFileSystem(fileStream));
      }
      catch (Exception ex)
      {
        // Every failure while loading, including the one thrown just above, is rethrown as an
        // InvalidOperationException; only its message is kept, with a generic text when the
        // message is blank.
        throw new InvalidOperationException(!string.IsNullOrWhiteSpace(ex.Message) ? ex.Message : "Error during processing! Please check your entries and note the format of the Excel spreadsheet.");
      }

      const NumberStyles styles = NumberStyles.Number | NumberStyles.AllowExponent;
      var culture = CultureInfo.CurrentCulture;
      var excelTemplateValues = new Collection<ExcelTemplateValue>();
      var rowDescendants = new List<LcaRowDefinitionPoco>();
      foreach (var table in lcaPoco.Tables)
      {
        rowDescendants.AddRange(table.Rows);
      }
      var columnDescendants = new List<LcaColumnDefinitionPoco>();
      columnDescendants.AddRange(lcaPoco.TableColumns);

      var oSheet = oWorkBook.GetSheetAt(0);

      // Row 0 is the header, so data rows are 1 to 25 (endRow = 1 + 25 - 1); column B (index 1)
      // holds the per-row flag and column C (index 2) is the first value column.
      const int startRow = 1, endRow = startRow + 25 - 1, startColumn = 1, dataColumn = startColumn + 1;
      // All tables together must hold exactly 25 rows, one per data row of the sheet.
      if (rowDescendants.Count != endRow)
      {
        throw new InvalidOperationException(string.Format("The number of rows in the Excel spreadsheet template does not match the expected number of rows of the document ({0}). Please update your document first and then try to import your Excel document again.", endRow));
      }

      var listLcaColumnUiData = Enum.GetValues(typeof(LcaColumnEnumeration)).Cast<LcaColumnEnumeration>().ToList();
      // The column enum has 52 members; leaving out None gives the 51 document columns required
      // here.
      if (lcaPoco.TableColumns.Count != listLcaColumnUiData.Count - 1)
      {
        throw new InvalidOperationException(string.Format("The number of columns in the Excel spreadsheet template does not match the expected number of columns of the document ({0}). Please update your document first and then try to import your Excel document again.", lcaPoco.TableColumns.Count));
      }

      var emptyColumn = true;
      // Holds the Id values, not the ProgIds, of the columns whose ProgId is 1, 2 or 3; they are
      // used only when column C carries no value at all.
      var requiredColumnProgIds = columnDescendants.Where(c => c.ProgId == (int)LcaColumnEnumeration.A1 || c.ProgId == (int)LcaColumnEnumeration.A2 || c.ProgId == (int)LcaColumnEnumeration.A3).Select(c => c.Id).ToList();
      for (var i = startRow; i <= endRow; i++)
      {
        var excelSheetRow = oSheet.GetRow(i).Cells;

        for (var j = 0; j < excelSheetRow.Count; j++)
        {
          var oCell = excelSheetRow[j];
          // Cells holds only the cells present in the row, so column A is skipped by its index:
          // with column A empty the flag column comes first.
          if (oCell.ColumnIndex < startColumn)
          {
            continue;
          }
          var cellValue = oCell.ToString();
          double? doubleValueNullable = null;
          // Numeric cells are only taken as numbers from column C on; a numeric cell in the flag
          // column falls to the text branch, and its text never equals "X".
          if (oCell.CellType == CellType.Numeric && oCell.ColumnIndex > 1)
          {
            doubleValueNullable = oCell.NumericCellValue;
            if (doubleValueNullable.HasValue)
            {
              try
              {
                // The number goes through decimal to get a culture-formatted string, e.g. 0.5
                // becomes "0,5" under a comma-decimal culture; a value beyond decimal range such
                // as 1e30 throws and is reported as an invalid number.
                cellValue = Convert.ToDecimal(doubleValueNullable.Value, culture).ToString(culture);
              }
              catch (Exception)
              {
                throw new InvalidOperationException("At least one value is invalid and can not be interpreted as a floating point number.");
              }
            }
          }
          else
          {
            // Blank text cells produce no record, so the matching table value stays null after the
            // reset below.
            if (string.IsNullOrWhiteSpace(cellValue))
            {
              continue;
            }
          }

          // The sheet row index must equal a row's ProgId: sheet row 1 maps to ProgId 1 and so on;
          // the first match wins.
          var row = rowDescendants.Where(r => r.ProgId == oCell.RowIndex).FirstOrDefault();
          if (row == null)
          {
            throw new InvalidOperationException(string.Format("The row index {0} in the Excel spreadsheet template cannot be assigned.", oCell.RowIndex));
          }

          ExcelTemplateValue etv;

          // A flag cell sets the row's exponent display when its text is "x" or "X" with no other
          // characters; its column Id and both ProgIds are 0, so the value pass never matches it.
          if (oCell.ColumnIndex == startColumn)
          {
            etv = new ExcelTemplateValue
            {
              ExcelTemplateCellType = ExcelTemplateCellType.ShowAsExponential,
              ShowAsExponential = cellValue.ToUpperInvariant().Equals("X"),
              LcaRowId = row.Id,
              LcaColumnId = 0,
              Value = string.Empty,
              doubleValue = null,
              LcaRowProgId = 0,
              LcaColumnProgId = 0
            };
          }
          else
          {
            // Value columns are found by order key, offset by the two leading columns: column C
            // (index 2) maps to key 0, column D to key 1.
            var column = columnDescendants.FirstOrDefault(c => c.ColumnOrderKey == oCell.ColumnIndex - 2);
            if (column == null)
            {
              throw new InvalidOperationException(string.Format("The column index {0} in the Excel spreadsheet template cannot be assigned.", oCell.ColumnIndex - 2));
            }

            double doubleValue;
            // Text must parse under the current culture with thousands separators and exponents
            // allowed, e.g. "1.2E-3"; a lone "-" passes as an intentional blank. Numeric cells
            // skip this test.
            if (!doubleValueNullable.HasValue
              && !string.IsNullOrWhiteSpace(cellValue)
              && !cellValue.Equals("-")
              && !double.TryParse(cellValue, styles, culture, out doubleValue))
            {
              throw new InvalidOperationException("At least one value is invalid and can not be interpreted as a floating point number.");
            }

            etv = new ExcelTemplateValue
            {
              ExcelTemplateCellType = ExcelTemplateCellType.Value,
              ShowAsExponential = false,
              LcaRowId = row.Id,
              LcaColumnId = column.Id,
              Value = cellValue.Equals("-") ? string.Empty : cellValue,
              doubleValue = doubleValueNullable,
              LcaRowProgId = row.ProgId,
              LcaColumnProgId = column.ProgId
            };

            // The flag is cleared only by a non-empty value in column C; a dash or blank there
            // leaves it set.
            if (emptyColumn && oCell.ColumnIndex == dataColumn && !string.IsNullOrEmpty(etv.Value))
            {
              emptyColumn = false;
            }
          }

          excelTemplateValues.Add(etv);
        }
      }

      var numberOfVisibleColumns = 0;
      foreach (var column in lcaPoco.TableColumns)
      {
        // Every column is hidden first and shown again only by the rules below, so the previous
        // visibility is not kept.
        column.IsVisible = false;

        var columnId = column.Id;
        var etvs = excelTemplateValues.Where(etv => etv.LcaColumnId == columnId && etv.ExcelTemplateCellType == ExcelTemplateCellType.Value).ToList();
        // A column with records becomes visible on its first non-empty value; records that all
        // came from dashes keep it hidden.
        if (etvs.Any())
        {
          foreach (var etv in etvs)
          {
            if (etv != null && !string.IsNullOrEmpty(etv.Value))
            {
              column.IsVisible = true;
              numberOfVisibleColumns ++;
              break;
            }
          }
        }
        else
        {
          // With no records at all, a column is still shown when column C was empty throughout and
          // its Id is among those collected for A1, A2 and A3.
          if (emptyColumn && requiredColumnProgIds.Contains(columnId))
          {
            column.IsVisible = true;
            numberOfVisibleColumns++;
          }
        }
      }

      // More than 21 visible columns ends the import; by this point IsVisible has already been
      // rewritten for every column.
      if (numberOfVisibleColumns > 21)
      {
        throw new InvalidOperationException(string.Format("Please choose a maximum number of {0} columns and note the representation of the columns \"A1\", \"A2\" and \"A3\".", 21));
      }

      foreach (var table in lcaPoco.Tables)
      {
        foreach (var row in table.Rows)
        {
          // ReSharper disable once ImplicitlyCapturedClosure
          var etv = excelTemplateValues.Where(x => x.LcaRowId == row.Id && x.ExcelTemplateCellType == ExcelTemplateCellType.ShowAsExponential).FirstOrDefault();
          // A row without a flag record, or whose flag text was not "X", turns its exponent
          // display off.
          row.ShowExponential = etv != null && etv.ShowAsExponential;
        }
      }

      foreach (var table in lcaPoco.Tables)
      {
        foreach (var oLcaValue in table.Values)
        {
          oLcaValue.Value = null;

          // ReSharper disable once ImplicitlyCapturedClosure
          var etv = excelTemplateValues.Where(x => x.LcaRowProgId == oLcaValue.RowProgId && x.LcaColumnProgId == oLcaValue.ColumnProgId && x.ExcelTemplateCellType == ExcelTemplateCellType.Value).FirstOrDefault();
          if (etv != null)
          {
            // Cells read as numbers carry the double directly; text cells, which include every
            // cell of a converted .xlsx file, are parsed again with the same styles and culture.
            if (etv.doubleValue.HasValue)
            {
              oLcaValue.Value = etv.doubleValue.Value;
            }
            else
            {
              double doubleValue;
              if (!string.IsNullOrEmpty(etv.Value) && double.TryParse(etv.Value, styles, culture, out doubleValue))
              {
                oLcaValue.Value = doubleValue;
              }
            }
          }

        }
      }

      // Set only once all passes have finished; an exception above leaves it unchanged.
      lcaPoco.LastChangedDate = DateTime.Now;
    }

    /// <summary>
    /// Copies the stream to a temporary file, reads the first sheet the provider lists into a
    /// DataTable, then rebuilds that table as an .xls stream; returns null on null input, which the
    /// caller turns into an error.
    /// </summary>
    private static Stream ConvertXLSXWorksheetToXLSWorksheet(Stream excelFileStream, string sheetName)
    {
      if (excelFileStream == null || sheetName == null)
      {
        return null;
      }

      var path = Path.GetTempFileName();
      var dataTable = new DataTable { Locale = CultureInfo.CurrentCulture };
      try
      {
        // The data is copied in 256-byte chunks, and both streams are closed before the provider
        // opens the file by path.
        var tempFileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
        var buffer = new byte[256];
        var bytesRead = excelFileStream.Read(buffer, 0, 256);
        while (bytesRead > 0)
        {
          tempFileStream.Write(buffer, 0, bytesRead);
          bytesRead = excelFileStream.Read(buffer, 0, 256);
        }
        excelFileStream.Close();
        tempFileStream.Close();

        // The ACE provider takes the first sheet row as column names by default, so the header
        // stays out of the DataTable rows and comes back as row 0 when the table is rendered.
        using (var oleDbConnection = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0; Extended Properties=Excel 12.0;Data Source=" + path + ";Extended Properties=Excel 12.0;"))
        {
          oleDbConnection.Open();
          // The first table name from the schema, such as "Sheet1$", loses its last character and
          // gets "$" back inside the brackets of the SELECT.
          var sheetInOldExcelDoc = oleDbConnection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, null).Rows[0]["TABLE_NAME"].ToString();
          var intPos = sheetInOldExcelDoc.Length;
          intPos--;
          sheetInOldExcelDoc = sheetInOldExcelDoc.Remove(intPos);
          var queryString = string.Format(CultureInfo.InvariantCulture, "SELECT * FROM [{0}$]", sheetInOldExcelDoc);
          var dataAdapter = new System.Data.OleDb.OleDbDataAdapter(queryString, oleDbConnection);
          dataAdapter.Fill(dataTable);
        }
      }
      finally
      {
        // Clean up the file
        File.Delete(path);
      }

      return RenderDataTableToExcel(dataTable);
    }

    /// <summary>
    /// Writes the table as a new one-sheet workbook: column names in row 0, each DataRow from row 1
    /// on, every cell stored as the text of its value; returns null for a null table.
    /// </summary>
    private static Stream RenderDataTableToExcel(DataTable sourceTable)
    {
      if (sourceTable == null)
      {
        return null;
      }

      var workbook = new HSSFWorkbook();
      var ms = new MemoryStream();
      var sheet = (HSSFSheet)workbook.CreateSheet("Sheet1");
      var headerRow = (HSSFRow)sheet.CreateRow(0);

      // handling header.
      foreach (DataColumn column in sourceTable.Columns)
      {
        headerRow.CreateCell(column.Ordinal).SetCellValue(column.ColumnName);
      }

      // handling value.
      var rowIndex = 1;

      foreach (DataRow row in sourceTable.Rows)
      {
        var dataRow = (HSSFRow)sheet.CreateRow(rowIndex);

        foreach (DataColumn column in sourceTable.Columns)
        {
          // Every cell becomes text, with empty text for DBNull, so the importer's numeric-cell
          // branch never sees converted data and its blank check drops those cells.
          dataRow.CreateCell(column.Ordinal).SetCellValue(row[column].ToString());
        }

        rowIndex++;
      }

      workbook.Write(ms);
      ms.Flush();
      // The stream is rewound so the POIFSFileSystem constructor reads the workbook from its first
      // byte.
      ms.Position = 0;

      return ms;
    }

    /// <summary>
    /// One record per non-blank cell: flag records use LcaRowId and ShowAsExponential, while value
    /// records carry the Id pair used for visibility and the ProgId pair used to fill table values.
    /// </summary>
    private class ExcelTemplateValue
    {
      /// <summary>
      /// Tells flag records apart from value records, since both share the same collection and each
      /// later pass filters on this.
      /// </summary>
      public ExcelTemplateCellType ExcelTemplateCellType { get; set; }
      public int LcaRowId { get; set; }
      public int LcaColumnId { get; set; }
      public string Value { get; set; }
      /// <summary>
      /// Set only for cells read as numbers; null for text cells, whose Value must be parsed again.
      /// </summary>
      public double? doubleValue { get; set; }
      public bool ShowAsExponential { get; set; }
      public int LcaRowProgId { get; set; }
      public int LcaColumnProgId { get; set; }
    }

    /// <summary>
    /// Value marks cells from column C onward; ShowAsExponential marks the per-row flag cell in
    /// column B.
    /// </summary>
    private enum ExcelTemplateCellType
    {
      Value,
      ShowAsExponential
    }

    // ReSharper disable once UnusedMember.Local
    private enum LcaRowEnumeration
    {
      /// <summary>
      /// Members after None take the values 1 to 25 implicitly, each with a Description string.
      /// </summary>
      None,

      [System.ComponentModel.Description("EnumerationLcaRowGWPDescription")]
      GWP,

      [System.ComponentModel.Description("EnumerationLcaRowODPDescription")]
      ODP,

      [System.ComponentModel.Description("EnumerationLcaRowAPDescription")]
      AP,

      [System.ComponentModel.Description("EnumerationLcaRowEPDescription")]
      EP,

      [System.ComponentModel.Description("EnumerationLcaRowPOCPDescription")]
      POCP,

      [System.ComponentModel.Description("EnumerationLcaRowADPEDescription")]
      ADPE,

      [System.ComponentModel.Description("EnumerationLcaRowADPFDescription")]
      ADPF,

      [System.ComponentModel.Description("EnumerationLcaRowPEREDescription")]
      PERE,

      [System.ComponentModel.Description("EnumerationLcaRowPERMDescription")]
      PERM,

      [System.ComponentModel.Description("EnumerationLcaRowPERTDescription")]
      PERT,

      [System.ComponentModel.Description("EnumerationLcaRowPENREDescription")]
      PENRE,

      [System.ComponentModel.Description("EnumerationLcaRowPENRMDescription")]
      PENRM,

      [System.ComponentModel.Description("EnumerationLcaRowPENRTDescription")]
      PENRT,

      [System.ComponentModel.Description("EnumerationLcaRowSMDescription")]
      SM,

      [System.ComponentModel.Description("EnumerationLcaRowRSFDescription")]
      RSF,

      [System.ComponentModel.Description("EnumerationLcaRowNRSFDescription")]
      NRSF,

      [System.ComponentModel.Description("EnumerationLcaRowFWDescription")]
      FW,

      [System.ComponentModel.Description("EnumerationLcaRowHWDDescription")]
      HWD,

      [System.ComponentModel.Description("EnumerationLcaRowNHWDDescription")]
      NHWD,

      [System.ComponentModel.Description("EnumerationLcaRowRWDDescription")]
      RWD,

      [System.ComponentModel.Description("EnumerationLcaRowCRUDescription")]
      CRU,

      [System.ComponentModel.Description("EnumerationLcaRowMFRDescription")]
      MFR,

      [System.ComponentModel.Description("EnumerationLcaRowMERDescription")]
      MER,

      [System.ComponentModel.Description("EnumerationLcaRowEE1Description")]
      EE1,

      [System.ComponentModel.Description("EnumerationLcaRowEE2Description")]
      EE2
    }

    private enum LcaColumnEnumeration
    {
      /// <summary>
      /// Values are explicit and not in declaration order, e.g. B11 = 31 follows B1 = 6; here only
      /// the member count and the values of A1 to A3 are used.
      /// </summary>
      None = 0,

      [System.ComponentModel.Description("EnumerationLcaColumnA1Description")]
      A1 = 1,

      [System.ComponentModel.Description("EnumerationLcaColumnA2Description")]
      A2 = 2,

      [System.ComponentModel.Description("EnumerationLcaColumnA3Description")]
      A3 = 3,

      [System.ComponentModel.Description("EnumerationLcaColumnA4Description")]
      A4 = 4,

      [System.ComponentModel.Description("EnumerationLcaColumnA5Description")]
      A5 = 5,

      [System.ComponentModel.Description("EnumerationLcaColumnB1Description")]
      B1 = 6,
      [System.ComponentModel.Description("EnumerationLcaColumnB1_1Description")]
      B11 = 31,
      [System.ComponentModel.Description("EnumerationLcaColumnB1_2Description")]
      B12 = 32,
      [System.ComponentModel.Description("EnumerationLcaColumnB1_3Description")]
      B13 = 33,

      [System.ComponentModel.Description("EnumerationLcaColumnB2Description")]
      B2 = 7,
      [System.ComponentModel.Description("EnumerationLcaColumnB2_1Description")]
      B21 = 34,
      [System.ComponentModel.Description("EnumerationLcaColumnB2_2Description")]
      B22 = 35,
      [System.ComponentModel.Description("EnumerationLcaColumnB2_3Description")]
      B23 = 36,

      [System.ComponentModel.Description("EnumerationLcaColumnB3Description")]
      B3 = 8,
      [System.ComponentModel.Description("EnumerationLcaColumnB3_1Description")]
      B31 = 37,
      [System.ComponentModel.Description("EnumerationLcaColumnB3_2Description")]
      B32 = 38,
      [System.ComponentModel.Description("EnumerationLcaColumnB3_3Description")]
      B33 = 39,

      [System.ComponentModel.Description("EnumerationLcaColumnB4Description")]
      B4 = 9,
      [System.ComponentModel.Description("EnumerationLcaColumnB4_1Description")]
      B41 = 40,
      [System.ComponentModel.Description("EnumerationLcaColumnB4_2Description")]
      B42 = 41,
      [System.ComponentModel.Description("EnumerationLcaColumnB4_3Description")]
      B43 = 42,

      [System.ComponentModel.Description("EnumerationLcaColumnB5Description")]
      B5 = 10,
      [System.ComponentModel.Description("EnumerationLcaColumnB5_1Description")]
      B51 = 43,
      [System.ComponentModel.Description("EnumerationLcaColumnB5_2Description")]
      B52 = 44,
      [System.ComponentModel.Description("EnumerationLcaColumnB5_3Description")]
      B53 = 45,

      [System.ComponentModel.Description("EnumerationLcaColumnB6Description")]
      B6 = 11,
      [System.ComponentModel.Description("EnumerationLcaColumnB6_1Description")]
      B61 = 46,
      [System.ComponentModel.Description("EnumerationLcaColumnB6_2Description")]
      B62 = 47,
      [System.ComponentModel.Description("EnumerationLcaColumnB6_3Description")]
      B63 = 48,

      [System.ComponentModel.Description("EnumerationLcaColumnB7Description")]
      B7 = 12,
      [System.ComponentModel.Description("EnumerationLcaColumnB7_1Description")]
      B71 = 49,
      [System.ComponentModel.Description("EnumerationLcaColumnB7_2Description")]
      B72 = 50,
      [System.ComponentModel.Description("EnumerationLcaColumnB7_3Description")]
      B73 = 51,

      [System.ComponentModel.Description("EnumerationLcaColumnC1Description")]
      C1 = 13,

      [System.ComponentModel.Description("EnumerationLcaColumnC2Description")]
      C2 = 14,
      [System.ComponentModel.Description("EnumerationLcaColumnC2_1Description")]
      C21 = 28,
      [System.ComponentModel.Description("EnumerationLcaColumnC2_2Description")]
      C22 = 29,
      [System.ComponentModel.Description("EnumerationLcaColumnC2_3Description")]
      C23 = 30,

      [System.ComponentModel.Description("EnumerationLcaColumnC3Description")]
      C3 = 15,
      [System.ComponentModel.Description("EnumerationLcaColumnC3_1Description")]
      C31 = 16,
      [System.ComponentModel.Description("EnumerationLcaColumnC3_2Description")]
      C32 = 17,
      [System.ComponentModel.Description("EnumerationLcaColumnC3_3Description")]
      C33 = 18,

      [System.ComponentModel.Description("EnumerationLcaColumnC4Description")]
      C4 = 19,
      [System.ComponentModel.Description("EnumerationLcaColumnC4_1Description")]
      C41 = 20,
      [System.ComponentModel.Description("EnumerationLcaColumnC4_2Description")]
      C42 = 21,
      [System.ComponentModel.Description("EnumerationLcaColumnC4_3Description")]
      C43 = 22,

      [System.ComponentModel.Description("EnumerationLcaColumnDDescription")]
      D = 23,
      [System.ComponentModel.Description("EnumerationLcaColumnD_1Description")]
      D1 = 24,
      [System.ComponentModel.Description("EnumerationLcaColumnD_2Description")]
      D2 = 25,
      [System.ComponentModel.Description("EnumerationLcaColumnD_3Description")]
      D3 = 26,

      [System.ComponentModel.Description("EnumerationLcaColumnA1_A3Description")]
      A1A3 = 27
    }
  }
}
