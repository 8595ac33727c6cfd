/*
 * Client-side proxy that asks a remote service to move the entry identified by an int
 * iEpd2LanguageId into the verification, approval or review state. Each transition has a blocking
 * form through Run, a callback form through RunAsync and a Task form that wraps the blocking one.
 * All three pass the authenticated user name, password and application version, read at call time.
 * The server's EpdStatusChangeResult is returned to the caller.
 */
using System.Threading.Tasks;
using Talsara.Services.WsHttp;
using Lie.Client.OnlineServices;
using VeldaZo;
using VeldaZo.Objects;
using VeldaZo.Interfaces.Services;

namespace Lie.Client.OnlineServices
{
    /// <summary>
    /// The debugger steps over these forwarding methods instead of into them.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public sealed class EpdStatusService : HttpProxyBase<IEpdStatusService>, IEpdStatusService
    {
        /// <summary>
        /// Shared proxy; null until Instance is first read.
        /// </summary>
        private static EpdStatusService _instance;

        /// <summary>
        /// Private so that the proxy is obtained only through Instance.
        /// </summary>
        private EpdStatusService()
            : base()
        {
        }

        public static EpdStatusService Instance
        {
            get
            {
                // Lazily creates the proxy on the first read and returns the same object
                // afterwards.
                return _instance ?? (_instance = new EpdStatusService());
            }
        }
        #region IEpdStatusService Members

        public EpdStatusChangeResult ChangeEpdStateToVerification(int iEpd2LanguageId, bool bTermsOfUseAccepted)
        {
            // Unlike the other transitions, this one also sends whether the terms of use were
            // accepted; the flag is forwarded as given.
            return Run((IEpdStatusService service) =>
            {
				return service.ChangeEpdStateToVerification(iEpd2LanguageId, bTermsOfUseAccepted);
            }, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void ChangeEpdStateToVerificationAsync(int iEpd2LanguageId, bool bTermsOfUseAccepted, ServiceCallback<EpdStatusChangeResult> changeEpdStateToVerificationAsyncCompleted)
        {
			// Returns void, so the transition result reaches the caller only through the callback.
			RunAsync((IEpdStatusService service) =>
            {
				return service.ChangeEpdStateToVerification(iEpd2LanguageId, bTermsOfUseAccepted);
			}, changeEpdStateToVerificationAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<EpdStatusChangeResult> ChangeEpdStateToVerificationAsync(int iEpd2LanguageId, bool bTermsOfUseAccepted)
        {
            // Queues the blocking call on the current task scheduler; a remote exception is
            // rethrown when the task is awaited.
            return Task.Factory.StartNew(() => ChangeEpdStateToVerification(iEpd2LanguageId, bTermsOfUseAccepted));
        }

        public EpdStatusChangeResult ChangeEpdStateToApproval(int iEpd2LanguageId)
        {
            // Only the language id is sent for this transition.
            return Run((IEpdStatusService service) =>
            {
				return service.ChangeEpdStateToApproval(iEpd2LanguageId);
            }, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void ChangeEpdStateToApprovalAsync(int iEpd2LanguageId, ServiceCallback<EpdStatusChangeResult> changeEpdStateToApprovalAsyncCompleted)
        {
			RunAsync((IEpdStatusService service) =>
            {
				return service.ChangeEpdStateToApproval(iEpd2LanguageId);
			}, changeEpdStateToApprovalAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<EpdStatusChangeResult> ChangeEpdStateToApprovalAsync(int iEpd2LanguageId)
        {
            // Task wrapper around the blocking approval call.
            return Task.Factory.StartNew(() => ChangeEpdStateToApproval(iEpd2LanguageId));
        }

        public EpdStatusChangeResult ChangeEpdStateToReview(int iEpd2LanguageId)
        {
            return Run((IEpdStatusService service) =>
            {
				// Same shape as the approval transition, targeting the review state.
				return service.ChangeEpdStateToReview(iEpd2LanguageId);
            }, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void ChangeEpdStateToReviewAsync(int iEpd2LanguageId, ServiceCallback<EpdStatusChangeResult> changeEpdStateToReviewAsyncCompleted)
        {
			RunAsync((IEpdStatusService service) =>
            {
				return service.ChangeEpdStateToReview(iEpd2LanguageId);
			}, changeEpdStateToReviewAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<EpdStatusChangeResult> ChangeEpdStateToReviewAsync(int iEpd2LanguageId)
        {
            // Task wrapper around the blocking review call.
            return Task.Factory.StartNew(() => ChangeEpdStateToReview(iEpd2LanguageId));
        }

        #endregion
    }
}
