/*
 * Service contract moving an EPD, by language id, to verification, approval or review, each
 * answered with an EpdStatusChangeResult.
 */
using VeldaZo.Exceptions;
using VeldaZo.Objects;
using System.ServiceModel;
using VeldaZo.Tools;

namespace VeldaZo.Interfaces.Services
{
    [ServiceContract]
    [ServiceKnownType("GetKnownTypes", typeof(KnownTypesCache))]
    public interface IEpdStatusService
    {
        /// <summary>
        /// Only this transition also takes a flag saying whether the terms of use were accepted.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        EpdStatusChangeResult ChangeEpdStateToVerification(int iEpd2LanguageId, bool bTermsOfUseAccepted);

        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        EpdStatusChangeResult ChangeEpdStateToApproval(int iEpd2LanguageId);

        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        EpdStatusChangeResult ChangeEpdStateToReview(int iEpd2LanguageId);
    }
}
