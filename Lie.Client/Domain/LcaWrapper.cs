/*
 * Wraps an LCA record for the UI: it exposes three LCA tables and their shared column settings as
 * child wrappers built on first read, keeps a bindable list of comments, and handles conflicts
 * against a server copy. Each child wrapper forwards its DocumentUpdateRequired event through a
 * weak handler into this wrapper's own document-update notification. CheckForConflicts stores the
 * server copy in ConflictedData, and AdoptServerVersion or DiscardChanges then resolves it; both
 * read ConflictedData, so a conflict must be recorded first. Dispose detaches the child handlers
 * and the static localization subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Talsara;
using Talsara.EventArgs;
using Talsara.Localization;
using Talsara.Serialization;
using Talsara.UI.Commands;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Tools;
using Lie.Client.Domain.Base;
using Lie.Client.OnlineServices;
using Lie.Client.ViewModels;

namespace Lie.Client.Domain
{
	public class LcaWrapper : DocumentNotifyingDataWrapper<LcaPoco>, ICheckForConflicts<LcaPoco>, IDisposable
	{
		/// <summary>
		/// Static, so one lock is shared by every LcaWrapper instance; it guards only the lazy
		/// creation of the child wrappers.
		/// </summary>
		private static readonly object _lockObject = new object();
		/// <summary>
		/// Server copy recorded by CheckForConflicts; null when there is no conflict.
		/// </summary>
		private LcaPoco conflictedData;
		private LcaColumnSettings lcaTableColumnSettings;
		private LcaTableWrapper lcaTableEnvironmentalImpact;
		private LcaTableWrapper lcaTableOutputFlowsAndWasteCategories;
		private LcaTableWrapper lcaTableResourceUse;
		private string commentForAdding;
		private ICommand addCommentCommand;

		public LcaWrapper(LcaPoco data, bool isServerVersion = false) : base(data)
		{
			this.CommentsForLca = new ObservableCollection<CommentPoco>();
			this.IsServerVersion = isServerVersion;
			// Copies the comments already on the data into the bindable collection.
			this.RebuildCommentsCollection();
			// This is a static event, so the handler keeps this wrapper reachable until Dispose
			// removes it.
			LocalizationHelper.LocalizationChanged += this.LocalizationHelperOnLocalizationChanged;
		}

		/// <summary>
		/// Set only by the constructor; server copies built by ConflictedDataAsViewModel pass true,
		/// which hides the add-comment dialog.
		/// </summary>
		private bool IsServerVersion { get; set; }

		public LcaPoco ConflictedData
		{
			get { return this.conflictedData; }
			set
			{
				if (this.conflictedData == value) return;
				this.conflictedData = value;
				this.OnPropertyChanged(() => this.ConflictedData);
				// ShowAddCommentDialog depends on ConflictedData, so its binding must refresh too.
				this.OnPropertyChanged(() => this.ShowAddCommentDialog);
			}
		}

		public LcaWrapper ConflictedDataAsViewModel
		{
			// A new wrapper is built on every read, so each access subscribes another handler to
			// the localization event; with no conflict there is none.
			get { return this.ConflictedData == null ? null : new LcaWrapper(this.ConflictedData, isServerVersion: true); }
		}

		public bool IsConflicted { get; set; }

		public LcaColumnSettings LcaTableColumnSettings
		{
			get
			{
				// Double-checked creation: the outer test skips the lock once the object is built,
				// and the inner test stops a thread that waited on the lock from building a second
				// instance.
				if (this.lcaTableColumnSettings == null)
				{
					lock (_lockObject)
					{
						if (this.lcaTableColumnSettings == null)
						{
							this.lcaTableColumnSettings = new LcaColumnSettings(this.Data);
							// A weak handler, so the child does not keep this wrapper alive;
							// InvalidateLcaTableColumnSettings removes it.
							WeakEventManager<LcaColumnSettings, EventArgs>.AddHandler(this.lcaTableColumnSettings, "DocumentUpdateRequired", this.OnDocumentUpdateRequired);
						}
					}
				}
				return this.lcaTableColumnSettings;
			}
		}

		public LcaTableWrapper LcaTableEnvironmentalImpact
		{
			get
			{
				if (this.lcaTableEnvironmentalImpact == null)
				{
					lock (_lockObject)
					{
						if (this.lcaTableEnvironmentalImpact == null)
						{
							// Reading LcaTableColumnSettings here builds the column settings first
							// if needed, taking the same lock again, which a C# lock allows on the
							// same thread, so the table gets the current ColumnCount.
							// SingleOrDefault yields null when no table has this type and throws
							// when more than one does.
							this.lcaTableEnvironmentalImpact = new LcaTableWrapper(this.Data.Tables.SingleOrDefault(t => t.TableType == LcaTableType.EnvironmentalImpact), this.LcaTableColumnSettings.ColumnCount);
							WeakEventManager<LcaTableWrapper, EventArgs>.AddHandler(this.lcaTableEnvironmentalImpact, "DocumentUpdateRequired", this.OnDocumentUpdateRequired);
						}
					}
				}
				return this.lcaTableEnvironmentalImpact;
			}
		}

		public LcaTableWrapper LcaTableOutputFlowsAndWasteCategories
		{
			get
			{
				if (this.lcaTableOutputFlowsAndWasteCategories == null)
				{
					lock (_lockObject)
					{
						if (this.lcaTableOutputFlowsAndWasteCategories == null)
						{
							// Same pattern as the environmental-impact table, selecting the
							// OutputFlowsAndWasteCategories table.
							this.lcaTableOutputFlowsAndWasteCategories = new LcaTableWrapper(this.Data.Tables.SingleOrDefault(t => t.TableType == LcaTableType.OutputFlowsAndWasteCategories), this.LcaTableColumnSettings.ColumnCount);
							WeakEventManager<LcaTableWrapper, EventArgs>.AddHandler(this.lcaTableOutputFlowsAndWasteCategories, "DocumentUpdateRequired", this.OnDocumentUpdateRequired);
						}
					}
				}
				return this.lcaTableOutputFlowsAndWasteCategories;
			}
		}

		public LcaTableWrapper LcaTableResourceUse
		{
			get
			{
				if (this.lcaTableResourceUse == null)
				{
					lock (_lockObject)
					{
						if (this.lcaTableResourceUse == null)
						{
							// Same pattern again, selecting the ResourceUse table.
							this.lcaTableResourceUse = new LcaTableWrapper(this.Data.Tables.SingleOrDefault(t => t.TableType == LcaTableType.ResourceUse), this.LcaTableColumnSettings.ColumnCount);
							WeakEventManager<LcaTableWrapper, EventArgs>.AddHandler(this.lcaTableResourceUse, "DocumentUpdateRequired", this.OnDocumentUpdateRequired);
						}
					}
				}
				return this.lcaTableResourceUse;
			}
		}

		public string CommentsHeader
		{
			get
			{
				string tabName = LocalizationHelper.GetLocalizedString(() => Resources.LcaTableTabHeaderComments);
				int commentsCount = this.Data.CommentStack.Comments.Count;
				// With three comments the header reads the localized tab name followed by " (3)";
				// with none it is the tab name alone.
				if (commentsCount > 0)
				{
					tabName += string.Format(" ({0})", commentsCount);
				}
				return tabName;
			}
		}

		public bool ShowAddCommentDialog
		{
			get
			{
				// False for server copies, when no user is logged in (the user id is Guid.Empty),
				// and while a conflict is pending.
				return !this.IsServerVersion
					&& !Authentication.AuthenticatedUserId.Equals(Guid.Empty)
					&& this.ConflictedData == null;
			}
		}

		public string CommentForAdding
		{
			get { return this.commentForAdding; }
			set
			{
				if (this.commentForAdding == value) return;
				this.commentForAdding = value;
				this.OnPropertyChanged(() => this.CommentForAdding);
			}
		}

		public ICommand AddCommentCommand
		{
			get
			{
				// After disposal no command is handed out; otherwise one RelayCommand is built on
				// first read and reused, executable while Enabled is true.
				if (this.Disposed) return null;
				return this.addCommentCommand ?? (this.addCommentCommand = new RelayCommand(this.AddComment, () => this.Enabled));
			}
		}

		public ObservableCollection<CommentPoco> CommentsForLca { get; }

		public void AdoptServerVersion()
		{
			// Deep copies keep the local data from sharing table objects with the server copy.
			// Throws if ConflictedData is null.
			this.Data.Tables.Clear();
			this.Data.Tables.AddRange(
				this.ConflictedData.Tables.DeepCopy());

			this.Data.TableColumns.Clear();
			this.Data.TableColumns.AddRange(
				this.ConflictedData.TableColumns.DeepCopy());
			this.Data.LastChangedDate = this.ConflictedData.LastChangedDate;

			// Drops the cached child wrappers and their handlers so the next read of each table
			// property rebuilds it from the new tables; the notifications below make bindings
			// perform that read.
			this.InvalidateAllLcaTables();

			this.OnPropertyChanged(() => this.Data);

			this.OnPropertyChanged(() => this.LcaTableColumnSettings);
			this.OnPropertyChanged(() => this.LcaTableOutputFlowsAndWasteCategories);
			this.OnPropertyChanged(() => this.LcaTableEnvironmentalImpact);
			this.OnPropertyChanged(() => this.LcaTableResourceUse);

			// Marks the document as changed, since its contents were replaced.
			this.OnDocumentUpdateRequired();
		}

		public bool CheckForConflicts(LcaPoco conflictPoco)
		{
			// ConflictedData is assigned in both branches, which also refreshes
			// ShowAddCommentDialog.
			this.IsConflicted = ConflictVerificator.HasConflictsNonRecursive(this.Data, conflictPoco);
			if (this.IsConflicted)
			{
				this.ConflictedData = conflictPoco;
				return true;
			}
			this.ConflictedData = null;
			return false;
		}

		public void DiscardChanges()
		{
			// Takes only the server's timestamp and keeps the local tables; clearing
			// ConflictedData ends the conflict. Needs a recorded conflict, since ConflictedData is
			// read first.
			this.Data.LastChangedDate = this.ConflictedData.LastChangedDate;
			this.ConflictedData = null;
		}

		private void RebuildCommentsCollection()
		{
			// Clearing and refilling keeps the same collection instance, so bindings to
			// CommentsForLca stay attached.
			this.CommentsForLca.Clear();
			foreach (CommentPoco comment in this.Data.CommentStack.Comments)
			{
				this.CommentsForLca.Add(comment);
			}
		}

		private void AddComment()
		{
			// Null, empty or whitespace-only input adds nothing; otherwise the text is stored
			// trimmed, so "  ok " becomes "ok".
			if (string.IsNullOrWhiteSpace(this.CommentForAdding)) return;
			string text = this.CommentForAdding.Trim();
			Guid authorId = Authentication.AuthenticatedUserId;
			var authorName = MainViewModel.Instance.LoggedInFullname;

			this.Data.CommentStack.Comments.Add(new CommentPoco
			{
				AuthorId = authorId,
				AuthorName = authorName,
				Created = DateTime.UtcNow,
				Text = text
			});
			// Clearing the input through the property notifies the bound text box.
			this.CommentForAdding = null;

			this.RebuildCommentsCollection();

			this.OnPropertyChanged(() => this.CommentsForLca);
			// The header shows the comment count, which just grew by one.
			this.OnPropertyChanged(() => this.CommentsHeader);
		}

		public void Dispose()
		{
			this.Dispose(true);
		}

		private void OnDocumentUpdateRequired(object sender, EventArgs e)
		{
			this.OnDocumentUpdateRequired();
		}

		protected override void Dispose(bool disposeManaged)
		{
			// Repeat calls return here, so the handlers are removed only once.
			if (this.Disposed) return;
			// Detaches the weak handlers on the child wrappers and the localization subscription.
			this.InvalidateAllLcaTables();
			LocalizationHelper.LocalizationChanged -= this.LocalizationHelperOnLocalizationChanged;
			base.Dispose(disposeManaged);
		}

		private void InvalidateAllLcaTables()
		{
			// Only wrappers already built have a handler to remove, so unbuilt ones are skipped.
			if (this.lcaTableColumnSettings != null)
			{
				this.InvalidateLcaTableColumnSettings();
			}
			if (this.lcaTableEnvironmentalImpact != null)
			{
				this.InvalidateLcaTableEnvironmentalImpact();
			}
			if (this.lcaTableResourceUse != null)
			{
				this.InvalidateLcaTableResourceUse();
			}
			if (this.lcaTableOutputFlowsAndWasteCategories != null)
			{
				this.InvalidateLcaTableOutputFlowsAndWasteCategories();
			}
		}

		private void InvalidateLcaTableOutputFlowsAndWasteCategories()
		{
			WeakEventManager<LcaTableWrapper, EventArgs>.RemoveHandler(this.lcaTableOutputFlowsAndWasteCategories, "DocumentUpdateRequired", this.OnDocumentUpdateRequired);
			this.lcaTableOutputFlowsAndWasteCategories = null;
		}

		private void InvalidateLcaTableResourceUse()
		{
			WeakEventManager<LcaTableWrapper, EventArgs>.RemoveHandler(this.lcaTableResourceUse, "DocumentUpdateRequired", this.OnDocumentUpdateRequired);
			this.lcaTableResourceUse = null;
		}

		private void InvalidateLcaTableEnvironmentalImpact()
		{
			WeakEventManager<LcaTableWrapper, EventArgs>.RemoveHandler(this.lcaTableEnvironmentalImpact, "DocumentUpdateRequired", this.OnDocumentUpdateRequired);
			this.lcaTableEnvironmentalImpact = null;
		}

		private void InvalidateLcaTableColumnSettings()
		{
			WeakEventManager<LcaColumnSettings, EventArgs>.RemoveHandler(this.lcaTableColumnSettings, "DocumentUpdateRequired", this.OnDocumentUpdateRequired);
			this.lcaTableColumnSettings = null;
		}

		private void LocalizationHelperOnLocalizationChanged(object sender, ObjectEventArgs<System.Globalization.CultureInfo> objectEventArgs)
		{
			// The header text comes from localized resources, so it is read again when the culture
			// changes.
			this.OnPropertyChanged(() => this.CommentsHeader);
		}
	}
}
