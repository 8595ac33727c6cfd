/*
 * Client-side proxy for a remote contact service. It fetches the contact list, fetches contact
 * modification requests for an int iEpd2LanguageId filtered by two flags, and submits a new
 * modification request with logo bytes. As in the other proxies, each operation has a blocking
 * form through Run, a callback form through RunAsync and a Task form that wraps the blocking one.
 * The authenticated credentials and application version are read at each call and passed to the
 * base class.
 */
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
    /// The debugger steps over these forwarding methods instead of into them.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public sealed class EpdContactService : HttpProxyBase<IEpdContactService>, IEpdContactService
    {
        /// <summary>
        /// Shared proxy; null until Instance is first read.
        /// </summary>
        private static EpdContactService _instance;

        /// <summary>
        /// Private so that instances come only from Instance.
        /// </summary>
        private EpdContactService()
            : base()
        {
        }

        public static EpdContactService Instance
        {
            get
            {
                // Builds the proxy lazily on first access and reuses it afterwards.
                return _instance ?? (_instance = new EpdContactService());
            }
        }
        #region IEpdContactService Members

        public IList<LegalPersonPoco> GetContactList()
        {
            // Takes no arguments; the server decides which contacts to return, with only the
            // credentials passed along.
            return Run((IEpdContactService service) =>
            {
				return service.GetContactList();
            }, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void GetContactListAsync(ServiceCallback<IList<LegalPersonPoco>> getContactListAsyncCompleted)
        {
			// Void overload: the contact list or failure arrives only through the callback handed
			// to RunAsync.
			RunAsync((IEpdContactService service) =>
            {
				return service.GetContactList();
			}, getContactListAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<IList<LegalPersonPoco>> GetContactListAsync()
        {
            // Queues the blocking call on the current task scheduler; remote failures surface when
            // the task is awaited.
            return Task.Factory.StartNew(() => GetContactList());
        }

        public IList<ContactModificationRequestPoco> GetContactModificationRequestList(int iEpd2LanguageId, bool bForDeclarationOwner, bool bForLcaAuthor)
        {
            // Both flags are forwarded unchanged with the language id.
            return Run((IEpdContactService service) =>
            {
				return service.GetContactModificationRequestList(iEpd2LanguageId, bForDeclarationOwner, bForLcaAuthor);
            }, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void GetContactModificationRequestListAsync(int iEpd2LanguageId, bool bForDeclarationOwner, bool bForLcaAuthor, ServiceCallback<IList<ContactModificationRequestPoco>> getContactModificationRequestListAsyncCompleted)
        {
			RunAsync((IEpdContactService service) =>
            {
				return service.GetContactModificationRequestList(iEpd2LanguageId, bForDeclarationOwner, bForLcaAuthor);
			}, getContactModificationRequestListAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<IList<ContactModificationRequestPoco>> GetContactModificationRequestListAsync(int iEpd2LanguageId, bool bForDeclarationOwner, bool bForLcaAuthor)
        {
            // Task wrapper around the blocking request-list call.
            return Task.Factory.StartNew(() => GetContactModificationRequestList(iEpd2LanguageId, bForDeclarationOwner, bForLcaAuthor));
        }

        public EpdResultType AddContactModificationRequest(ContactModificationRequestPoco contactModificationRequestPoco, byte[] logoFile)
        {
            // The request poco and the logo bytes are sent together in one remote call; the
            // outcome comes back as an EpdResultType.
            return Run((IEpdContactService service) =>
            {
				return service.AddContactModificationRequest(contactModificationRequestPoco, logoFile);
            }, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void AddContactModificationRequestAsync(ContactModificationRequestPoco contactModificationRequestPoco, byte[] logoFile, ServiceCallback<EpdResultType> addContactModificationRequestAsyncCompleted)
        {
			// Result delivered only through the supplied callback.
			RunAsync((IEpdContactService service) =>
            {
				return service.AddContactModificationRequest(contactModificationRequestPoco, logoFile);
			}, addContactModificationRequestAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<EpdResultType> AddContactModificationRequestAsync(ContactModificationRequestPoco contactModificationRequestPoco, byte[] logoFile)
        {
            // Task wrapper around the blocking add call.
            return Task.Factory.StartNew(() => AddContactModificationRequest(contactModificationRequestPoco, logoFile));
        }

        #endregion
    }
}
