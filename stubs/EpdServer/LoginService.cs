// Stand-in for the EPD server: the login service — checks the user named in the credential headers, lists the
// EPDs this user may open and hands out their stored packages.
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Interfaces.Services;

namespace EpdServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class LoginService : ILoginService
    {
        /// <summary>
        /// Null when the user name or the password is wrong.
        /// </summary>
        public UserPoco CheckCredentials()
        {
            User user = Data.FindUser();
            return user == null ? null : user.ToPoco();
        }

        public IList<EpdDownloadListEntryPoco> GetDownloadList()
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                return Data.State.Epds.Select(e => Data.Document(e.Id))
                           .Where(d => Data.CanOpen(user, d))
                           .Select(d => new EpdDownloadListEntryPoco { Id = d.Epd2LanguageId, ProductName = d.ProductName, DeclarationNumber = d.DeclarationNumber })
                           .ToList();
            }
        }

        /// <summary>
        /// An inspector who downloads an EPD awaiting verification starts the verification.
        /// </summary>
        public byte[] DownloadEpdFile(int id)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                EpdDocumentPoco document = Data.OpenDocument(user, id);
                if (user.IsInspector && document.Status == EpdStatus.ToVerification)
                {
                    Data.ChangeDocument(id, d => d.Status = EpdStatus.InVerification);
                }
                return Data.Package(id);
            }
        }
    }
}
