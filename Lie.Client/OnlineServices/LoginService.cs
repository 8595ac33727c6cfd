/*
 * Checks the current login against the service, lists downloadable Epd entries and downloads a
 * single file by id, all through the same shared proxy. No operation takes credential arguments;
 * the user name and password come from Authentication at call time, alongside true and
 * ApplicationVersion. Each operation is offered as a blocking call, with a ServiceCallback, or as
 * a Task wrapping the blocking call.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using VeldaZo;
using VeldaZo.Interfaces.Services;

namespace Lie.Client.OnlineServices
{
    [DebuggerStepThrough]
    public sealed class LoginService : HttpProxyBase<ILoginService>, ILoginService
    {
        private static LoginService _instance;

        private LoginService()
        {
        }

        public static LoginService Instance
        {
            // Created lazily and then shared by all callers.
            get { return _instance ?? (_instance = new LoginService()); }
        }

        public UserPoco CheckCredentials()
        {
            // Returns the UserPoco the service gives for the credentials currently held in
            // Authentication, so set those before calling.
            return Run(s => s.CheckCredentials(), Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void CheckCredentialsAsync(ServiceCallback<UserPoco> checkCredentialsAsyncCompleted)
        {
            RunAsync(s => s.CheckCredentials(), checkCredentialsAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<UserPoco> CheckCredentialsAsync()
        {
            // Exceptions from CheckCredentials surface through the returned task rather than being
            // thrown here.
            return Task.Factory.StartNew(() => CheckCredentials());
        }

        public IList<EpdDownloadListEntryPoco> GetDownloadList()
        {
            return Run(s => s.GetDownloadList(), Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void GetDownloadListAsync(ServiceCallback<IList<EpdDownloadListEntryPoco>> getDownloadListAsyncCompleted)
        {
            RunAsync(s => s.GetDownloadList(), getDownloadListAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<IList<EpdDownloadListEntryPoco>> GetDownloadListAsync()
        {
            return Task.Factory.StartNew(() => GetDownloadList());
        }

        public byte[] DownloadEpdFile(int id)
        {
            // The file comes back as a single byte array, so the whole download is held in memory
            // at once.
            return Run(s => s.DownloadEpdFile(id), Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void DownloadEpdFileAsync(int id, ServiceCallback<byte[]> downloadEpdFileAsyncCompleted)
        {
            RunAsync(s => s.DownloadEpdFile(id), downloadEpdFileAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<byte[]> DownloadEpdFileAsync(int id)
        {
            return Task.Factory.StartNew(() => DownloadEpdFile(id));
        }
    }
}
