/*
 * Callback contract that duplex clients implement; Ping is request-reply, so the service waits for
 * it to return.
 */
using System.ServiceModel;

namespace Talsara.Services.NetTcpDuplex
{
    [ServiceContract(Namespace = ServiceConstants.SERVICE_NAMESPACE)]
    public interface IDuplexCallbackService
    {
        [OperationContract(IsOneWay = false)]
        void Ping();
    }
}
