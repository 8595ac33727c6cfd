/*
 * Service contract with a parameterless credential check returning a UserPoco, a download list,
 * and file download by integer id, unlike attachment downloads, which take a Guid.
 */
using VeldaZo.Exceptions;
using VeldaZo.Objects;
using System.Collections.Generic;
using System.ServiceModel;
using VeldaZo.Tools;

namespace VeldaZo.Interfaces.Services
{
    [ServiceContract]
    [ServiceKnownType("GetKnownTypes", typeof(KnownTypesCache))]
    public interface ILoginService
    {
        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        UserPoco CheckCredentials();

        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        IList<EpdDownloadListEntryPoco> GetDownloadList();

        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        byte[] DownloadEpdFile(int id);
    }
}
