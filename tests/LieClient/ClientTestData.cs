using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Resources;
using Talsara.Localization;
using VeldaZo;
using VeldaZo.Enums;

namespace Lie.Tests.LieClient
{
    /// <summary>
    /// LCA data shaped like a document's (25 indicator rows in three tables, the 51 columns) and
    /// the switch of the localized strings to Lie.Client's resources.
    /// </summary>
    internal static class ClientTestData
    {
        public static LcaPoco NewLca()
        {
            var lca = new LcaPoco { Name = "Declared unit", Value = "1", Unit = "m3", Type = BookmarkType.LCA, LastChangedDate = new DateTime(2020, 1, 1) };
            var columns = Enum.GetValues(typeof(LcaColumn)).Cast<int>().Where(v => v != 0).ToArray();
            for (var k = 0; k < columns.Length; k++)
            {
                lca.TableColumns.Add(new LcaColumnDefinitionPoco { Id = 1000 + k, ProgId = columns[k], Name = ((LcaColumn)columns[k]).ToString(), ColumnOrderKey = k, IsVisible = k < 3 });
            }
            var tableTypes = new[] { LcaTableType.EnvironmentalImpact, LcaTableType.ResourceUse, LcaTableType.OutputFlowsAndWasteCategories };
            for (var i = 1; i <= 25; i++)
            {
                var tableType = tableTypes[i <= 7 ? 0 : i <= 17 ? 1 : 2];
                var table = lca.Tables.SingleOrDefault(t => t.TableType == tableType);
                if (table == null)
                {
                    lca.Tables.Add(table = new LcaTablePoco { TableType = tableType });
                }
                var row = new LcaRowDefinitionPoco { Id = 100 + i, ProgId = i, RowType = (LcaRowType)i, UnitCode = "kg" };
                table.Rows.Add(row);
                foreach (var column in lca.TableColumns)
                {
                    table.Values.Add(new LcaValuePoco { RowProgId = i, ColumnProgId = column.ProgId, Value = 7 });
                }
            }
            return lca;
        }

        public static double? ValueOf(LcaPoco lca, int rowProgId, LcaColumn column)
        {
            return lca.Tables.SelectMany(t => t.Values).Single(v => v.RowProgId == rowProgId && v.ColumnProgId == (int)column).Value;
        }

        /// <summary>
        /// The resource managers are cached per assembly, so the cache is emptied before another
        /// assembly's strings are looked up.
        /// </summary>
        public static void UseResourcesOf(string assemblyName, string dictionaryName)
        {
            Managers.Clear();
            LocalizationHelper.AssemblyName = assemblyName;
            LocalizationHelper.DictionaryName = dictionaryName;
        }

        /// <summary>
        /// Under Mono the helper cannot list Lie.Client's types (most need PresentationFramework),
        /// so its resource manager is put into the cache directly.
        /// </summary>
        public static void UseClientResources()
        {
            UseResourcesOf("Lie.Client", "Lie.Client.Resources");
            Managers["DEFAULT_ASSEMBLY"] = new ResourceManager("Lie.Client.Resources", typeof(Lie.Client.Domain.LcaWrapper).Assembly);
            LocalizationHelper.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
        }

        private static IDictionary Managers => (IDictionary)typeof(LocalizationHelper).GetField("_managers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
    }
}
