/*
 * Wraps a table and exposes its rows as row wrappers, built once on first access from the table's
 * row definitions and their cells. Each row's document-update event is forwarded as an update of
 * the table itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VeldaZo;
using VeldaZo.Enums;
using Lie.Client.Domain.Base;

namespace Lie.Client.Domain
{
    public class LcaTableWrapper : DocumentNotifyingDataWrapper<LcaTablePoco>
    {
        /// <summary>
        /// Passed to LcaTablePoco.GetCells for every row when the row wrappers are built.
        /// </summary>
        private readonly int columnCount;
        private LcaTableRowWrapper[] rows;
        private readonly object lockObject = new object();

        public LcaTableWrapper(LcaTablePoco data, int columnCount) : base(data)
        {
            this.columnCount = columnCount;
        }

        public bool IsConflicted { get; set; }

        public IEnumerable<LcaTableRowWrapper> Rows
        {
            get
            {
                // The rows are built once, under a lock with a second null check, so concurrent
                // first reads create only one set of wrappers. When Data is null, the result is an
                // empty array, and it is kept.
                if (rows == null)
                {
                    lock (lockObject)
                    {
                        if (rows == null)
                        {
                            rows = Data == null
                                ? new LcaTableRowWrapper[0]
                                : Data.Rows.Select(
                                    r => new LcaTableRowWrapper(r, LcaTablePoco.GetCells(Data, r, columnCount)))
                                    .ToArray();
                            foreach (var it in rows)
                            {
                                // Subscribes weakly by event name, so the rows do not keep this
                                // wrapper alive. The name must match the row's event, or
                                // AddHandler throws.
                                WeakEventManager<LcaTableRowWrapper, System.EventArgs>.AddHandler(it, "DocumentUpdateRequired", FireDocumentUpdateRequired);
                            }
                        }
                    }
                }
                return rows;
            }
        }

        public LcaTableType TableType
        {
            get { return Data?.TableType ?? default(LcaTableType); }
        }

        private void FireDocumentUpdateRequired(object sender, System.EventArgs e)
        {
            OnDocumentUpdateRequired();
        }
    }
}
