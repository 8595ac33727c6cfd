/*
 * Adapts a StandardTablePoco for editing: each setter writes through to the data, notifies the
 * change and raises DocumentUpdateRequired, and Rows lazily mirrors the data rows as
 * StandardRowWrapper objects. Row events and collection changes reach DocumentUpdateRequired
 * through weak subscriptions, gated by EnableUpdateEvent; row edits keep the data list and the
 * collection in step and renumber OrderKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using VeldaZo;

namespace Lie.Client.Domain {
	public class StandardTableWrapper : Talsara.Wpf.DataWrapper<StandardTablePoco> {

		#region Fields

		//Event.
		private EventHandler documentUpdateRequired;

		//UI.
		private ObservableCollection<StandardRowWrapper> rows;

		#endregion

		#region Constructor, Release

		public StandardTableWrapper()
			: this(new StandardTablePoco()) {
		}

		public StandardTableWrapper(StandardTablePoco data)
			: base(data) {
				EnableUpdateEvent = true;
		}

		#endregion

		#region Properties

		private bool EnableUpdateEvent { get; set; }

		#endregion

		#region Events 

		/// <summary>
		/// Gibt ein Event beim Aktualisieren des Dokuments zurück.
		/// </summary>
		public event EventHandler DocumentUpdateRequired {
			add {
				// Adding a delegate already in the invocation list is ignored, so that delegate is
				// called once per update.
				if ((documentUpdateRequired == null) || // Empfänger darf noch keine Liste haben.
                    ((from @delegate in documentUpdateRequired.GetInvocationList() // andernfalls wird geprüft, ob der Empfänger schon registriert wurde.
                      where @delegate == value
                      select @delegate).ToArray().Length == 0)) {
					documentUpdateRequired += value;
				}
			}
			remove {
				documentUpdateRequired -= value;
			}
		}

		#endregion

		#region Properties

		public bool IsRequired {
			get {
				return Data.IsRequired;
			}
		}

		public bool IsVisible {
			get {
				return Data.IsVisible;
			}
			set {
				// Assigning the current value returns early, so no change notification or document
				// update fires; the other setters follow the same rule.
				if (this.Data.IsVisible == value) {
					return;
				}
				this.Data.IsVisible = value;
				this.OnPropertyChanged(() => IsVisible);
				OnDocumentUpdateRequired();
			}
		}

		public string PostText {
			get { 
				return Data.PostText;
			}
			set {
				if (this.Data.PostText == value) {
					return;
				}
				Data.PostText = value;
				this.OnPropertyChanged(() => PostText);
				OnDocumentUpdateRequired();
			}
		}

		public string PreText {
			get { 
				return Data.PreText;
			}
			set {
				if (this.Data.PreText == value) {
					return;
				}
				Data.PreText = value;
				this.OnPropertyChanged(() => PreText);
				OnDocumentUpdateRequired();
			}
		}

		public ObservableCollection<StandardRowWrapper> Rows {
			get {
				if (this.rows == null) {
					// Built once, ordered by OrderKey, with each wrapper's own update event
					// forwarded.
					rows = new ObservableCollection<StandardRowWrapper>(from r in Data.Rows
							   orderby r.OrderKey
							   select new StandardRowWrapper(r));
					foreach (var standardRowWrapper in rows) {
						System.Windows.WeakEventManager<StandardRowWrapper, EventArgs>.AddHandler(standardRowWrapper, "DocumentUpdateRequired", FireDocumentUpdateRequired);
					}
					// The collection's own changes (add, remove, move) also trigger a document
					// update unless EnableUpdateEvent is off.
					System.Windows.WeakEventManager<ObservableCollection<StandardRowWrapper>, System.Collections.Specialized.NotifyCollectionChangedEventArgs>.AddHandler(rows, "CollectionChanged", FireDocumentUpdateRequired);
				}
				return this.rows;
			}
		}

		public bool ShowBorder {
			get {
				return Data.ShowBorder;
			}
			set {
				if (Data.ShowBorder == value) {
					return;
				}
				this.Data.ShowBorder = value;
				this.OnPropertyChanged(() => ShowBorder);
				OnDocumentUpdateRequired();
			}
		}

		public string Title {
			get {
				return Data.Title;
			}
			set {
				if (Data.Title == value) {
					return;
				}
				this.Data.Title = value;
				this.OnPropertyChanged(() => Title);
				OnDocumentUpdateRequired();
			}
		}

		#endregion

		#region Methods

		public void AddNewRow() {
			// Next OrderKey is the highest existing key plus one (keys 0, 1, 2 give 3). Uses the
			// rows field, so Rows must have been read first.
			var newStandardRow = new StandardRowPoco() { RowType = VeldaZo.Enums.RowType.FreeRow, IsVisible = true, ValueType = VeldaZo.Enums.ValueType.String, OrderKey = (from it in Data.Rows.DefaultIfEmpty(new StandardRowPoco()) select it.OrderKey).Max() + 1 };
			Data.Rows.Add(newStandardRow);
			var row = new StandardRowWrapper(newStandardRow);
			System.Windows.WeakEventManager<StandardRowWrapper, EventArgs>.AddHandler(row, "DocumentUpdateRequired", FireDocumentUpdateRequired);
			rows.Add(row);
			UpdateOrderKeys();
			OnDocumentUpdateRequired();
		}

		public void Remove(StandardRowWrapper row) {
			if (row == null) {
				return;
			}
			// Rows whose wrapper disallows removal throw instead of being kept.
			if (!row.CanBeRemoved) {
				throw new InvalidOperationException("Nur FreeRows können entfernt werden!");
			}

			var data = row.Data;
			// The data row is taken out even if the wrapper is not in the collection; in that case
			// nothing else happens.
			if (Data.Rows.Contains(data)) {
				Data.Rows.Remove(data);
			}

			if (!rows.Contains(row)) {
				return;
			}

			System.Windows.WeakEventManager<StandardRowWrapper, EventArgs>.RemoveHandler(row, "DocumentUpdateRequired", FireDocumentUpdateRequired);

			// No explicit update call here: the CollectionChanged subscription from Rows raises
			// it.
			rows.Remove(row);
			UpdateOrderKeys();
		}

		public void MoveRowUp(StandardRowWrapper row) {
			var index = rows.IndexOf(row);
			// An index of -1 (row not in the collection) or 0 (already first) leaves everything
			// unchanged.
			if (index <= 0) {
				return;
			}
			// Forwarding is switched off so the Move's collection change does not raise a second
			// update; one is raised explicitly after renumbering.
			EnableUpdateEvent = false;
			rows.Move(index, index - 1);
			EnableUpdateEvent = true;
			UpdateOrderKeys();
			OnDocumentUpdateRequired();
		}

		public void MoveRowDown(StandardRowWrapper row) {
			var index = rows.IndexOf(row);
			// With three rows, index 2 is last (Count - 1 = 2), so moving it down is ignored, as
			// is a row not found.
			if (index < 0 || index >= rows.Count - 1) {
				return;
			}
			EnableUpdateEvent = false;
			rows.Move(index, index + 1);
			EnableUpdateEvent = true;
			UpdateOrderKeys();
			OnDocumentUpdateRequired();
		}

		private void FireDocumentUpdateRequired(object sender, EventArgs e) {
			if (EnableUpdateEvent) {
				OnDocumentUpdateRequired();
			}
		}

		/// <summary>
		/// Fired das DocumentUpdateRequired-Event.
		/// </summary>
		private void OnDocumentUpdateRequired() {
			if (documentUpdateRequired != null) {
				documentUpdateRequired(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Renumbers OrderKey from 0 in collection order, keeping stored keys contiguous and
		/// matching the displayed order.
		/// </summary>
		private void UpdateOrderKeys() {
			if (rows == null) {
				return;
			}
			var key = 0;
			foreach (var r in rows) {
				r.OrderKey = key++;
			}
		}

		#endregion
	}
}
