namespace Lie.Client.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Aspose.Words;

    using Talsara.Localization;
    using Talsara.Wpf;

    using VeldaZo;
    using VeldaZo.Enums;

    using Lie.Client.Tools;
    using Lie.Legacy;

    using Shared.Logging;

    /// <summary>
    /// The open EPD document: its data, its file package (EpdDocumentContainer) with the Word
    /// document and the assets, and the parts the edit page works on (chapters, LCA, declaration
    /// owners, creators). Every change reported through DocumentUpdateRequired marks it dirty,
    /// writes the data into the Word document and renders the pages anew.
    /// </summary>
    public class EpdDocument : DataWrapper<EpdDocumentPoco>, IDisposable
    {
        private readonly object lockObject = new object();

        private CancellationTokenSource renderCancellation;

        private EpdDocumentChapter[] chapters;

        private LcaWrapper lca;

        private DeclarationOwnerListWrapper owners;

        private EpdCreatorsListWrapper authors;

        private RenderedDocument renderedDocument;

        public EpdDocument(EpdDocumentContainer documentContainer)
            : base(documentContainer.Document)
        {
            this.DocumentContainer = documentContainer;
            this.TemplateContainer = new TemplateContainer(documentContainer.AsposeDocument);
        }

        public EpdDocumentContainer DocumentContainer { get; private set; }

        public TemplateContainer TemplateContainer { get; private set; }

        public Document AsposeDocument => this.DocumentContainer.AsposeDocument;

        /// <summary>
        /// The file the document was opened from or last saved to; null for a downloaded one not
        /// saved yet.
        /// </summary>
        [NonTracked]
        public string FileName { get; private set; }

        /// <summary>
        /// The pages as last rendered; null until the first rendering has finished.
        /// </summary>
        [NonTracked]
        public RenderedDocument RenderedDocument
        {
            get { return this.renderedDocument; }
            private set
            {
                if (this.renderedDocument == value)
                {
                    return;
                }
                this.renderedDocument = value;
                this.OnPropertyChanged(() => this.RenderedDocument);
            }
        }

        /// <summary>
        /// The chapters with their editable bookmarks, read from the Word document on first use.
        /// </summary>
        public IEnumerable<EpdDocumentChapter> Chapters
        {
            get
            {
                if (this.chapters == null)
                {
                    this.chapters = ChapterAndBookmarkStuff.GetChapters(this).ToArray();
                    foreach (var link in this.chapters.SelectMany(c => c.Contents).SelectMany(c => c.Bookmarks))
                    {
                        // The stored data goes into the Word document where the file's text differs.
                        link.Sync();
                        link.DocumentUpdateRequired += this.OnDocumentUpdateRequired;
                    }
                }
                return this.chapters;
            }
        }

        /// <summary>
        /// The LCA results; null when the document has none.
        /// </summary>
        public LcaWrapper Lca
        {
            get
            {
                if (this.lca == null && this.Data.Lca != null)
                {
                    this.lca = new LcaWrapper(this.Data.Lca);
                    this.lca.DocumentUpdateRequired += this.OnDocumentUpdateRequired;
                }
                return this.lca;
            }
        }

        public DeclarationOwnerListWrapper Owners => this.owners ?? (this.owners = new DeclarationOwnerListWrapper(this.Data.Owners, this, this.DocumentContainer.AssetFolder));

        public EpdCreatorsListWrapper Authors => this.authors ?? (this.authors = new EpdCreatorsListWrapper(this.Data.Authors, this, this.DocumentContainer.AssetFolder));

        /// <summary>
        /// Opens an EPD file; throws NewerFileVersionException for a file of a newer version.
        /// </summary>
        public static EpdDocument Open(string fileName)
        {
            var document = new EpdDocument(EpdDocumentContainer.Load(fileName)) { FileName = fileName };
            document.RenderAsync();
            return document;
        }

        /// <summary>
        /// Writes the document with its assets to the file; afterwards it counts as unchanged.
        /// </summary>
        public void Save(string fileName)
        {
            lock (this.lockObject)
            {
                this.DocumentContainer.Save(fileName);
            }
            this.FileName = fileName;
            this.IsDirty = false;
        }

        /// <summary>
        /// The document with its assets as one package, as the server stores it.
        /// </summary>
        public byte[] ToBytes()
        {
            lock (this.lockObject)
            {
                return this.DocumentContainer.ToBytes();
            }
        }

        /// <summary>
        /// A part of the document has changed: marks it dirty and renders it anew.
        /// </summary>
        public void OnDocumentUpdateRequired(object sender, EventArgs e)
        {
            this.RefreshRenderedDocumentAsync();
        }

        /// <summary>
        /// Called after a change of the data (also by the lists of owners and creators, which raise
        /// no update event): marks the document dirty and renders it anew.
        /// </summary>
        public Task RefreshRenderedDocumentAsync()
        {
            this.IsDirty = true;
            return this.RenderAsync();
        }

        /// <summary>
        /// Writes the data (properties, LCA tables, images) into the Word document and renders its
        /// pages in the background. A newer call cancels a rendering still running.
        /// </summary>
        private Task RenderAsync()
        {
            CancellationTokenSource cancellation = new CancellationTokenSource();
            Interlocked.Exchange(ref this.renderCancellation, cancellation)?.Cancel();
            CancellationToken token = cancellation.Token;

            return Task.Run(() =>
            {
                try
                {
                    RenderedDocument rendered;
                    lock (this.lockObject)
                    {
                        if (token.IsCancellationRequested || this.Disposed)
                        {
                            return;
                        }
                        this.WriteDataIntoDocument();
                        rendered = new RenderedDocument(this.AsposeDocument);
                    }

                    rendered.Refresh(token);
                    if (token.IsCancellationRequested)
                    {
                        rendered.Dispose();
                        return;
                    }

                    RenderedDocument previous = this.RenderedDocument;
                    this.RenderedDocument = rendered;
                    previous?.Dispose();
                }
                catch (Exception exception)
                {
                    ClientEventSource.Log.OnRefreshRenderedDocumentFailed(exception);
                }
            });
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (this.Disposed)
            {
                return;
            }

            this.renderCancellation?.Cancel();
            if (disposeManaged)
            {
                this.lca?.Dispose();
                this.owners?.Dispose();
                this.authors?.Dispose();
                foreach (var link in (this.chapters ?? new EpdDocumentChapter[0]).SelectMany(c => c.Contents).SelectMany(c => c.Bookmarks))
                {
                    link.DocumentUpdateRequired -= this.OnDocumentUpdateRequired;
                    link.Dispose();
                }
                this.RenderedDocument?.Dispose();
            }

            base.Dispose(disposeManaged);
        }

        /// <summary>
        /// The texts go in in the document's own language, not in the language of the program.
        /// </summary>
        private void WriteDataIntoDocument()
        {
            var culture = string.IsNullOrWhiteSpace(this.Data.Culture) ? LocalizationHelper.CurrentCulture : new CultureInfo(this.Data.Culture);
            Func<string, string> text = key => LocalizationHelper.GetLocalizedString(key, culture);
            var rowTypes = Enum.GetValues(typeof(LcaRowType)).Cast<LcaRowType>().ToArray();
            var tableTypes = Enum.GetValues(typeof(LcaTableType)).Cast<LcaTableType>().Where(t => t != LcaTableType.None);

            IbuHelper.ReplaceTextProperties(this.AsposeDocument, this.Data, name => this.DocumentContainer[name]);
            if (this.Data.Lca != null)
            {
                IbuHelper.RenderLcaDataTable(
                    this.AsposeDocument,
                    this.Data,
                    this.DocumentContainer.Units,
                    rowTypes.ToDictionary(r => r, r => text("LcaRowType_Short_" + r)),
                    rowTypes.ToDictionary(r => r, r => text("LcaRowType_Long_" + r)),
                    text("LegendTableHeader"),
                    tableTypes.ToDictionary(t => t, t => text("LegendTableBody" + t)));
            }
            IbuHelper.UpdateDocumentImages(this.AsposeDocument, this.Data, name => this.DocumentContainer[name]);
        }
    }
}
