// Stand-in for the EPD server: the status service — moves an EPD between the states of its verification by
// role: its responsible person or administrator sends it to verification (terms of use accepted), where it is
// locked to the inspector; an inspector sends it on to approval or back to its authors for review.
using System;
using System.Linq;
using System.ServiceModel;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Interfaces.Services;
using VeldaZo.Objects;

namespace EpdServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class EpdStatusService : IEpdStatusService
    {
        public EpdStatusChangeResult ChangeEpdStateToVerification(int iEpd2LanguageId, bool bTermsOfUseAccepted)
        {
            return Change(iEpd2LanguageId, EpdStatus.ToVerification, (user, role) => user.IsAdministrator || role >= EpdRoleType.Administrator,
                          bTermsOfUseAccepted ? null : "The terms of use must be accepted.", EpdStatus.InProcess, EpdStatus.ToReview);
        }

        public EpdStatusChangeResult ChangeEpdStateToApproval(int iEpd2LanguageId)
        {
            return Change(iEpd2LanguageId, EpdStatus.ToApproval, (user, role) => user.IsInspector, null, EpdStatus.ToVerification, EpdStatus.InVerification);
        }

        public EpdStatusChangeResult ChangeEpdStateToReview(int iEpd2LanguageId)
        {
            return Change(iEpd2LanguageId, EpdStatus.ToReview, (user, role) => user.IsInspector, null, EpdStatus.ToVerification, EpdStatus.InVerification, EpdStatus.ToApproval);
        }

        private static EpdStatusChangeResult Change(int epdId, EpdStatus target, Func<User, EpdRoleType, bool> mayChange, string refusal, params EpdStatus[] from)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                EpdDocumentPoco document = Data.OpenDocument(user, epdId);
                if (!mayChange(user, Data.RoleOf(epdId, user.Id)))
                {
                    return new EpdStatusChangeResult { Result = EpdResultType.UserNotAuthorized, ResultText = string.Format("You may not send this EPD to {0}.", target) };
                }
                if (refusal != null || !from.Contains(document.Status))
                {
                    return new EpdStatusChangeResult { Result = EpdResultType.InvalidData, ResultText = refusal ?? string.Format("An EPD in state {0} can't go to {1}.", document.Status, target) };
                }

                // In verification the EPD is with its inspector (the one it names, else the first one).
                User inspector = Data.Users.FirstOrDefault(u => u.IsInspector && document.Inspector != null && u.Id == document.Inspector.Id) ?? Data.Users.FirstOrDefault(u => u.IsInspector);
                Data.ChangeDocument(epdId, d =>
                {
                    d.Status = target;
                    if (target == EpdStatus.ToVerification && d.Inspector == null && inspector != null)
                    {
                        d.Inspector = inspector.ToPoco();
                    }
                });
                Data.Record(epdId).LockedBy = target == EpdStatus.ToReview ? (Guid?)null : target == EpdStatus.ToVerification ? inspector?.Id : user.Id;
                Data.Save();
                return new EpdStatusChangeResult { Result = EpdResultType.Succeeded, ResultText = string.Format("The EPD is now in state {0}.", target) };
            }
        }
    }
}
