/*
 * Gathers facts about the running process and machine into a data-contract record for error
 * reports, and returns that record as UTF-8 XML text. An exception is first copied into a
 * SerializableException and serialized to XML, and that XML text becomes the ExceptionMessage.
 * Create(string) catches failures while gathering or serializing the data and returns them as text
 * that includes the exception, instead of throwing.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using Talsara.Serialization;
using Talsara.Tools;

namespace Talsara.Logging
{
    [DataContract]
    public class ReportData
    {
        [DataMember]
        public string ClickOnceVersion { get; set; }
        [DataMember]
        public string EntryAssemblyLocation { get; set; }
        [DataMember]
        public string EntryAssemblyVersion { get; set; }
        [DataMember]
        public string ExceptionMessage { get; set; }
        [DataMember]
        public bool Is64BitOperatingSystem { get; set; }
        [DataMember]
        public bool Is64BitProcess { get; set; }
        [DataMember]
        public bool IsClickOnce { get; set; }
        [DataMember]
        public string MacAddress { get; set; }
        [DataMember]
        public string MachineName { get; set; }
        [DataMember]
        public string OperatingSystem { get; set; }
        [DataMember]
        public string Username { get; set; }

        public static string Create(Exception exception)
        {
            string message = null;
            // A null exception gives a report with an empty ExceptionMessage, because the null
            // message is replaced with String.Empty further down.
            if (exception != null)
            {
                var serializableException = new SerializableException(exception);
                var serializedException = FlexibleSerializer.Serialize(serializableException,
                                                                     SerializerType.Xml,
                                                                     Type.EmptyTypes);
                message = Encoding.UTF8.GetString(serializedException);
            }
            return Create(message);
        }

        public static string Create(string message)
        {
            ReportData reportData;

            try
            {
                // All environment queries run inside the try, so if any of them fails the caller
                // gets the error text below instead of a partial report.
                var entryAssemblyVersion = EnvironmentInfo.GetEntryAssemblyVersion();
                var clickOnceVersion = EnvironmentInfo.GetClickOnceVersion();
                reportData = new ReportData
                {
                    EntryAssemblyVersion = entryAssemblyVersion != null
                                                          ? entryAssemblyVersion.ToString()
                                                          : null,
                    EntryAssemblyLocation = EnvironmentInfo.GetEntryAssemblyLocation(),
                    IsClickOnce = EnvironmentInfo.IsNetworkDeployed(),
                    ClickOnceVersion = clickOnceVersion != null ? clickOnceVersion.ToString() : null,
                    ExceptionMessage = message ?? String.Empty,
                    MacAddress = EnvironmentInfo.GetFirstMacAddress(),
                    MachineName = EnvironmentInfo.MachineName,
                    OperatingSystem = EnvironmentInfo.OSVersion,
                    Username = EnvironmentInfo.UserName,
                    Is64BitOperatingSystem = Environment.Is64BitOperatingSystem,
                    Is64BitProcess = Environment.Is64BitProcess
                };
            }
            catch (Exception exception)
            {
                // The error text is a fixed first line followed by the exception's ToString, which
                // includes its stack trace.
                return String.Format("Error while collecting ReportData:{0}{1}", Environment.NewLine, exception);
            }

            byte[] serializedReportData;
            try
            {
                serializedReportData = FlexibleSerializer.Serialize(reportData, SerializerType.Xml, Type.EmptyTypes);
            }
            catch (Exception exception)
            {
                return String.Format("Error while serializing ReportData:{0}{1}", Environment.NewLine, exception);
            }
            // The serializer returns bytes, which are decoded as UTF-8 to give the XML string.
            return Encoding.UTF8.GetString(serializedReportData);
        }

        public static string GetUserID()
        {
            // The ID is read directly from Environment rather than from EnvironmentInfo. Example:
            // machine "PC01" and user "operator" give "PC01/operator".
            return String.Format("{0}/{1}", Environment.MachineName, Environment.UserName);
        }
    }
}
