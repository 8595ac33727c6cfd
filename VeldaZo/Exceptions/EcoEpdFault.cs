/*
 * Data-contract fault carrying the service name, method, exception type name and exception
 * message, so failures can cross the service boundary as plain strings. Each service interface
 * declares it as its fault contract.
 */
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;

namespace VeldaZo.Exceptions
{
    [DataContract]
    public class EcoEpdFault
    {
        public EcoEpdFault()
        {
        }

        public EcoEpdFault(string serviceName, string serviceMethod, System.Exception error)
        {
            ServiceName = serviceName;
            ServiceMethod = serviceMethod;
            // A null error leaves ExceptionType and ExceptionMessage null, so ToString then prints
            // only ": " on its second line.
            if (null != error)
            {
                ExceptionType = error.GetType().Name;
                ExceptionMessage = error.Message;
            }
        }

        [DataMember]
        public string ExceptionMessage { get; set; }

        [DataMember]
        public string ExceptionType { get; set; }

        [DataMember]
        public string ServiceMethod { get; set; }

        [DataMember]
        public string ServiceName { get; set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Gives two lines, for example "Svc.Load" and then "ArgumentException: bad id", each
            // ending in Environment.NewLine; null parts format as empty text.
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", ServiceName, ServiceMethod));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", ExceptionType, ExceptionMessage));
            return sb.ToString();
        }
    }
}
