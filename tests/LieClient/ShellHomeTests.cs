/*
 * Opens .epd files through the home page and checks what the shell does with each. One file is
 * saved as it is; a copy has the FileVersion in its header.xml raised to one above
 * EpdDocumentContainer.FileVersion. The first file opens, becomes the edit page's document, is
 * navigated to and heads the recent-files list. The newer one is refused with a message, and the
 * document, the current page and the recent list stay as they were.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using Aspose.Words;
using Lie.Client.Properties;
using Lie.Client.ViewModels;
using Lie.Legacy;
using VeldaZo;
using Xunit;

namespace Lie.Tests.LieClient
{
    [Collection("LocalizationHelper")]
    public class ShellHomeTests
    {
        [Fact]
        public void AnOpenedFileBecomesTheEditPagesDocumentAndARecentFileAndANewerOneIsRefused()
        {
            // Reset puts the user settings back to their defaults before the main view model is
            // built.
            Settings.Default.Reset();
            var main = Shell.NewMainViewModel();
            MainViewModel.NavigateToHome();
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var file = Path.Combine(folder, "brick.epd");
                var newer = Path.Combine(folder, "newer.epd");
                new EpdDocumentContainer(new EpdDocumentPoco { ProductName = "Brick", Culture = "de-DE" }, new Document()).Save(file);
                File.Copy(file, newer);
                // The container is a zip package; header.xml is read, given the higher
                // FileVersion, then deleted and written again under the same name.
                using (var package = new ZipArchive(File.Open(newer, FileMode.Open), ZipArchiveMode.Update))
                {
                    var header = package.GetEntry("header.xml");
                    XElement element;
                    using (var stream = header.Open()) element = XElement.Load(stream);
                    element.SetAttributeValue("FileVersion", EpdDocumentContainer.FileVersion + 1);
                    header.Delete();
                    using (var stream = package.CreateEntry("header.xml").Open()) element.Save(stream);
                }

                Assert.True(HomeViewModel.Instance.OpenEpdFile(file));
                var document = EditViewModel.Instance.Document;
                Assert.Equal("Brick", document.Data.ProductName);
                Assert.Same(EditViewModel.Instance, main.CurrentPage);
                Assert.Equal(file, HomeViewModel.Instance.RecentFiles[0].FileName);
                Assert.Equal("Brick", HomeViewModel.Instance.RecentFiles[0].Name);

                // Navigating back returns to the home page before the second open, so the check
                // below can see that the refused file leaves the page unchanged.
                MainViewModel.NavigateBack();
                Assert.False(HomeViewModel.Instance.OpenEpdFile(newer));
                Assert.StartsWith("The file was saved with a newer version", HomeViewModel.Instance.ErrorMessage);
                Assert.Same(document, EditViewModel.Instance.Document);
                Assert.Same(HomeViewModel.Instance, main.CurrentPage);
                Assert.Equal(file, HomeViewModel.Instance.RecentFiles[0].FileName);
                document.Dispose();
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
