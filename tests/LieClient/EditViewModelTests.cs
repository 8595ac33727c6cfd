/*
 * Tests the edit page's saving, its handling of upload answers, its conflict list and the status
 * change, against a real .epd file in a fresh temp folder for each test. The constructor saves a
 * document with language id 7, status InProcess and a one-line Word body, opens it and hands it to
 * the shared page. Dispose detaches it and deletes the folder. Server answers are passed straight
 * to OnEpdStored and OnStatusChanged. Requested catches the dialog a page command asks for,
 * running the command under SerialSynchronizationContext so the page's continuations run one at a
 * time.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Aspose.Words;
using Lie.Client.Domain;
using Lie.Client.ViewModels;
using Lie.Legacy;
using Talsara.UI;
using Talsara.UI.Events;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Objects;
using VeldaZo.Tools;
using Xunit;

namespace Lie.Tests.LieClient
{
    /// <summary>
    /// The edit page as the program joins it. Its service calls can't be made under Mono (the WCF
    /// binding can't be built), so the answers of the server are handed to the code that handles them.
    /// </summary>
    [Collection("LocalizationHelper")]
    public class EditViewModelTests : IDisposable
    {
        /// <summary>
        /// xunit creates a new instance for each test, so every test writes to its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        private readonly EditViewModel page = EditViewModel.Instance;

        public EditViewModelTests()
        {
            ClientTestData.UseClientResources();
            Directory.CreateDirectory(this.folder);
            var data = new EpdDocumentPoco { Epd2LanguageId = 7, ProductName = "Brick", Culture = "en-GB", Status = EpdStatus.InProcess, Lca = ClientTestData.NewLca() };
            var word = new Document();
            new DocumentBuilder(word).Writeln("Brick");
            new EpdDocumentContainer(data, word).Save(Path.Combine(this.folder, "brick.epd"));
            // The document is saved and reopened, not set directly, so the page's Document has a
            // FileName that SaveCommand writes back to.
            this.page.Document = EpdDocument.Open(Path.Combine(this.folder, "brick.epd"));
        }

        public void Dispose()
        {
            this.page.Document = null;
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void SavingWritesTheChangedDocumentAndSavingUnderAnotherNameKeepsTheSameData()
        {
            // Changing a bound property marks the page's dirty item, which is what lets saving go
            // ahead.
            this.page.ProductName = "Clinker brick";
            Assert.True(this.page.MaybeDirtyItem.IsDirty);
            Assert.True(this.page.CanSaveDirtyItem());

            this.page.SaveCommand.Execute(null);
            // SaveCommand finishes asynchronously; waiting up to 10 s for IsDirty to clear lets
            // the save end before the file is read back.
            SpinWait.SpinUntil(() => !this.page.MaybeDirtyItem.IsDirty, TimeSpan.FromSeconds(10));
            Assert.Equal("Clinker brick", EpdDocument.Open(Path.Combine(this.folder, "brick.epd")).Data.ProductName);

            // Save with a path writes a copy and, as the last assertion shows, moves the
            // document's FileName to that path.
            this.page.Save(Path.Combine(this.folder, "copy.epd")).Wait();
            var copy = EpdDocument.Open(Path.Combine(this.folder, "copy.epd"));
            Assert.Equal("Clinker brick", copy.Data.ProductName);
            Assert.Equal(7, copy.Data.Epd2LanguageId);
            // The first LCA value is compared with the page's own, so the check holds whatever
            // NewLca puts there.
            Assert.Equal(this.page.Document.Data.Lca.Tables[0].Values[0].Value, copy.Data.Lca.Tables[0].Values[0].Value);
            Assert.Equal(Path.Combine(this.folder, "copy.epd"), this.page.Document.FileName);
        }

        [Fact]
        public void EachAnswerToAnUploadLeadsToItsStateAndMessageAndOnlyAConflictAsksForTheServersCopy()
        {
            // OnEpdStored returns true only for the answer that asks for the server's copy; each
            // result type also sets UploadState and Message.
            Assert.False(this.page.OnEpdStored(new EpdStoreResult { Result = EpdResultType.Succeeded }));
            Assert.Equal(UploadEpdStateEnum.Done, this.page.UploadState);
            Assert.Equal("The EPD has been uploaded.", this.page.Message);

            Assert.False(this.page.OnEpdStored(new EpdStoreResult { Result = EpdResultType.NoChanges }));
            Assert.Equal(UploadEpdStateEnum.Done, this.page.UploadState);
            Assert.Equal("The EPD on the server is already up to date; there were no changes to upload.", this.page.Message);

            Assert.True(this.page.OnEpdStored(new EpdStoreResult { Result = EpdResultType.Conflicted }));
            Assert.Equal(UploadEpdStateEnum.Conflicts, this.page.UploadState);
            Assert.StartsWith("The EPD has been changed on the server", this.page.Message);

            Assert.False(this.page.OnEpdStored(new EpdStoreResult { Result = EpdResultType.LockedByAnotherUser }));
            Assert.Equal(UploadEpdStateEnum.Failed, this.page.UploadState);
            Assert.Equal("The EPD is currently locked by another user and cannot be uploaded.", this.page.Message);

            // For InvalidData the server's ResultText becomes the message itself.
            Assert.False(this.page.OnEpdStored(new EpdStoreResult { Result = EpdResultType.InvalidData, ResultText = "The EPD file can't be read." }));
            Assert.Equal(UploadEpdStateEnum.Failed, this.page.UploadState);
            Assert.Equal("The EPD file can't be read.", this.page.Message);
        }

        [Fact]
        public void ConflictsAreVisitedInTurnAndEachAdoptedOrKeptPartLeavesTheList()
        {
            // TabIndexLcaTable is static; setting it lets the test see the page switch to that tab
            // when it shows a conflict.
            EditViewModel.TabIndexLcaTable = 6;
            LcaWrapper first = ConflictedLca(), second = ConflictedLca();
            this.page.Conflicts.Add(first);
            this.page.Conflicts.Add(second);
            this.page.CurrentConflict = first;

            // Next moves from the first conflict to the second and then wraps round to the first,
            // so the list is cycled, not stopped at its end.
            this.page.ShowNextConflictCommand.Execute(null);
            Assert.Same(second, this.page.CurrentConflict);
            Assert.Equal(6, this.page.SelectedTabIndex);
            this.page.ShowNextConflictCommand.Execute(null);
            Assert.Same(first, this.page.CurrentConflict);

            // Adopting takes the server's 42 into the current conflict, drops it from the list and
            // moves on to the one left.
            this.page.AdoptServerVersionCommand.Execute(null);
            Assert.Equal(42, first.Data.Tables[0].Values[0].Value);
            Assert.Same(second, this.page.CurrentConflict);
            Assert.Single(this.page.Conflicts);

            // DiscardChanges takes the conflict as its parameter and keeps the local 7. With the
            // list now empty, the current conflict is cleared and UploadState goes back to None.
            this.page.DiscardChangesCommand.Execute(second);
            Assert.Equal(7, second.Data.Tables[0].Values[0].Value);
            Assert.Empty(this.page.Conflicts);
            Assert.Null(this.page.CurrentConflict);
            Assert.Equal(UploadEpdStateEnum.None, this.page.UploadState);
        }

        [Fact]
        public void TheStatusChangesOnlyWithTheTermsAcceptedAndTheServersAnswerReachesThePage()
        {
            var dialog = Requested<EpdStatusChangeViewModel>(() => this.page.SendToVerificationCommand.Execute(null));

            // OK is tried before the terms are accepted, and the dialog's own message refuses it.
            dialog.OkCommand.Execute(null);
            Assert.Equal("Please accept the terms of use.", dialog.Message);

            // With the terms accepted the service is called; under Mono that fails with its own message.
            dialog.TermsOfUseAccepted = true;
            dialog.OkCommand.Execute(null);
            // The dialog shows a sending message while the call runs; waiting for it to change
            // lets the call's outcome arrive first.
            SpinWait.SpinUntil(() => dialog.Message != "Sending the EPD to verification...", TimeSpan.FromSeconds(10));
            Assert.NotEqual("Please accept the terms of use.", dialog.Message);

            // A refused change only sets the dialog's message; the document's status stays
            // InProcess.
            dialog.OnStatusChanged(new EpdStatusChangeResult { Result = EpdResultType.UserNotAuthorized });
            Assert.Equal("You do not have the rights to send this EPD to verification.", dialog.Message);
            Assert.Equal(EpdStatus.InProcess, this.page.Document.Data.Status);

            var closed = false;
            dialog.CloseOverlayRequested += (s, e) => closed = true;
            // On success the dialog closes before the call returns, writes the new status into the
            // page's document and gives the page both the status text and a message.
            dialog.OnStatusChanged(new EpdStatusChangeResult { Result = EpdResultType.Succeeded });
            Assert.True(closed);
            Assert.Equal(EpdStatus.ToVerification, this.page.Document.Data.Status);
            Assert.Equal("Awaiting verification", this.page.CurrentStatus);
            Assert.Equal("The EPD has been sent to verification.", this.page.Message);
        }

        /// <summary>
        /// An LCA whose server copy holds 42 in the first cell where the local one holds 7.
        /// </summary>
        private static LcaWrapper ConflictedLca()
        {
            // The copy differs in LastChangedDate and in its first cell; the local 7 that survives
            // a discard in the conflict test shows that the two don't share that cell.
            var local = ClientTestData.NewLca();
            var server = local.DeepCopy();
            server.LastChangedDate = new DateTime(2021, 5, 1);
            server.Tables[0].Values[0].Value = 42;
            var wrapper = new LcaWrapper(local);
            // CheckForConflicts has to report the difference, or the wrapper would not act as a
            // conflict in the page's list.
            Assert.True(wrapper.CheckForConflicts(server));
            return wrapper;
        }

        /// <summary>
        /// The overlay the page asks the main window for while the action runs. The page waits for
        /// it to close (and xunit for the page), so each test closes the ones it opens.
        /// </summary>
        internal static T Requested<T>(Action action) where T : OverlayDialogViewModel
        {
            OverlayDialogViewModel requested = null;
            // The handler keeps the dialog requested during the action and is removed in finally,
            // so later page events don't reach this test.
            EventHandler<OverlayRequestEventArgs> handler = (s, e) => requested = e.Request.ViewModel;
            EditViewModel.Instance.DialogRequested += handler;
            try
            {
                // Send runs the action at once on this thread, under the lock and with this
                // context current, so continuations the page posts come back through the same
                // context and run one at a time.
                new SerialSynchronizationContext().Send(_ => action(), null);
            }
            finally
            {
                EditViewModel.Instance.DialogRequested -= handler;
            }
            // IsType fails the test if no dialog was requested or it has another type, and
            // otherwise returns it typed.
            return Assert.IsType<T>(requested);
        }
    }
}
