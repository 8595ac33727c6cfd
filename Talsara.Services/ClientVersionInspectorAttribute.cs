/*
 * Lets a WCF operation turn away callers whose client version is below a configured minimum. When
 * WCF applies the attribute as an operation behavior, the service side registers the attribute as
 * a parameter inspector, so BeforeCall runs before each call of that operation. BeforeCall parses
 * MinimalClientVersion and reads the caller's version from the "version" message header through
 * ReadVersionFromHeader. It throws InvalidClientVersionException when the header is absent or
 * holds a lower version. The exception carries the required minimum and adds it to its serialized
 * data.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Talsara.Services
{
    public class ClientVersionInspectorAttribute : Attribute, IParameterInspector, IOperationBehavior
    {
        #region Public Properties

        /// <summary>
        /// Minimal required version that a client have to request this service operation succesfully.
        /// </summary>
        public string MinimalClientVersion { get; set; }

        #endregion Public Properties

        #region Public Methods

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // Registering this same instance on the dispatch side makes WCF call BeforeCall and
            // AfterCall around the operation; the client-side and validation hooks do nothing.
            dispatchOperation.ParameterInspectors.Add(this);
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        public void AfterCall(string operationName, object[] outputs, object returnValue, object correlationState)
        {
        }

        public object BeforeCall(string operationName, object[] inputs)
        {
            // A missing setting is treated as a configuration error on every call, not as "no
            // minimum".
            if (string.IsNullOrWhiteSpace(MinimalClientVersion))
            {
                throw new InvalidOperationException("Missing client version in ClientVersionInspectorAttribute of operation: " + operationName);
            }

            // The setting is parsed again on each call, so a value Version cannot parse makes
            // every call of the operation throw here.
            var operationMinimalVersion = new Version(MinimalClientVersion);
            // Needs a current WCF operation context; a missing or blank header comes back as null.
            var clientVersion = OperationContext.Current.ReadVersionFromHeader();

            if (clientVersion == null)
            {
                throw new InvalidClientVersionException(operationMinimalVersion);
            }

            // Version compares component by component, and an undefined build counts as lower than
            // zero: with minimum "2.1", a client "2.0.5" is rejected, and with minimum "2.1.0", a
            // client "2.1" is rejected as well.
            if(clientVersion < operationMinimalVersion)
            {
                throw new InvalidClientVersionException(operationMinimalVersion);
            }

            // No correlation state is returned because AfterCall uses none.
            return null;
        }

        #endregion Public Methods
    }

    [Serializable]
    public class InvalidClientVersionException : Exception
    {
        #region Public Constructors

        public InvalidClientVersionException()
        {
        }

        /// <summary>
        /// The message is built with the invariant culture, so it does not depend on the server's
        /// locale.
        /// </summary>
        public InvalidClientVersionException(Version minVersion)
            : base(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The version of your client application is too old, please update at least to version {0}!", minVersion))
        {
            this.MinVersion = minVersion;
        }

        public Version MinVersion { get; private set; }

        public override string ToString()
        {
            return string.Format("InvalidClientVersionException:\r\n{0}", this.Message);
        }

        /// <summary>
        /// Adds MinVersion to the serialized data under the key "MinVersion", after the base
        /// Exception fields.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);

            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Pass your params to serialization info instance here
            info.AddValue("MinVersion", this.MinVersion);
        }

        #endregion Public Constructors
    }
}
