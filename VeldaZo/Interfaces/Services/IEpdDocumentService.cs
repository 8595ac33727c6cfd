/*
 * Service contract that loads an EPD document by language id, stores an EPD sent as raw bytes, and
 * returns an LCA Excel template as bytes for a language flag code.
 */
using VeldaZo.Exceptions;
using VeldaZo.Objects;
using System.ServiceModel;
using VeldaZo.Tools;

namespace VeldaZo.Interfaces.Services
{
    [ServiceContract]
    [ServiceKnownType("GetKnownTypes", typeof(KnownTypesCache))]
    public interface IEpdDocumentService
    {
        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        EpdDocumentPoco LoadEpdDocument(int epd2LanguageId);

        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        EpdStoreResult StoreEpd(byte[] epdFile);

        [OperationContract]
        [FaultContract(typeof(EcoEpdFault))]
        byte[] LoadLcaExcelTemplate(string languageFlagCode);
    }
}
