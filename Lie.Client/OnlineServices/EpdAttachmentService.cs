/*
 * Client-side proxy for a remote attachment service, keyed by an int iEpd2LanguageId or by an
 * attachment Guid. It lists, downloads, stores and deletes attachment files. Each operation comes
 * in three forms that reach the same remote method: a blocking call through the base class Run, a
 * callback call through RunAsync, and a Task that wraps the blocking form. Each call passes the
 * authenticated user name, password and application version, read from static members when the
 * call is made. One shared instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talsara.Services.WsHttp;
using Lie.Client.OnlineServices;
using VeldaZo;
using VeldaZo.Objects;
using VeldaZo.Enums;
using VeldaZo.Interfaces.Services;

namespace Lie.Client.OnlineServices
{
    /// <summary>
    /// Applied to the whole class, so the debugger steps over these forwarding methods instead of
    /// into them.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public sealed class EpdAttachmentService : HttpProxyBase<IEpdAttachmentService>, IEpdAttachmentService
    {
        /// <summary>
        /// Shared proxy; null until Instance is first read.
        /// </summary>
        private static EpdAttachmentService _instance;

        /// <summary>
        /// Private so that outside code obtains the proxy only through Instance.
        /// </summary>
        private EpdAttachmentService()
            : base()
        {
        }

        public static EpdAttachmentService Instance
        {
            get
            {
                // Creates the proxy on the first read and returns the stored one on later reads.
                return _instance ?? (_instance = new EpdAttachmentService());
            }
        }
        #region IEpdAttachmentService Members

        public IList<EpdAttachmentListEntryPoco> GetEpdAttachmentList(int iEpd2LanguageId)
        {
            // Run hands the service object to the lambda, which forwards the language id; the
            // credentials are evaluated again on every call, so a later login is picked up by the
            // next request.
            return Run((IEpdAttachmentService service) =>
            {
				return service.GetEpdAttachmentList(iEpd2LanguageId);
            }, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void GetEpdAttachmentListAsync(int iEpd2LanguageId, ServiceCallback<IList<EpdAttachmentListEntryPoco>> getEpdAttachmentListAsyncCompleted)
        {
			// This overload returns void, so the list or any failure reaches the caller only
			// through the supplied callback.
			RunAsync((IEpdAttachmentService service) =>
            {
				return service.GetEpdAttachmentList(iEpd2LanguageId);
			}, getEpdAttachmentListAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<IList<EpdAttachmentListEntryPoco>> GetEpdAttachmentListAsync(int iEpd2LanguageId)
        {
            // Queues the blocking GetEpdAttachmentList on the current task scheduler; an exception
            // from the remote call is stored in the returned task and rethrown on await or Result.
            return Task.Factory.StartNew(() => GetEpdAttachmentList(iEpd2LanguageId));
        }

        public byte[] DownloadEpdAttachmentFile(Guid id)
        {
            // Returns the file content as one byte array for the given Guid.
            return Run((IEpdAttachmentService service) =>
            {
				return service.DownloadEpdAttachmentFile(id);
            }, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void DownloadEpdAttachmentFileAsync(Guid id, ServiceCallback<byte[]> downloadEpdAttachmentFileAsyncCompleted)
        {
			RunAsync((IEpdAttachmentService service) =>
            {
				return service.DownloadEpdAttachmentFile(id);
			}, downloadEpdAttachmentFileAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<byte[]> DownloadEpdAttachmentFileAsync(Guid id)
        {
            // Same Task pattern as the list overload: it wraps the blocking download, so the whole
            // file is held in memory when the task completes.
            return Task.Factory.StartNew(() => DownloadEpdAttachmentFile(id));
        }

        public EpdAttachmentStoreResult StoreEpdAttachment(EpdAttachmentListEntryPoco attachmentPoco, byte[] attachmentFile)
        {
            // Metadata poco and raw file bytes go to the server together in one remote call.
            return Run((IEpdAttachmentService service) =>
            {
				return service.StoreEpdAttachment(attachmentPoco, attachmentFile);
            }, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void StoreEpdAttachmentAsync(EpdAttachmentListEntryPoco attachmentPoco, byte[] attachmentFile, ServiceCallback<EpdAttachmentStoreResult> storeEpdAttachmentAsyncCompleted)
        {
			RunAsync((IEpdAttachmentService service) =>
            {
				return service.StoreEpdAttachment(attachmentPoco, attachmentFile);
			}, storeEpdAttachmentAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<EpdAttachmentStoreResult> StoreEpdAttachmentAsync(EpdAttachmentListEntryPoco attachmentPoco, byte[] attachmentFile)
        {
            // Wraps the blocking store call in a task.
            return Task.Factory.StartNew(() => StoreEpdAttachment(attachmentPoco, attachmentFile));
        }

        public EpdResultType DeleteEpdAttachment(Guid id)
        {
            // Delete reports its outcome as an EpdResultType rather than a store result.
            return Run((IEpdAttachmentService service) =>
            {
				return service.DeleteEpdAttachment(id);
            }, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void DeleteEpdAttachmentAsync(Guid id, ServiceCallback<EpdResultType> deleteEpdAttachmentAsyncCompleted)
        {
			RunAsync((IEpdAttachmentService service) =>
            {
				return service.DeleteEpdAttachment(id);
			}, deleteEpdAttachmentAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<EpdResultType> DeleteEpdAttachmentAsync(Guid id)
        {
            // Wraps the blocking delete call in a task.
            return Task.Factory.StartNew(() => DeleteEpdAttachment(id));
        }

        #endregion
    }
}
