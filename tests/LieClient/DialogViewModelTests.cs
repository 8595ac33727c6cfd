/*
 * Drives the attachment-upload and user-add dialogs through their OK and search commands and
 * checks the message each validation step sets. Where a message may be set only after Execute
 * returns, AssertBecomes polls its getter every 20 ms for up to about 10 seconds. It then asserts
 * once more, so a timeout reports the value last seen.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Lie.Client.ViewModels;
using VeldaZo.Enums;
using Xunit;

namespace Lie.Tests.LieClient
{
    /// <summary>
    /// The services cannot be reached under Mono (its WSHttpBinding cannot be built), so a message
    /// other than the validation one would show that the service was called.
    /// </summary>
    [Collection("LocalizationHelper")]
    public class DialogViewModelTests
    {
        [Fact]
        public async Task TheAttachmentDialogAsksForAFileAndThenADescriptionBeforeUploading()
        {
            ClientTestData.UseClientResources();
            var dialog = new DocumentAttachmentAddViewModel { Epd2LanguageId = 3 };

            // With FullPath still unset, OK stops at the file check.
            dialog.OkCommand.Execute(null);
            await AssertBecomes("Please select a file.", () => dialog.Message);

            // GetTempFileName creates a real empty file, so the file check passes and the next
            // missing field, the description, is reported. The finally deletes the file even when
            // the assertion fails.
            var file = Path.GetTempFileName();
            try
            {
                dialog.FullPath = file;
                dialog.OkCommand.Execute(null);
                await AssertBecomes("Please enter a description.", () => dialog.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task TheUserDialogChecksTheAddressBeforeSearchingAndWantsASearchBeforeAdding()
        {
            ClientTestData.UseClientResources();
            // The address has no '@', so the search is refused at once, which is why the next
            // assertion reads ErrorMessage directly instead of polling.
            var dialog = new DocumentUserAddViewModel { Email = "info at velda" };

            dialog.SearchUserCommand.Execute(null);
            Assert.Equal("Please enter a valid e-mail address.", dialog.ErrorMessage);

            dialog.OkCommand.Execute(null);
            // This message is awaited because OK may set it after Execute has returned.
            await AssertBecomes("Please search for the e-mail address first.", () => dialog.ErrorMessage);
        }

        [Fact]
        public async Task TheUserDialogShowsAnErrorWhenTheAddCallFails()
        {
            ClientTestData.UseClientResources();
            // Every input field is filled so validation passes and OK reaches the add call. Any
            // non-empty message then counts, since its text depends on how the call fails.
            var dialog = new DocumentUserAddViewModel
            {
                Email = "anna@velda.example",
                ShowInputFields = true,
                EpdRole = EpdRoleType.Editor,
                SalutationSelection = GenderType.Female,
                Firstname = "Anna",
                Lastname = "Berg",
                LanguageCodeSelection = "de-de"
            };

            dialog.OkCommand.Execute(null);
            // This polls for up to about 10 s, in steps of 20 ms; the assertion after it fails if
            // no message appeared by then.
            for (var waited = 0; waited < 10000 && string.IsNullOrEmpty(dialog.ErrorMessage); waited += 20)
            {
                await Task.Delay(20);
            }
            Assert.False(string.IsNullOrEmpty(dialog.ErrorMessage));
        }

        /// <summary>
        /// This returns once actual() equals expected or about 10 s have passed; the final
        /// Assert.Equal then shows the value actually seen on a timeout.
        /// </summary>
        private static async Task AssertBecomes(string expected, Func<string> actual)
        {
            for (var waited = 0; waited < 10000 && actual() != expected; waited += 20)
            {
                await Task.Delay(20);
            }
            Assert.Equal(expected, actual());
        }
    }
}
