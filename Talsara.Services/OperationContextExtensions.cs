/*
 * Carries a username, password and client version between client and service as custom SOAP
 * message headers in the "ns" namespace. On the client, the Write methods add outgoing headers to
 * an operation context, typically inside an OperationContextScope. On the service, the Read
 * methods take the same headers from the incoming message. Overloads without a context use
 * OperationContext.Current. A missing header is read back as null, and a null value is not written
 * at all.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Talsara.Services
{
    public static class OperationContextExtensions
    {
        #region Fields

        // Name of the header the Password will be stored in
        private const string HEADER_PASSWORD = "pwd";

        // Name of the header the UserName will be stored in
        private const string HEADER_USERNAME = "user";
        
        // Name of the header the version will be stored in
        private const string HEADER_VERSION = "version";
        
        #endregion Fields

        #region Public Methods

        public static void ReadCredentialsFromHeader(this OperationContext context, out string userName, out string password)
        {
            if (context == null)
            {
                // Read methods throw ArgumentNullException for a missing context, while the Write
                // methods below throw InvalidOperationException.
                throw new ArgumentNullException("context");
            }

            // may be null if no username/password headers were present
            userName = context.IncomingMessageHeaders.FindHeader(HEADER_USERNAME, "ns") >= 0 ? context.IncomingMessageHeaders.GetHeader<string>(HEADER_USERNAME, "ns") : null;
            // FindHeader returns -1 when the header is absent; checking it first avoids calling
            // GetHeader, which throws for a missing header.
            password = context.IncomingMessageHeaders.FindHeader(HEADER_PASSWORD, "ns") >= 0 ? context.IncomingMessageHeaders.GetHeader<string>(HEADER_PASSWORD, "ns") : null;
        }

        public static OperationContextCredentials ReadCredentialsFromHeader(this OperationContext context)
        {
            string username, password;
            // A null context is caught by the called overload, which throws ArgumentNullException.
            context.ReadCredentialsFromHeader(out username, out password);
            return new OperationContextCredentials(username, password);
        }

        public static void ReadCredentialsFromHeader(out string userName, out string password)
        {
            // Outside a WCF call OperationContext.Current is null, and the called overload throws
            // ArgumentNullException.
            OperationContext.Current.ReadCredentialsFromHeader(out userName, out password);
        }

        public static OperationContextCredentials ReadCredentialsFromHeader()
        {
            string username, password;
            OperationContext.Current.ReadCredentialsFromHeader(out username, out password);
            return new OperationContextCredentials(username, password);
        }

        public static Version ReadVersionFromHeader(this OperationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // may be null if no version header was present
            var version = context.IncomingMessageHeaders.FindHeader(HEADER_VERSION, "ns") >= 0 ? context.IncomingMessageHeaders.GetHeader<string>(HEADER_VERSION, "ns") : null;
            // An absent, empty or whitespace header all count as "no version".
            if (string.IsNullOrWhiteSpace(version))
            {
                return null;
            }

            // For example "2.1.0" becomes Version 2.1.0; text that Version cannot parse makes it
            // throw, which fails the call that asked.
            return new Version(version);
        }

        public static Version ReadVersionFromHeader()
        {
            return OperationContext.Current.ReadVersionFromHeader();
        }

        public static void WriteAcceptCompressionToHeader(this OperationContext context)
        {
            if (context == null)
            {
                // The context is null when no operation context exists, such as a client call made
                // outside an OperationContextScope.
                throw new InvalidOperationException("Missing OperationContect. Use 'using (var scope = new OperationContextScope(service as IContextChannel))' around.");
            }

            // These are added as SOAP headers in the same "ns" namespace, not as transport
            // headers.
            var messageHeader = MessageHeader.CreateHeader("Accept", "ns", "text/*");
            context.OutgoingMessageHeaders.Add(messageHeader);
            messageHeader = MessageHeader.CreateHeader("Accept-Encoding", "ns", "gzip, deflate");
            context.OutgoingMessageHeaders.Add(messageHeader);
        }

        public static void WriteCredentialsToHeader(this OperationContext context, string userName, string password)
        {
            if (context == null)
            {
                throw new InvalidOperationException("Missing OperationContect. Use 'using (var scope = new OperationContextScope(service as IContextChannel))' around.");
            }

            // A null value writes no header, so the reader gets null; an empty string is still
            // written and read back as empty.
            if (userName != null)
            {
                MessageHeader messageHeader = MessageHeader.CreateHeader(HEADER_USERNAME, "ns", userName);
                context.OutgoingMessageHeaders.Add(messageHeader);
            }

            if (password != null)
            {
                MessageHeader messageHeader = MessageHeader.CreateHeader(HEADER_PASSWORD, "ns", password);
                context.OutgoingMessageHeaders.Add(messageHeader);
            }
        }

        public static void WriteCredentialsToHeader(this OperationContext context, OperationContextCredentials credentials)
        {
            // credentials must not be null, since its properties are read before any check.
            context.WriteCredentialsToHeader(credentials.UserName, credentials.Password);
        }

        public static void WriteCredentialsToHeader(string userName, string password)
        {
            OperationContext.Current.WriteCredentialsToHeader(userName, password);
        }

        public static void WriteCredentialsToHeader(OperationContextCredentials credentials)
        {
            OperationContext.Current.WriteCredentialsToHeader(credentials.UserName, credentials.Password);
        }

        public static void WriteVersionToHeader(Version version)
        {
            // Uses OperationContext.Current, so the null-context exception applies when called
            // outside a scope.
            OperationContext.Current.WriteVersionToHeader(version);
        }

        public static void WriteVersionToHeader(this OperationContext context, Version version)
        {
            if (context == null)
            {
                throw new InvalidOperationException("Missing OperationContect. Use 'using (var scope = new OperationContextScope(service as IContextChannel))' around.");
            }

            if (version != null)
            {
                // Version.ToString writes only its defined components: new Version(2, 1) gives
                // "2.1", which the reader parses back with an undefined build number.
                MessageHeader messageHeader = MessageHeader.CreateHeader(HEADER_VERSION, "ns", version.ToString());
                context.OutgoingMessageHeaders.Add(messageHeader);
            }
        }
        #endregion Public Methods
    }
}
