/*
 * Service contract for per-EPD user authorisations, keyed by EPD language id: list them, look one
 * up by email, add, store, and delete by user Guid. Known types come from KnownTypesCache and
 * faults arrive as EcoEpdFault.
 */
using VeldaZo.Exceptions;
using VeldaZo.Enums;
using VeldaZo.Objects;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using VeldaZo.Tools;

namespace VeldaZo.Interfaces.Services
{
    [ServiceContract]
    [ServiceKnownType("GetKnownTypes", typeof(KnownTypesCache))]
    public interface IEpdAuthorisationService
    {
        
        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        IList<EpdAuthorisationListEntryPoco> GetEpdAuthorisationList(int iEpd2LanguageId);

        /// <summary>
        /// Returns a single entry for the email rather than a list.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        EpdAuthorisationListEntryPoco CheckEpdAuthorisationEmail(int iEpd2LanguageId, string email);

        /// <summary>
        /// Returns AddAuthorisationResultType, where Success and UserAlreadyAssigned are the only
        /// values code can name; a zero from the wire deserializes to None.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        AddAuthorisationResultType AddEpdAuthorisation(EpdAuthorisationListEntryPoco authorisationPoco);

        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        EpdAuthorisationStoreResult StoreEpdAuthorisation(EpdAuthorisationListEntryPoco authorisationPoco);

        /// <summary>
        /// Deletion takes the language id and user Guid instead of a whole entry and reports an
        /// EpdResultType.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        EpdResultType DeleteEpdAuthorisation(int iEpd2LanguageId, Guid userId);
    }
}
