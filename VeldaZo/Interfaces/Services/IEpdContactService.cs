/*
 * Service contract for contacts: GetContactList takes no arguments, and modification requests are
 * listed per EPD language id, filtered by two flags for the declaration owner and the LCA author.
 * New requests are sent with logo bytes and answered with an EpdResultType. Faults arrive as
 * EcoEpdFault.
 */
using VeldaZo.Exceptions;
using VeldaZo.Enums;
using VeldaZo.Objects;
using System.Collections.Generic;
using System.ServiceModel;
using VeldaZo.Tools;

namespace VeldaZo.Interfaces.Services
{
    [ServiceContract]
    [ServiceKnownType("GetKnownTypes", typeof(KnownTypesCache))]
    public interface IEpdContactService
    {
        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        IList<LegalPersonPoco> GetContactList();

        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        IList<ContactModificationRequestPoco> GetContactModificationRequestList(int iEpd2LanguageId, bool bForDeclarationOwner, bool bForLcaAuthor);

        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        EpdResultType AddContactModificationRequest(ContactModificationRequestPoco contactModificationRequestPoco, byte[] logoFile);
    }
}
