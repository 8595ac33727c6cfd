/*
 * Service contract for EPD attachments: list entries per EPD language id, download file bytes by
 * Guid, store entry metadata with its bytes, and delete by Guid. KnownTypesCache.GetKnownTypes
 * supplies extra serializable types, and each operation declares EcoEpdFault for typed faults.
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
    public interface IEpdAttachmentService
    {
        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        IList<EpdAttachmentListEntryPoco> GetEpdAttachmentList(int iEpd2LanguageId);

        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        byte[] DownloadEpdAttachmentFile(Guid id);

        /// <summary>
        /// The metadata object and the raw file bytes travel as separate arguments.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        EpdAttachmentStoreResult StoreEpdAttachment(EpdAttachmentListEntryPoco attachmentPoco, byte[] attachmentFile);

        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        EpdResultType DeleteEpdAttachment(Guid id);
    }
}
