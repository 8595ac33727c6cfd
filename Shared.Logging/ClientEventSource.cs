/*
 * Publishes the client's lifecycle, failure and warning events through one EventSource that
 * listeners select by its provider name. Most failures come as a pair of methods with the same
 * name. A [NonEvent] overload takes an Exception, turns it into text with FormatException, and
 * hands it to the [Event] overload. That overload calls WriteEvent with the event's id. Callers
 * reach the single instance only through Log. The nested Keywords class holds bit flags that group
 * events so a listener can enable a subset.
 */
using System;
using System.Diagnostics.Tracing;
using Shared.Logging.Extensions;

namespace Shared.Logging
{
    /// <summary>
    /// Listeners and trace sessions find this source by this provider name, so renaming it means
    /// any configuration that selects the current name no longer matches.
    /// </summary>
    [EventSource(Name = "Lie.Client")]
    public class ClientEventSource : EventSource
    {
        /// <summary>
        /// Built once when the type initializes. With the private constructor below, this is the
        /// only instance, so every call through Log goes to the same registered source.
        /// </summary>
        private static readonly ClientEventSource _log = new ClientEventSource();

        /// <summary>
        /// Private so code elsewhere cannot create a second source under the same name; use Log
        /// instead.
        /// </summary>
        private ClientEventSource()
        {
        }

        /// <summary>
        /// The entry point for all logging calls, for example ClientEventSource.Log.Startup().
        /// </summary>
        public static ClientEventSource Log
        {
            get { return _log; }
        }

        /// <summary>
        /// The id in the Event attribute must equal the first argument passed to WriteEvent, and
        /// ids must stay unique within this class. The manifest is built from the attributes and
        /// method signatures, so a mismatch breaks the link between an event and its metadata.
        /// </summary>
        [Event(1, Level = EventLevel.Informational, Message = "Client is starting...", Keywords = Keywords.DIAGNOSTIC)]
        public void Startup()
        {
            // Event 1 carries no payload; listeners see only the fixed message.
            WriteEvent(1);
        }

        /// <summary>
        /// The reason string fills {0}, so the rendered message reads "Client is closing... Reason:
        /// " followed by the caller's text.
        /// </summary>
        [Event(2, Level = EventLevel.Informational, Message = "Client is closing... Reason: {0}",
            Keywords = Keywords.DIAGNOSTIC)]
        public void Shutdown(string reason)
        {
            WriteEvent(2, reason);
        }


        /// <summary>
        /// [NonEvent] keeps this overload out of the manifest. Exception is not a payload type
        /// EventSource can describe, so this overload must only convert the exception to text and
        /// forward it.
        /// </summary>
        [NonEvent]
        public void UnhandledException(string kind, Exception error)
        {
            // FormatException is an extension method, so a null error does not throw here. It
            // returns null, and null is forwarded as errorDetails.
            UnhandledException(kind, error.FormatException());
        }

        /// <summary>
        /// Critical is the most severe level used in this class. The template shows only {0}, the
        /// kind, while errorDetails still travels as the second payload field, which the file
        /// formatter prints under "Payload:".
        /// </summary>
        [Event(3, Level = EventLevel.Critical, Message = "An unhandled {0} occurs.", Keywords = Keywords.DIAGNOSTIC)]
        public void UnhandledException(string kind, string errorDetails)
        {
            // The arguments follow the parameter order (kind, errorDetails); swapping them would
            // put the details in the kind slot of the payload.
            WriteEvent(3, kind, errorDetails);
        }

        [NonEvent]
        public void OnShutdownError(Exception exception)
        {
            // The exception is formatted first, which gives a type and message line, its stack
            // trace, and a base-exception block when it differs.
            string errorDetails = exception.FormatException();
            OnShutdownError(errorDetails);
        }

        /// <summary>
        /// The template contains "\r\n", so the rendered message spans two lines. The file
        /// formatter prefixes the second line with "# " like any other continuation line.
        /// </summary>
        [Event(4, Level = EventLevel.Error, Message = "Error while shutting down the application!\r\n{0}",
            Keywords = Keywords.DIAGNOSTIC)]
        public void OnShutdownError(string message)
        {
            WriteEvent(4, message);
        }


        [NonEvent]
        public void CloseCurrentOverlayFailed(Exception exception)
        {
            CloseCurrentOverlayFailed(exception.FormatException());
        }

        /// <summary>
        /// Event 5 is the only event in this class declared without a Keywords value. It is logged
        /// at Warning rather than Error.
        /// </summary>
        [Event(5, Level = EventLevel.Warning, Message = "For some reason the closing of an overlay failed.")]
        public void CloseCurrentOverlayFailed(string message)
        {
            WriteEvent(5, message);
        }

        [NonEvent]
        public void OnLcaTableRenderErrorOccured(Exception exception)
        {
            OnLcaTableRenderErrorOccured(exception.FormatException());
        }

        /// <summary>
        /// ASPOSE is keyword bit 2. Events 6 to 9 carry only that bit, so a listener enabled just
        /// for COMMAND (8) does not see them.
        /// </summary>
        [Event(6, Level = EventLevel.Error, Message = "An error occured during LCA table rendering: {0}",
            Keywords = Keywords.ASPOSE)]
        public void OnLcaTableRenderErrorOccured(string errorDetails)
        {
            WriteEvent(6, errorDetails);
        }

        [NonEvent]
        public void OnReplaceLcaTableValuesErrorOccured(Exception exception)
        {
            OnReplaceLcaTableValuesErrorOccured(exception.FormatException());
        }

        /// <summary>
        /// Follows the same pattern as event 6: the wrapper above formats the exception, and the
        /// string lands in {0}.
        /// </summary>
        [Event(7, Level = EventLevel.Error, Message = "An error occured during LCA table value replacement: {0}",
            Keywords = Keywords.ASPOSE)]
        public void OnReplaceLcaTableValuesErrorOccured(string errorDetails)
        {
            WriteEvent(7, errorDetails);
        }

        [NonEvent]
        public void OnReplaceTextPropertiesErrorOccured(Exception exception)
        {
            OnReplaceTextPropertiesErrorOccured(exception.FormatException());
        }

        [Event(8, Level = EventLevel.Error, Message = "An error occured while replacing text properties in the aspose document: {0}",
            Keywords = Keywords.ASPOSE)]
        public void OnReplaceTextPropertiesErrorOccured(string errorDetails)
        {
            WriteEvent(8, errorDetails);
        }

        [NonEvent]
        public void OnUpdateDocumentImagesOccured(Exception exception)
        {
            OnUpdateDocumentImagesOccured(exception.FormatException());
        }

        [Event(9, Level = EventLevel.Error, Message = "An error occured during image replacement: {0}", Keywords = Keywords.ASPOSE)]
        public void OnUpdateDocumentImagesOccured(string errorDetails)
        {
            WriteEvent(9, errorDetails);
        }

        [NonEvent]
        public void OnAddNewDocumentAuthorFailed(Exception exception)
        {
            OnAddNewDocumentAuthorFailed(exception.FormatException());
        }

        /// <summary>
        /// COMMAND is keyword bit 8 and groups events 10 to 17 together with the combined events
        /// that follow.
        /// </summary>
        [Event(10, Level = EventLevel.Error, Message = "An error occured during an author add!?: {0}",
            Keywords = Keywords.COMMAND)]
        public void OnAddNewDocumentAuthorFailed(string errorDetails)
        {
            WriteEvent(10, errorDetails);
        }

        [NonEvent]
        public void OnAddNewDocumentOwnerFailed(Exception exception)
        {
            OnAddNewDocumentOwnerFailed(exception.FormatException());
        }

        [Event(11, Level = EventLevel.Error, Message = "An error occured while adding a new document owner: {0}",
            Keywords = Keywords.COMMAND)]
        public void OnAddNewDocumentOwnerFailed(string errorDetails)
        {
            WriteEvent(11, errorDetails);
        }

        [NonEvent]
        public void OnAddRowFailed(Exception exception)
        {
            OnAddRowFailed(exception.FormatException());
        }

        [Event(12, Level = EventLevel.Error, Message = "An error occured while adding a row to a standard table: {0}",
            Keywords = Keywords.COMMAND)]
        public void OnAddRowFailed(string errorDetails)
        {
            WriteEvent(12, errorDetails);
        }

        [NonEvent]
        public void OnNavigateToBookmarkFailed(Exception exception)
        {
            OnNavigateToBookmarkFailed(exception.FormatException());
        }

        [Event(13, Level = EventLevel.Error, Message = "An error occured while navigating to a bookmark: {0}",
            Keywords = Keywords.COMMAND)]
        public void OnNavigateToBookmarkFailed(string errorDetails)
        {
            WriteEvent(13, errorDetails);
        }

        [NonEvent]
        public void OnRemoveSelectedAuthorFailed(Exception exception)
        {
            OnRemoveSelectedAuthorFailed(exception.FormatException());
        }

        [Event(14, Level = EventLevel.Error, Message = "An error occured while removing the selected author: {0}",
            Keywords = Keywords.COMMAND)]
        public void OnRemoveSelectedAuthorFailed(string errorDetails)
        {
            WriteEvent(14, errorDetails);
        }

        [NonEvent]
        public void OnRemoveSelectedOwnerFailed(Exception exception)
        {
            OnRemoveSelectedOwnerFailed(exception.FormatException());
        }

        [Event(15, Level = EventLevel.Error, Message = "An error occured while removing the selected owner: {0}",
            Keywords = Keywords.COMMAND)]
        public void OnRemoveSelectedOwnerFailed(string errorDetails)
        {
            WriteEvent(15, errorDetails);
        }

        [NonEvent]
        public void OnSaveDocumentFailed(Exception exception)
        {
            OnSaveDocumentFailed(exception.FormatException());
        }

        [Event(16, Level = EventLevel.Error, Message = "An error occured while saving a document: {0}", Keywords = Keywords.COMMAND)]
        public void OnSaveDocumentFailed(string errorDetails)
        {
            WriteEvent(16, errorDetails);
        }

        [NonEvent]
        public void OnSaveDocumentAsFailed(Exception exception)
        {
            OnSaveDocumentAsFailed(exception.FormatException());
        }

        [Event(17, Level = EventLevel.Error, Message = "An error occured while saving a document as a new file: {0}",
            Keywords = Keywords.COMMAND)]
        public void OnSaveDocumentAsFailed(string errorDetails)
        {
            WriteEvent(17, errorDetails);
        }

        [NonEvent]
        public void OnSelectNewHeadlineImageFailed(Exception exception)
        {
            OnSelectNewHeadlineImageFailed(exception.FormatException());
        }

        /// <summary>
        /// Two keywords OR'd together give 2 | 8 = 10. EventSource enables an event when any of its
        /// keyword bits matches the listener's mask, so enabling either ASPOSE or COMMAND delivers
        /// this event.
        /// </summary>
        [Event(18, Level = EventLevel.Error, Message = "An error occured while selecting a new headline image: {0}",
            Keywords = Keywords.ASPOSE | Keywords.COMMAND)]
        public void OnSelectNewHeadlineImageFailed(string errorDetails)
        {
            WriteEvent(18, errorDetails);
        }

        [NonEvent]
        public void OnSelectNewOwnerLogoFailed(Exception exception)
        {
            OnSelectNewOwnerLogoFailed(exception.FormatException());
        }

        [Event(19, Level = EventLevel.Error, Message = "An error occured while selecting a new owner image: {0}",
            Keywords = Keywords.ASPOSE | Keywords.COMMAND)]
        public void OnSelectNewOwnerLogoFailed(string errorDetails)
        {
            WriteEvent(19, errorDetails);
        }

        [NonEvent]
        public void OnSelectNewAuthorLogoFailed(Exception exception)
        {
            OnSelectNewAuthorLogoFailed(exception.FormatException());
        }

        [Event(20, Level = EventLevel.Error, Message = "An error occured while selecting a new author image: {0}",
            Keywords = Keywords.ASPOSE | Keywords.COMMAND)]
        public void OnSelectNewAuthorLogoFailed(string errorDetails)
        {
            WriteEvent(20, errorDetails);
        }

        [NonEvent]
        public void OnSelectNewTitleImageFailed(Exception exception)
        {
            OnSelectNewTitleImageFailed(exception.FormatException());
        }

        [Event(21, Level = EventLevel.Error, Message = "An error occured while selecting a new title image: {0}",
            Keywords = Keywords.ASPOSE | Keywords.COMMAND)]
        public void OnSelectNewTitleImageFailed(string errorDetails)
        {
            WriteEvent(21, errorDetails);
        }

        [NonEvent]
        public void OnSelectNewTitleImageSmallFailed(Exception exception)
        {
            OnSelectNewTitleImageSmallFailed(exception.FormatException());
        }

        [Event(22, Level = EventLevel.Error, Message = "An error occured while selecting a new small title image: {0}",
            Keywords = Keywords.ASPOSE | Keywords.COMMAND)]
        public void OnSelectNewTitleImageSmallFailed(string errorDetails)
        {
            WriteEvent(22, errorDetails);
        }

        [NonEvent]
        public void OnOpenEpdFileFailed(Exception exception)
        {
            OnOpenEpdFileFailed(exception.FormatException());
        }

        [Event(23, Level = EventLevel.Error, Message = "An error occured during the opening of an EPD file: {0}", Keywords = Keywords.COMMAND)]
        public void OnOpenEpdFileFailed(string errorDetails)
        {
            WriteEvent(23, errorDetails);
        }

        [NonEvent]
        public void OnOpenRecentFailed(Exception exception)
        {
            OnOpenRecentFailed(exception.FormatException());
        }

        [Event(24, Level = EventLevel.Error, Message = "An error occured during the opening of a recent EPD file: {0}",
            Keywords = Keywords.COMMAND)]
        public void OnOpenRecentFailed(string errorDetails)
        {
            WriteEvent(24, errorDetails);
        }

        /// <summary>
        /// Only the exception is converted; bookmarkName is passed through unchanged as the first
        /// payload field.
        /// </summary>
        [NonEvent]
        public void OnReplaceBookmarkTextWithHtmlFailed(string bookmarkName, Exception exception)
        {
            OnReplaceBookmarkTextWithHtmlFailed(bookmarkName, exception.FormatException());
        }

        /// <summary>
        /// Both {0} and {1} appear in the template, so the bookmark name and the error text both
        /// show in the formatted message, in parameter order.
        /// </summary>
        [Event(25, Level = EventLevel.Error,
            Message = "An error occured during text replacement of the bookmark {0}: {1}",
            Keywords = Keywords.ASPOSE)]
        public void OnReplaceBookmarkTextWithHtmlFailed(string bookmarkName, string errorDetails)
        {
            // Matches the (bookmarkName, errorDetails) order of the signature.
            WriteEvent(25, bookmarkName, errorDetails);
        }

        [NonEvent]
        public void OnOpenEpdFileAsyncFailed(Exception exception)
        {
            OnOpenEpdFileAsyncFailed(exception.FormatException());
        }

        [Event(26, Level = EventLevel.Error, Message = "An error occured during EPD opening: {0}",
            Keywords = Keywords.COMMAND)]
        public void OnOpenEpdFileAsyncFailed(string errorDetails)
        {
            WriteEvent(26, errorDetails);
        }

        [NonEvent]
        public void OnDeleteRowFailed(Exception exception)
        {
            OnDeleteRowFailed(exception.FormatException());
        }

        /// <summary>
        /// Unlike event 12 for adding a row, this row-removal event is tagged ASPOSE rather than
        /// COMMAND.
        /// </summary>
        [Event(27, Level = EventLevel.Error,
            Message = "An error occured while removing a row from a standard table: {0}",
            Keywords = Keywords.ASPOSE)]
        public void OnDeleteRowFailed(string errorDetails)
        {
            WriteEvent(27, errorDetails);
        }

        [NonEvent]
        public void OnRegenerateStandardTableFailed(Exception exception)
        {
            OnRegenerateStandardTableFailed(exception.FormatException());
        }

        [Event(28, Level = EventLevel.Error, Message = "An error occured during regeneration of a standard table: {0}",
            Keywords = Keywords.ASPOSE)]
        public void OnRegenerateStandardTableFailed(string errorDetails)
        {
            WriteEvent(28, errorDetails);
        }

        [NonEvent]
        public void OnGetContentOfBookmarkFailed(Exception exception)
        {
            OnGetContentOfBookmarkFailed(exception.FormatException());
        }

        /// <summary>
        /// Warning is level 3, below Error (2) and Critical (1). A listener enabled at Warning
        /// receives this event as well as every Error and Critical event here, but not
        /// Informational (4).
        /// </summary>
        [Event(29, Level = EventLevel.Warning, Message = "An error occured during bookmark content retrieval: {0}",
            Keywords = Keywords.ASPOSE)]
        public void OnGetContentOfBookmarkFailed(string errorDetails)
        {
            WriteEvent(29, errorDetails);
        }

        [NonEvent]
        public void OnSyncStandardTableFailed(Exception exception)
        {
            OnSyncStandardTableFailed(exception.FormatException());
        }

        [Event(30, Level = EventLevel.Warning, Message = "An error occured while syncing an aspose table: {0}",
            Keywords = Keywords.ASPOSE)]
        public void OnSyncStandardTableFailed(string errorDetails)
        {
            WriteEvent(30, errorDetails);
        }

        /// <summary>
        /// Here the [Event] overload comes before its [NonEvent] wrapper; declaration order in the
        /// class has no effect. The template shows only the id, so the error text appears only as
        /// the second payload field.
        /// </summary>
        [Event(31, Level = EventLevel.Error, Message = "An error occured during storing EPD (id = {0}) to server.",
            Keywords = Keywords.EPD)]
        public void StoreEpdFailed(int epdId, string error)
        {
            // The payload is (int, string) in signature order. The id is kept as an integer field
            // rather than being folded into the error text.
            WriteEvent(31, epdId, error);
        }

        [NonEvent]
        public void StoreEpdFailed(int epdId, Exception error)
        {
            // The exception is formatted and the id is passed through, so both overloads produce
            // the same event 31 payload.
            StoreEpdFailed(epdId, error.FormatException());
        }

        /// <summary>
        /// EPD is keyword bit 16. Events 31 to 33 are the only events in this class that carry it.
        /// </summary>
        [Event(32, Level = EventLevel.Error, Message = "An error occured during loading EPD (id = {0}) from server.",
            Keywords = Keywords.EPD)]
        public void LoadServerEpdFailed(int epdId, string error)
        {
            WriteEvent(32, epdId, error);
        }

        [NonEvent]
        public void LoadServerEpdFailed(int epdId, Exception error)
        {
            LoadServerEpdFailed(epdId, error.FormatException());
        }

        [Event(33, Level = EventLevel.Error, Message = "An error occured during the execution of uploading an epd.",
            Keywords = Keywords.EPD)]
        public void FailedToExecuteEpdUplodProcess(string error)
        {
            // The template has no placeholder, so the formatted message is the same for every
            // call; the error text is carried only in the payload.
            WriteEvent(33, error);
        }

        [NonEvent]
        public void FailedToExecuteEpdUplodProcess(Exception error)
        {
            FailedToExecuteEpdUplodProcess(error.FormatException());
        }

        [NonEvent]
        public void OnAirSpaceScrollFixedCrashed(Exception exception)
        {
            OnAirSpaceScrollFixedCrashed(exception.FormatException());
        }

        /// <summary>
        /// CLIENT is keyword bit 4. This failure is logged at Warning, not Error.
        /// </summary>
        [Event(34, Level = EventLevel.Warning,
            Message = "An error occured during the mitigation of an airspace problem fix: {0}",
            Keywords = Keywords.CLIENT)]
        public void OnAirSpaceScrollFixedCrashed(string errorDetails)
        {
            WriteEvent(34, errorDetails);
        }

        [NonEvent]
        public void OnFailedOpenEpdDocumentOnStart(Exception exception)
        {
            OnFailedOpenEpdDocumentOnStart(exception.FormatException());
        }

        [Event(35, Level = EventLevel.Error, Message = "An error occured on startup while opening an EPD file: {0}",
            Keywords = Keywords.CLIENT)]
        public void OnFailedOpenEpdDocumentOnStart(string errorDetails)
        {
            WriteEvent(35, errorDetails);
        }

        [NonEvent]
        public void OnPreviewDocumentRenderingError(Exception exception)
        {
            OnPreviewDocumentRenderingError(exception.FormatException());
        }

        /// <summary>
        /// ASPOSE | CLIENT gives 2 | 4 = 6, so either keyword enables this event.
        /// </summary>
        [Event(36, Level = EventLevel.Error, Message = "An error occured during preview document rendering: {0}",
            Keywords = Keywords.ASPOSE | Keywords.CLIENT)]
        public void OnPreviewDocumentRenderingError(string errorDetails)
        {
            WriteEvent(36, errorDetails);
        }

        [NonEvent]
        public void OnRefreshRenderedDocumentFailed(Exception exception)
        {
            OnRefreshRenderedDocumentFailed(exception.FormatException());
        }

        [Event(37, Level = EventLevel.Error, Message = "An error occured during word document refresh: {0}",
            Keywords = Keywords.ASPOSE | Keywords.CLIENT)]
        public void OnRefreshRenderedDocumentFailed(string errorDetails)
        {
            WriteEvent(37, errorDetails);
        }

        [NonEvent]
        public void OnShowNextConflictCommandFailed(Exception exception)
        {
            OnShowNextConflictCommandFailed(exception.FormatException());
        }

        [Event(38, Level = EventLevel.Error, Message = "An error occured during conflict navigation: {0}",
            Keywords = Keywords.CLIENT)]
        public void OnShowNextConflictCommandFailed(string errorDetails)
        {
            WriteEvent(38, errorDetails);
        }

        [NonEvent]
        public void OnApplyParagraphBordersFailed(Exception exception)
        {
            OnApplyParagraphBordersFailed(exception.FormatException());
        }

        [Event(39, Level = EventLevel.Error, Message = "An error occured during the aplplication of an aspose border: {0}",
            Keywords = Keywords.ASPOSE | Keywords.CLIENT)]
        public void OnApplyParagraphBordersFailed(string errorDetails)
        {
            WriteEvent(39, errorDetails);
        }

        [NonEvent]
        public void ApplyParagraphFormatFailed(Exception exception)
        {
            ApplyParagraphFormatFailed(exception.FormatException());
        }

        [Event(40, Level = EventLevel.Warning,
            Message = "An error occured during FormatKeeper.ApplyParagraphFormat: {0}", Keywords = Keywords.ASPOSE | Keywords.CLIENT)]
        public void ApplyParagraphFormatFailed(string errorDetails)
        {
            WriteEvent(40, errorDetails);
        }

        [NonEvent]
        public void OnImageSizeKeeperStuffFailed(Exception exception)
        {
            OnImageSizeKeeperStuffFailed(exception.FormatException());
        }

        [Event(41, Level = EventLevel.Error, Message = "An error occured during ImageSizeKeeper stuff happening: {0}",
            Keywords = Keywords.ASPOSE | Keywords.CLIENT)]
        public void OnImageSizeKeeperStuffFailed(string errorDetails)
        {
            WriteEvent(41, errorDetails);
        }

        [NonEvent]
        public void LoginFailed(Exception exception)
        {
            LoginFailed(exception.FormatException());
        }

        [Event(42, Level = EventLevel.Error, Message = "The login request to the server failed: {0}",
            Keywords = Keywords.CLIENT)]
        public void LoginFailed(string errorDetails)
        {
            WriteEvent(42, errorDetails);
        }

        [NonEvent]
        public void OnContactLoadFailed(Exception exception)
        {
            // The null-conditional operator yields null for a null exception. That gives the same
            // result as calling FormatException directly, which also returns null on null.
            OnContactLoadFailed(exception?.FormatException());
        }

        [Event(43, Level = EventLevel.Warning, Message = "The loading of contacts failed: {0}",
            Keywords = Keywords.CLIENT)]
        public void OnContactLoadFailed(string errorDetails)
        {
            WriteEvent(43, errorDetails);
        }

        /// <summary>
        /// EventSource reads a nested class named Keywords to put the keyword names into its
        /// manifest. Each constant occupies a distinct bit, so combinations never overlap.
        /// </summary>
        public class Keywords
        {
            /// <summary>
            /// The values double each time (1, 2, 4, 8, 16), so each is a single bit; a new keyword
            /// would take the next free bit, 32.
            /// </summary>
            public const EventKeywords DIAGNOSTIC = (EventKeywords) 1;
            public const EventKeywords ASPOSE = (EventKeywords) 2;
            public const EventKeywords CLIENT = (EventKeywords) 4;
            public const EventKeywords COMMAND = (EventKeywords) 8;
            public const EventKeywords EPD = (EventKeywords) 16;
        }
    }
}
