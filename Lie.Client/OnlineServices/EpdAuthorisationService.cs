/*
 * Wraps the remote authorisation operations (list, email check, add, store and delete) for an
 * iEpd2LanguageId behind one shared proxy instance. Every operation comes in three shapes. A
 * blocking call hands a lambda over the service interface to the base class's Run. A callback
 * overload hands the same lambda to RunAsync along with a ServiceCallback. A Task overload wraps
 * the blocking call in Task.Factory.StartNew. All calls pass the current Authentication user name
 * and password, the flag true and ApplicationVersion, so callers must set those credentials before
 * invoking anything here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Interfaces.Services;
using VeldaZo.Objects;

namespace Lie.Client.OnlineServices
{
    /// <summary>
    /// Makes the debugger step over these thin forwarding methods instead of into them.
    /// </summary>
    [DebuggerStepThrough]
    public sealed class EpdAuthorisationService : HttpProxyBase<IEpdAuthorisationService>, IEpdAuthorisationService
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static EpdAuthorisationService _instance;

        private EpdAuthorisationService()
        {
        }

        /// <summary>
        /// Creates the proxy on first access through the null-coalescing assignment and returns
        /// that same object on every later read.
        /// </summary>
        public static EpdAuthorisationService Instance
        {
            get { return _instance ?? (_instance = new EpdAuthorisationService()); }
        }

        public IList<EpdAuthorisationListEntryPoco> GetEpdAuthorisationList(int iEpd2LanguageId)
        {
            // Credentials are read from Authentication each time this runs, so a changed login
            // applies to the next call without recreating the proxy.
            return Run(s => s.GetEpdAuthorisationList(iEpd2LanguageId), Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void GetEpdAuthorisationListAsync(int iEpd2LanguageId, ServiceCallback<IList<EpdAuthorisationListEntryPoco>> getEpdAuthorisationListAsyncCompleted)
        {
            // The credentials are read when RunAsync is called, not when the callback fires; the
            // outcome is delivered through the given ServiceCallback.
            RunAsync(s => s.GetEpdAuthorisationList(iEpd2LanguageId), getEpdAuthorisationListAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        /// <summary>
        /// This overload differs from the callback version only by its parameter list. It returns a
        /// Task whose result is whatever the blocking GetEpdAuthorisationList returns, and any
        /// exception from that call surfaces through the task.
        /// </summary>
        public Task<IList<EpdAuthorisationListEntryPoco>> GetEpdAuthorisationListAsync(int iEpd2LanguageId)
        {
            // Because the blocking method runs inside the task, the credentials are read when the
            // task starts, not when this method returns.
            return Task.Factory.StartNew(() => GetEpdAuthorisationList(iEpd2LanguageId));
        }

        public EpdAuthorisationListEntryPoco CheckEpdAuthorisationEmail(int iEpd2LanguageId, string email)
        {
            // The language id and email are sent as given, with no null or empty check on this
            // side.
            return Run(s => s.CheckEpdAuthorisationEmail(iEpd2LanguageId,email), Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void CheckEpdAuthorisationEmailAsync(int iEpd2LanguageId, string email, ServiceCallback<EpdAuthorisationListEntryPoco> checkEpdAuthorisationEmailAsyncCompleted)
        {
            RunAsync(s => s.CheckEpdAuthorisationEmail(iEpd2LanguageId, email), checkEpdAuthorisationEmailAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<EpdAuthorisationListEntryPoco> CheckEpdAuthorisationEmailAsync(int iEpd2LanguageId, string email)
        {
            return Task.Factory.StartNew(() => CheckEpdAuthorisationEmail(iEpd2LanguageId, email));
        }

        public AddAuthorisationResultType AddEpdAuthorisation(EpdAuthorisationListEntryPoco authorisationPoco)
        {
            return Run(s => s.AddEpdAuthorisation(authorisationPoco), Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void AddEpdAuthorisationAsync(EpdAuthorisationListEntryPoco authorisationPoco, ServiceCallback<AddAuthorisationResultType> addEpdAuthorisationAsyncCompleted)
        {
            RunAsync(s => s.AddEpdAuthorisation(authorisationPoco), addEpdAuthorisationAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<AddAuthorisationResultType> AddEpdAuthorisationAsync(EpdAuthorisationListEntryPoco authorisationPoco)
        {
            // The poco is captured by reference, so edits the caller makes to it before the task
            // runs are included in what is sent.
            return Task.Factory.StartNew(() => AddEpdAuthorisation(authorisationPoco));
        }
        
        public EpdAuthorisationStoreResult StoreEpdAuthorisation(EpdAuthorisationListEntryPoco authorisationPoco)
        {
            return Run(s => s.StoreEpdAuthorisation(authorisationPoco), Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void StoreEpdAuthorisationAsync(EpdAuthorisationListEntryPoco authorisationPoco, ServiceCallback<EpdAuthorisationStoreResult> storeEpdAuthorisationAsyncCompleted)
        {
            RunAsync(s => s.StoreEpdAuthorisation(authorisationPoco), storeEpdAuthorisationAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<EpdAuthorisationStoreResult> StoreEpdAuthorisationAsync(EpdAuthorisationListEntryPoco authorisationPoco)
        {
            return Task.Factory.StartNew(() => StoreEpdAuthorisation(authorisationPoco));
        }
        

        public EpdResultType DeleteEpdAuthorisation(int iEpd2LanguageId, Guid userId)
        {
            return Run(s => s.DeleteEpdAuthorisation(iEpd2LanguageId, userId), Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void DeleteEpdAuthorisationAsync(int iEpd2LanguageId, Guid userId, ServiceCallback<EpdResultType> deleteEpdAuthorisationAsyncCompleted)
        {
            RunAsync(s => s.DeleteEpdAuthorisation(iEpd2LanguageId, userId), deleteEpdAuthorisationAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<EpdResultType> DeleteEpdAuthorisationAsync(int iEpd2LanguageId, Guid userId)
        {
            return Task.Factory.StartNew(() => DeleteEpdAuthorisation(iEpd2LanguageId, userId));
        }
    }
}
