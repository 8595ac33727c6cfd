// Stand-in for the EPD server: the contact service — the contact library (declaration owners and LCA
// authors) and the requests to change or add a contact for an EPD. A request waits InProcess for the EPD
// office; one made by an administrator of the server is accepted at once, which raises the contact's
// ContactInfoVersion.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Interfaces.Services;
using VeldaZo.Tools;

namespace EpdServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class EpdContactService : IEpdContactService
    {
        public IList<LegalPersonPoco> GetContactList()
        {
            Data.Authenticate();
            lock (Data.Sync)
            {
                return Data.State.Contacts.DeepCopy();
            }
        }

        public IList<ContactModificationRequestPoco> GetContactModificationRequestList(int iEpd2LanguageId, bool bForDeclarationOwner, bool bForLcaAuthor)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                Data.OpenDocument(user, iEpd2LanguageId);
                return Data.State.Requests.Where(r => r.Epd2LanguageId == iEpd2LanguageId && ((bForDeclarationOwner && r.DeclarationOwnerId.HasValue) || (bForLcaAuthor && r.LcaAuthorId.HasValue)))
                           .ToList().DeepCopy();
            }
        }

        public EpdResultType AddContactModificationRequest(ContactModificationRequestPoco contactModificationRequestPoco, byte[] logoFile)
        {
            User user = Data.Authenticate();
            ContactModificationRequestPoco request = contactModificationRequestPoco;
            if (request == null || string.IsNullOrWhiteSpace(request.Name) || string.IsNullOrWhiteSpace(request.Country) || request.ContactModificationRequestType == ContactModificationRequestType.None)
            {
                return EpdResultType.InvalidData;
            }
            lock (Data.Sync)
            {
                EpdDocumentPoco document = Data.OpenDocument(user, request.Epd2LanguageId);
                if (!Data.CanEdit(user, document))
                {
                    return EpdResultType.UserNotAuthorized;
                }
                bool modification = request.ContactModificationRequestType == ContactModificationRequestType.Modification;
                if (modification && request.LcaAuthorId.HasValue && document.Authors.All(a => a.Id != request.LcaAuthorId.Value))
                {
                    return EpdResultType.AuthorNotFound;
                }
                if (modification && request.DeclarationOwnerId.HasValue && document.Owners.All(o => o.Id != request.DeclarationOwnerId.Value))
                {
                    return EpdResultType.NotFound;
                }
                LegalPersonPoco contact = Data.State.Contacts.FirstOrDefault(c => c.ContactInfoId == request.ContactInfoId);
                if (modification && contact == null)
                {
                    return EpdResultType.NotFound;
                }

                if (logoFile != null)
                {
                    request.LogoId = Guid.NewGuid();
                    File.WriteAllBytes(Data.FilePath("logos", request.LogoId), logoFile);
                }
                request.LastChangedDate = DateTime.Now;
                request.State = ContactModificationRequestState.InProcess;
                if (user.IsAdministrator)
                {
                    Accept(request, contact);
                }
                Data.State.Requests.Add(request);
                Data.Save();
                return EpdResultType.Succeeded;
            }
        }

        private static void Accept(ContactModificationRequestPoco request, LegalPersonPoco contact)
        {
            if (contact == null)
            {
                contact = new LegalPersonPoco { Id = Guid.NewGuid(), ContactInfoId = Data.NextId() };
                Data.State.Contacts.Add(contact);
            }
            contact.Name = request.Name;
            contact.Street = request.Street;
            contact.HouseNumber = request.HouseNumber;
            contact.PostalCode = request.PostalCode;
            contact.City = request.City;
            contact.Country = request.Country;
            contact.Email = request.Email;
            contact.Phone = request.Phone;
            contact.Fax = request.Fax;
            contact.Website = request.Website;
            contact.Logo = request.Logo;
            contact.LogoId = request.LogoId ?? contact.LogoId;
            contact.ContactInfoVersion++;
            contact.LastChangedDate = request.LastChangedDate;
            request.ContactInfoId = contact.ContactInfoId;
            request.State = ContactModificationRequestState.Accepted;
        }
    }
}
