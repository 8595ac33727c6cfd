/*
 * Checks how the edit page turns the server's user and attachment list entries into rows, which
 * commands each row allows under login and the entry's rights flags, and which dialog each command
 * requests, with which values copied in. The page is the shared EditViewModel.Instance and the
 * login flag sits on a MainViewModel. So the constructor gives the page a blank document, and
 * Dispose logs out, clears the authenticated user and removes the document again. Dialogs are
 * caught through EditViewModelTests.Requested and cancelled before each test ends.
 */
using System;
using System.Linq;
using System.Threading;
using Aspose.Words;
using Lie.Client.Domain;
using Lie.Client.OnlineServices;
using Lie.Client.Tools;
using Lie.Client.ViewModels;
using Lie.Legacy;
using Telerik.Windows.Controls;
using VeldaZo;
using VeldaZo.Enums;
using Xunit;

namespace Lie.Tests.LieClient
{
    /// <summary>
    /// The lists of the edit page as the server sends them, and the dialogs the page opens on them.
    /// </summary>
    [Collection("LocalizationHelper")]
    public class EditUsersAndAttachmentsTests : IDisposable
    {
        /// <summary>
        /// This is the shared singleton, so anything set on it survives into the next test unless
        /// Dispose resets it.
        /// </summary>
        private readonly EditViewModel page = EditViewModel.Instance;

        /// <summary>
        /// The tests toggle IsLoggedIn on this view model and see the page's CanExecute results
        /// follow it.
        /// </summary>
        private readonly MainViewModel main = Shell.NewMainViewModel();

        public EditUsersAndAttachmentsTests()
        {
            // Language id 7 is set so the edit dialog can be checked to take it over from the
            // page's document.
            this.page.Document = new EpdDocument(new EpdDocumentContainer(new EpdDocumentPoco { Epd2LanguageId = 7 }, new Document()));
        }

        public void Dispose()
        {
            // Resetting login, user and document keeps the singleton page from carrying state into
            // the next test.
            this.main.IsLoggedIn = false;
            Authentication.AuthenticatedUserId = Guid.Empty;
            this.page.Document = null;
        }

        [Fact]
        public void ListedUsersAreEditedAndRemovedThroughTheirDialogsWithTheRolesTheirRightsAllow()
        {
            Guid anna = Guid.NewGuid(), ben = Guid.NewGuid();
            // The first entry has the responsible-person role and no rights flags; the second is
            // an editor with an e-mail and both CanEdit and CanDelete.
            this.page.ShowDocumentUsers(new[]
            {
                new EpdAuthorisationListEntryPoco { Id = 1, UserId = anna, FirstName = "Anna", LastName = "Arndt", EpdRole = EpdRoleType.ResponsiblePerson },
                new EpdAuthorisationListEntryPoco { Id = 2, UserId = ben, FirstName = "Ben", LastName = "Brandt", Email = "ben@velda.example", EpdRole = EpdRoleType.Editor, CanEdit = true, CanDelete = true }
            });
            var entries = this.page.DocumentUsers.ToArray();
            // The role enum values come out as display text, in the order the entries were given.
            Assert.Equal(new[] { "Responsible person", "Editor" }, entries.Select(e => e.Role));

            // Logged out nothing can be changed; logged in, what the rights allow, and the
            // responsible person is never removed.
            this.main.IsLoggedIn = false;
            Assert.False(this.page.EditDocumentUserCommand.CanExecute(entries[1]));
            Assert.Equal("Log in to edit users.", entries[1].TooltipEditButton);
            this.main.IsLoggedIn = true;
            Assert.True(this.page.EditDocumentUserCommand.CanExecute(entries[1]));
            Assert.True(this.page.DeleteDocumentUserCommand.CanExecute(entries[1]));
            // Logged in, the entry without CanEdit or CanDelete allows neither command.
            Assert.False(this.page.EditDocumentUserCommand.CanExecute(entries[0]));
            Assert.False(this.page.DeleteDocumentUserCommand.CanExecute(entries[0]));
            Assert.Equal("A user with the role \"Responsible person\" cannot be removed.", entries[0].TooltipDeleteButton);

            // Ben can't move the responsible person to another role; she can hand hers on to him.
            Authentication.AuthenticatedUserId = ben;
            // Execute is called directly, past CanExecute, to see which roles the dialog offers
            // while the editor is logged in: only the role already held.
            var editAnna = EditViewModelTests.Requested<DocumentUserEditViewModel>(() => this.page.EditDocumentUserCommand.Execute(entries[0]));
            Assert.Equal(new[] { EpdRoleType.ResponsiblePerson }, editAnna.EpdRoleValues.Keys);
            Authentication.AuthenticatedUserId = anna;
            // With the responsible person logged in, the dialog for the editor offers that role
            // and takes the entry's authorisation id and e-mail and the document's language id.
            var editBen = EditViewModelTests.Requested<DocumentUserEditViewModel>(() => this.page.EditDocumentUserCommand.Execute(entries[1]));
            Assert.Equal(2, editBen.EpdAuthorisationId);
            Assert.Equal(7, editBen.Epd2LanguageId);
            Assert.Equal("ben@velda.example", editBen.Email);
            Assert.Contains(EpdRoleType.ResponsiblePerson, editBen.EpdRoleValues.Keys);

            // The role unchanged, the dialog closes without asking the server.
            var closed = false;
            // The close event is waited for up to 10 s, as OK may raise it after Execute returns.
            editBen.CloseOverlayRequested += (s, e) => closed = true;
            editBen.OkCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => closed, TimeSpan.FromSeconds(10)));

            // The delete dialog keeps the user's id and builds its question from the first and
            // last name.
            var delete = EditViewModelTests.Requested<DocumentUserDeleteViewModel>(() => this.page.DeleteDocumentUserCommand.Execute(entries[1]));
            Assert.Equal(ben, delete.UserId);
            Assert.Equal("Do you really want to remove Ben Brandt from this EPD?", delete.Message);
            // The add dialog is only checked for its type and cancelled at once; then the two
            // dialogs opened above are cancelled.
            EditViewModelTests.Requested<DocumentUserAddViewModel>(() => this.page.AddDocumentUserCommand.Execute(null)).CancelCommand.Execute(null);
            editAnna.CancelCommand.Execute(null);
            delete.CancelCommand.Execute(null);
        }

        [Fact]
        public void ListedAttachmentsAreEditedAndDeletedThroughTheirDialogsAsLoginAndRightsAllow()
        {
            var id = Guid.NewGuid();
            // Only the first entry has CanDelete, IsPublic and a description; both entries may be
            // downloaded.
            this.page.ShowAttachments(new[]
            {
                new EpdAttachmentListEntryPoco { Id = id, FileName = "test.pdf", Description = "Test report", IsPublic = true, CanDelete = true, CanDownload = true },
                new EpdAttachmentListEntryPoco { Id = Guid.NewGuid(), FileName = "other.pdf", CanDownload = true }
            });
            var entry = this.page.Attachments.First();
            var other = this.page.Attachments.Last();

            // Logged out, even download and add are refused, whatever flags the entry carries.
            this.main.IsLoggedIn = false;
            Assert.False(this.page.DownloadAttachmentCommand.CanExecute(entry));
            Assert.False(this.page.AddAttachmentCommand.CanExecute(null));
            this.main.IsLoggedIn = true;
            Assert.True(this.page.DownloadAttachmentCommand.CanExecute(other));
            Assert.True(this.page.AddAttachmentCommand.CanExecute(null));
            // The second entry has no CanDelete, and editing it is refused as well; its delete
            // tooltip gives the reason.
            Assert.False(this.page.EditAttachmentCommand.CanExecute(other));
            Assert.Equal("You do not have the rights to delete this attachment.", other.TooltipDelete);

            // Edit copies the id, file name, description and public flag of the entry into the
            // dialog.
            var edit = EditViewModelTests.Requested<DocumentAttachmentEditViewModel>(() => this.page.EditAttachmentCommand.Execute(entry));
            Assert.Equal(id, edit.AttachmentId);
            Assert.Equal("test.pdf", edit.FileName);
            Assert.Equal("Test report", edit.Description);
            Assert.True(edit.IsPublic);

            var delete = EditViewModelTests.Requested<DocumentAttachmentDeleteViewModel>(() => this.page.DeleteAttachmentCommand.Execute(entry));
            Assert.Equal(id, delete.AttachmentId);
            // The confirmation quotes the file name.
            Assert.Equal("Do you really want to delete the attachment \"test.pdf\"?", delete.ConfirmMessage);
            EditViewModelTests.Requested<DocumentAttachmentAddViewModel>(() => this.page.AddAttachmentCommand.Execute(null)).CancelCommand.Execute(null);
            edit.CancelCommand.Execute(null);
            delete.CancelCommand.Execute(null);
        }

        [Fact]
        public void TheContactLibrarySearchFindsNamesAnywhereInTheNameWhateverTheCase()
        {
            var velda = new LegalPersonPoco { Name = "Velda Baustoffe" };
            var contacts = new[] { velda, new LegalPersonPoco { Name = "Brick & Co" }, new LegalPersonPoco() };
            var filter = new ContactFilterBehavior();

            // The filter finds the text case-insensitively inside the name, not only at its start,
            // although StartsWith mode is passed; the contact without a name does not stop the
            // search.
            Assert.Equal(new object[] { velda }, filter.FindMatchingItems("BAUSTOFF", contacts, null, "Name", TextSearchMode.StartsWith));
            // A search text of a single space returns all three contacts, the nameless one
            // included.
            Assert.Equal(3, filter.FindMatchingItems(" ", contacts, null, "Name", TextSearchMode.StartsWith).Count());
        }
    }
}
