using System;
using System.IO;
using System.IO.Packaging;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;

namespace Talsara.Wpf.Tools
{
    /// <summary>
    /// Static helpers for copying, serialising and converting FlowDocuments and TextRanges, plus
    /// automatic quote replacement while typing.
    /// </summary>
    public class FlowDocumentServices
    {
        #region Methods

        /// <summary>
        /// Kloniert das gesetzte <seealso cref="FlowDocument"/> in ein neues Dokument.
        /// </summary>
        /// <param name="oDocument"></param>
        /// <returns></returns>
        public static FlowDocument CopyDocument(FlowDocument oDocument)
        {
            FlowDocument oRetVal;
            using (Stream oStream = new MemoryStream())
            {
                // A XAML round trip through memory yields a detached deep copy; the result is null
                // if the markup does not load back as a FlowDocument.
                XamlWriter.Save(oDocument, oStream);
                oStream.Flush();
                // The reader starts at the current position, so the stream must be rewound after
                // writing or Load sees no data.
                oStream.Position = 0;
                oRetVal = XamlReader.Load(oStream) as FlowDocument;
            }
            return oRetVal;
        }

        /// <summary>
        /// Erzeugt eine Kopie des angegbenen Textbereichs.
        /// </summary>
        /// <param name="oSourceRange"></param>
        /// <returns></returns>
        public static TextRange CopyTextRange(TextRange oSourceRange)
        {
            var oDocument = CopyTextRangeInNewDocument(oSourceRange);

            return new TextRange(oDocument.ContentStart, oDocument.ContentEnd);
        }

        /// <summary>
        /// Erzeugt eine Kopie des angegbenen Textbereichs ein einem neuen Dokument.
        /// </summary>
        /// <param name="oSourceRange"></param>
        /// <returns></returns>
        public static FlowDocument CopyTextRangeInNewDocument(TextRange oSourceRange)
        {
            // Neues Dokument erstellen
            var oDocument = new FlowDocument();
            // The destination range spans the whole empty document, so loading into it fills the
            // new document.
            var oDesstinationRange = new TextRange(oDocument.ContentStart, oDocument.ContentEnd);

            using (Stream oTempStream = new MemoryStream())
            {                
                // Quelldokument in temporären Stream speichern
                oSourceRange.Save(oTempStream, DataFormats.XamlPackage);               

                // TempStrean im neues Dokument laden
                oDesstinationRange.Load(oTempStream, DataFormats.XamlPackage);
            }
            return oDocument;
        }

        /// <summary>
        /// Serialisiert das <seealso cref="FlowDocument"/> in ein Byte Array.
        /// </summary>
        /// <param name="oSourceDocument"></param>
        /// <returns></returns>
        public static byte[] FlowDocument2ByteArray(FlowDocument oSourceDocument)
        {
            byte[] oRetVal;
            using (Stream oTempStream = new MemoryStream())
            {
                XamlWriter.Save(oSourceDocument, oTempStream);

                oRetVal = ((MemoryStream)oTempStream).ToArray();
            }
            return oRetVal;
        }
		
        /// <summary>
        /// Serialisiert den gesetzt Byte Array in ein <seealso cref="FlowDocument"/> .
        /// </summary>
        /// <param name="oSourceArray"></param>
        /// <returns></returns>
        public static FlowDocument ByteArray2FlowDocument(byte[] oSourceArray)
        {
            // A null or empty array gives null instead of a parse exception, so callers must
            // handle a null document.
            if (null == oSourceArray || oSourceArray.Length < 1)
                return null;

            FlowDocument oRetVal;
            
            try
            {
                using (Stream oTempStream = new MemoryStream(oSourceArray))
                {
	                oRetVal = XamlReader.Load(oTempStream) as FlowDocument;
             	}
           	}
           	catch (XamlParseException oExc)
           	{
           		// Fehler "Verhindern", falls trotzdem die Collections-Properties geschrieben werden, aber eigentlich nicht gehen
				if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA &&
					oExc.Message.Contains("FormulaContainer"))
				{
					oRetVal = new FlowDocument(); // Zumindest ein leeres Document erzeugen, statt Exception.
				}
				else
				{
	            	throw;
				}
           	}
            return oRetVal;
        }

        /// <summary>
        /// Serialisiert den angegebenen <seealso cref="TextRange"/> in ein ein Byte-Array.
        /// </summary>
        /// <param name="oSourceRange"></param>
        /// <returns></returns>
        public static byte[] TextRange2ByteArray(TextRange oSourceRange)
        {
            byte[] oRetVal;
            using (Stream oTempStream = new MemoryStream())
            {
                // XamlPackage keeps embedded images as well as the markup, so ByteArray2TextRange
                // must read the bytes with the same format.
                oSourceRange.Save(oTempStream, DataFormats.XamlPackage);

                oRetVal = ((MemoryStream)oTempStream).ToArray();
            }
            return oRetVal;
        }

        /// <summary>
        /// Serialisiert den angegebenen Byte-Array in einen <seealso cref="TextRange"/> .
        /// </summary>
        /// <param name="oSourceArray"></param>
        /// <param name="oDestinationRange"></param>
        public static void ByteArray2TextRange(byte[] oSourceArray, TextRange oDestinationRange)
        {
            // A null array makes the MemoryStream constructor throw; there is no empty-input guard
            // here as there is in ByteArray2FlowDocument.
            using (Stream oTempStream = new MemoryStream(oSourceArray))
            {
                oDestinationRange.Load(oTempStream, DataFormats.XamlPackage);
            }
        }

        /// <summary>
        /// Hilfe um Anführungszeichen auto. zu ersetzen
        /// </summary>
        /// <param name="oRichTextBox"></param>
        public static void CheckQuotationReplace(RichTextBox oRichTextBox)
        {
            // Vorheriges Zeichen
            TextPointer oPrevPointer = oRichTextBox.CaretPosition.GetNextInsertionPosition(LogicalDirection.Backward);
            if (oPrevPointer != null)
            {
                TextRange oPrevRange = new TextRange(oPrevPointer, oRichTextBox.CaretPosition);
                // Only a straight quote directly before the caret is replaced; the character
                // before it picks an opening or a closing quote.
                if (oPrevRange.Text.Equals("\""))
                {
                    // Prüfen ob das vorvorherige Zeichen ein Leerzeichen ist oder das Dokumentende
                    TextPointer oPrevPrevPointer = oPrevPointer.GetNextInsertionPosition(LogicalDirection.Backward);
                    // A quote at the start of the document or after a space is treated as opening;
                    // anything else closes.
                    if (oPrevPrevPointer == null || string.Equals(new TextRange(oPrevPrevPointer, oPrevPointer).Text, " "))
                    {
                        oPrevRange.Text = "„";
                    }
                    else
                    {
                        oPrevRange.Text = "”";
                    }
                    // Cursor-Position korrigieren
                    oRichTextBox.CaretPosition = oPrevRange.End;
                }
            }
        }

        /// <summary>
        /// Hilfe um Anführungszeichen auto. zu ersetzen
        /// </summary>
        /// <param name="oTextBox"></param>
        public static void CheckQuotationReplace(TextBox oTextBox)
        {
            CheckQuotationReplace(oTextBox, null);
        }

        /// <summary>
        /// Hilfe um Anführungszeichen auto. zu ersetzen
        /// </summary>
        /// <param name="oTextBox"></param>
        /// <param name="strPrefix">Für den Fall, dass man diesen Text noch weiter voranstellen will</param>
        public static void CheckQuotationReplace(TextBox oTextBox, string strPrefix)
        {
            // The caret is taken as the end of the selection, so with selected text the character
            // before the selection's end is examined.
            int iCaretIdx = oTextBox.SelectionStart + oTextBox.SelectionLength;
            int iPrevIdx = iCaretIdx - 1;
            if (iPrevIdx >= 0)
            {
                char cPrevQuotation = oTextBox.Text[iPrevIdx];
                if (cPrevQuotation.Equals('"'))
                {
                    // Prüfen ob das vorvorherige Zeichen ein anderes Zeichen als ein Leerzeichen ist
                    int iPrevPrevPointer = iPrevIdx - 1;
                    // At the start of the box, strPrefix stands in for the preceding text: no
                    // prefix, or one ending in a space or newline, makes an opening quote.
                    if ((iPrevPrevPointer < 0 && (string.IsNullOrEmpty(strPrefix) || strPrefix.EndsWith(" ") || strPrefix.EndsWith(Environment.NewLine)))
                     || (iPrevPrevPointer >= 0 && oTextBox.Text[iPrevPrevPointer].Equals(' ')))
                     {
                         oTextBox.Select(iPrevIdx, 1); // Selektion für die Textersetzung muss extra gesetzt werden
                         oTextBox.SelectedText = "„";
                     }
                     else
                     {
                        oTextBox.Select(iPrevIdx, 1); // Selektion für die Textersetzung muss extra gesetzt werden
                         oTextBox.SelectedText = "”";
                     }

                    // Cursor-Position korrigieren
                    oTextBox.Select(iCaretIdx, 0);
                }
            }
        }

        #endregion Methods

        #region Print

        /// <summary>
        /// Returns a new delegate on each access; it uses the document's own paginator when
        /// ConvertToFixed is given none.
        /// </summary>
        public static Func<FlowDocument, DocumentPaginator> DefaultPaginator { get { 

            return flowDocument => ((IDocumentPaginatorSource)flowDocument).DocumentPaginator;
      
        } }

        /// <summary>
        /// Writes the document into a temp file, then opens a package on that same stream and
        /// serialises the paginated pages into it as XPS. The result is fixed pages that can be
        /// printed.
        /// </summary>
        public static FixedDocumentSequence ConvertToFixed(FlowDocument flowDocument, DocumentPaginator paginator = null)
        {
            var tempFileName = Path.GetTempFileName();

            FileStream xpsStream = new FileStream(tempFileName, FileMode.Create, FileAccess.ReadWrite,
                                                          FileShare.Write);
            XamlWriter.Save(flowDocument, xpsStream);


            //start to create our temporary xps file
            Package package = Package.Open(xpsStream, FileMode.Create, FileAccess.ReadWrite);
            // A unique pack URI keeps packages registered in the process-wide PackageStore from
            // colliding across calls.
            string packageUriString = string.Format("pack://flowDoc_{0}.xps", Guid.NewGuid());
            PackageStore.AddPackage(new Uri(packageUriString), package);
            XpsDocument xpsDocument = new XpsDocument(package, CompressionOption.SuperFast, packageUriString);

            //take care of serializing
            XpsSerializationManager serializationManager = new XpsSerializationManager(new XpsPackagingPolicy(xpsDocument), false);
            paginator = paginator ?? DefaultPaginator(flowDocument);

            // save XPS to temp doc
            serializationManager.SaveAsXaml(paginator);

            // The sequence reads from the package, so the stream and the registered package stay
            // open after the method returns.
            return xpsDocument.GetFixedDocumentSequence();
        }

        #endregion

        /// <summary>
        /// The URI is relative or absolute; the result is null when the resource is not a
        /// FlowDocument.
        /// </summary>
        public static FlowDocument LoadFromResource(string assemblyPath)
        {
            var flowDocument = Application.LoadComponent(new Uri(assemblyPath, UriKind.RelativeOrAbsolute)) as FlowDocument;

            if (flowDocument == null)
                return null;

            return flowDocument;
        }
    }
}
