/*
 * Duplex service contract that names IDuplexCallbackService as its callback channel; clients call
 * Connect and Disconnect with a string identifier, and both calls wait for a reply.
 */
using System.ServiceModel;

namespace Talsara.Services.NetTcpDuplex
{
    [ServiceContract(Namespace = ServiceConstants.SERVICE_NAMESPACE, CallbackContract = typeof(IDuplexCallbackService))]
    public interface IDuplexInitializationServiceBase
    {
        [OperationContract(IsOneWay = false)]
        int Connect(string serviceIdentifier);

        [OperationContract(IsOneWay = false)]
        void Disconnect(string serviceIdentifier);
    }
}
