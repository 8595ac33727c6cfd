/*
 * Runs an EPD document through one edit cycle: it writes a container whose Word body holds a
 * single bookmark, opens it, takes a server LCA version with a changed first cell, renders, saves
 * to a new file and reopens that file. The checks show that adopting the server version marks the
 * document dirty, that rendering fills the bookmark from the product name, and that saving clears
 * the dirty flag and keeps the adopted value.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Aspose.Words;
using Lie.Client.Domain;
using Lie.Legacy;
using VeldaZo;
using VeldaZo.Tools;
using Xunit;

namespace Lie.Tests.LieClient
{
    [Collection("LocalizationHelper")]
    public class EpdDocumentTests
    {
        [Fact]
        public async Task AChangedPartMarksTheDocumentDirtyAndRendersItAndSavingKeepsTheChange()
        {
            ClientTestData.UseClientResources();
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // The owner has no logo: the text properties after it must still be written.
                var data = new EpdDocumentPoco { ProductName = "Brick", Culture = "de-DE", Lca = ClientTestData.NewLca(), Owners = { new DeclarationOwnerPoco { Name = "Alpha" } } };
                var word = new Document();
                var builder = new DocumentBuilder(word);
                // The bookmark starts with placeholder text, so the assertion below passes only if
                // rendering writes the product name into it.
                builder.StartBookmark("IBUProp_Produkt_Fuss1");
                builder.Write("?");
                builder.EndBookmark("IBUProp_Produkt_Fuss1");
                new EpdDocumentContainer(data, word).Save(Path.Combine(folder, "brick.epd"));

                var document = EpdDocument.Open(Path.Combine(folder, "brick.epd"));
                var server = document.Data.Lca.DeepCopy();
                server.LastChangedDate = new DateTime(2021, 5, 1);
                server.Tables[0].Values[0].Value = 42;
                // The conflict check runs first and hands the wrapper the server version that
                // AdoptServerVersion then takes over.
                document.Lca.CheckForConflicts(server);
                document.Lca.AdoptServerVersion();
                // Rendering is awaited, so the page count and bookmark text below show the state
                // after the adopted change.
                await document.RefreshRenderedDocumentAsync();

                Assert.True(document.IsDirty);
                Assert.Single(document.RenderedDocument.Pages);
                Assert.Equal("Brick", document.AsposeDocument.Range.Bookmarks["IBUProp_Produkt_Fuss1"].Text);

                document.Save(Path.Combine(folder, "saved.epd"));
                Assert.False(document.IsDirty);
                var reopened = EpdDocument.Open(Path.Combine(folder, "saved.epd"));
                Assert.Equal("Brick", reopened.Data.ProductName);
                Assert.Equal(42, reopened.Data.Lca.Tables[0].Values[0].Value);
                // Both documents are disposed before the finally deletes the folder they were read
                // from.
                document.Dispose();
                reopened.Dispose();
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
