// Stand-in for the EPD server: the authorisation service — the users of each EPD with their roles. Its
// responsible person and administrators manage them; a user unknown to the server is kept as invited; the
// responsible person stays.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Interfaces.Services;
using VeldaZo.Objects;
using VeldaZo.Tools;

namespace EpdServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class EpdAuthorisationService : IEpdAuthorisationService
    {
        public IList<EpdAuthorisationListEntryPoco> GetEpdAuthorisationList(int iEpd2LanguageId)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                Data.OpenDocument(user, iEpd2LanguageId);
                bool manages = Data.CanManageUsers(user, iEpd2LanguageId);
                return Data.State.Authorisations.Where(a => a.Epd2LanguageId == iEpd2LanguageId).Select(a =>
                {
                    EpdAuthorisationListEntryPoco entry = a.DeepCopy();
                    entry.CanEdit = entry.CanDelete = manages && a.EpdRole != EpdRoleType.ResponsiblePerson;
                    return entry;
                }).ToList();
            }
        }

        /// <summary>
        /// The user with this e-mail (a user of the server or one invited before) with the role on this
        /// EPD, or null when the address is unknown.
        /// </summary>
        public EpdAuthorisationListEntryPoco CheckEpdAuthorisationEmail(int iEpd2LanguageId, string email)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                Data.OpenDocument(user, iEpd2LanguageId);
                User known = Data.Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
                EpdAuthorisationListEntryPoco invited = Data.State.Authorisations.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
                if (known != null)
                {
                    invited = new EpdAuthorisationListEntryPoco { UserId = known.Id, Email = known.Email, FirstName = known.FirstName, LastName = known.LastName, LanguageCode = known.LanguageCode, Gender = known.Gender };
                }
                if (invited == null)
                {
                    return null;
                }
                EpdAuthorisationListEntryPoco entry = invited.DeepCopy();
                entry.EpdRole = Data.RoleOf(iEpd2LanguageId, invited.UserId);
                entry.Id = 0;
                entry.Epd2LanguageId = iEpd2LanguageId;
                return entry;
            }
        }

        public AddAuthorisationResultType AddEpdAuthorisation(EpdAuthorisationListEntryPoco authorisationPoco)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                int epdId = authorisationPoco.Epd2LanguageId;
                Data.OpenDocument(user, epdId);
                Data.Demand(Data.CanManageUsers(user, epdId), "You may not manage the users of this EPD.");
                if (Data.State.Authorisations.Any(a => a.Epd2LanguageId == epdId && (a.UserId == authorisationPoco.UserId || string.Equals(a.Email, authorisationPoco.Email, StringComparison.OrdinalIgnoreCase))))
                {
                    return AddAuthorisationResultType.UserAlreadyAssigned;
                }

                EpdAuthorisationListEntryPoco entry = authorisationPoco;
                entry.Id = Data.NextId();
                entry.CanEdit = entry.CanDelete = entry.IsRequested = false;
                User known = Data.Users.FirstOrDefault(u => u.Id == entry.UserId || string.Equals(u.Email, entry.Email, StringComparison.OrdinalIgnoreCase));
                // Someone the server doesn't know is invited (the real server mails an invitation).
                entry.IsInvited = known == null;
                entry.UserId = known != null ? known.Id : entry.UserId != Guid.Empty ? entry.UserId : Guid.NewGuid();
                Data.State.Authorisations.Add(entry);
                Data.Save();
                return AddAuthorisationResultType.Success;
            }
        }

        /// <summary>
        /// Changes a user's role; a user who no longer may edit loses the EPD's lock.
        /// </summary>
        public EpdAuthorisationStoreResult StoreEpdAuthorisation(EpdAuthorisationListEntryPoco authorisationPoco)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                int epdId = authorisationPoco.Epd2LanguageId;
                Data.OpenDocument(user, epdId);
                Data.Demand(Data.CanManageUsers(user, epdId), "You may not manage the users of this EPD.");
                EpdAuthorisationListEntryPoco entry = Data.State.Authorisations.FirstOrDefault(a => a.Epd2LanguageId == epdId && (a.Id == authorisationPoco.Id || a.UserId == authorisationPoco.UserId));
                if (entry == null)
                {
                    return new EpdAuthorisationStoreResult { Result = EpdResultType.NotFound, ResultText = "The user is not assigned to this EPD." };
                }
                if ((entry.EpdRole == EpdRoleType.ResponsiblePerson) != (authorisationPoco.EpdRole == EpdRoleType.ResponsiblePerson) || authorisationPoco.EpdRole == EpdRoleType.None)
                {
                    return new EpdAuthorisationStoreResult { Result = EpdResultType.Failed, ResultText = "The EPD keeps exactly one responsible person, and every user has a role." };
                }

                entry.EpdRole = authorisationPoco.EpdRole;
                EpdRecord record = Data.Record(epdId);
                bool unlocked = record.LockedBy == entry.UserId && entry.EpdRole < EpdRoleType.Editor;
                if (unlocked)
                {
                    record.LockedBy = null;
                }
                Data.Save();
                return unlocked
                           ? new EpdAuthorisationStoreResult { Result = EpdResultType.SuccessLockingRemoved, ResultText = "The role was changed and the user's lock on the EPD removed." }
                           : new EpdAuthorisationStoreResult { Result = EpdResultType.Succeeded, ResultText = "The role was changed." };
            }
        }

        public EpdResultType DeleteEpdAuthorisation(int iEpd2LanguageId, Guid userId)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                Data.OpenDocument(user, iEpd2LanguageId);
                Data.Demand(Data.CanManageUsers(user, iEpd2LanguageId), "You may not manage the users of this EPD.");
                EpdAuthorisationListEntryPoco entry = Data.State.Authorisations.FirstOrDefault(a => a.Epd2LanguageId == iEpd2LanguageId && a.UserId == userId);
                if (entry == null)
                {
                    return EpdResultType.NotFound;
                }
                if (entry.EpdRole == EpdRoleType.ResponsiblePerson)
                {
                    return EpdResultType.Failed;
                }
                Data.State.Authorisations.Remove(entry);
                Data.Save();
                return EpdResultType.Succeeded;
            }
        }
    }
}
