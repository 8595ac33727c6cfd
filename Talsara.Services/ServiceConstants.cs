/*
 * Shared WCF settings: the XML namespace for the service contracts, single-threaded concurrency,
 * and a new service instance for every call.
 */
using System;
using System.ServiceModel;

namespace Talsara.Services
{
    public static class ServiceConstants
    {
        public const string SERVICE_NAMESPACE = "http://www.services.example";
        public const ConcurrencyMode CONCURRENCY_MODE = ConcurrencyMode.Single;
        public const InstanceContextMode INSTANCECONTEXT_MODE = InstanceContextMode.PerCall;
    }
}
