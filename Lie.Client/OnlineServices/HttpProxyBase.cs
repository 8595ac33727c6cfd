/*
 * Base class for WS-HTTP service proxies of contract type T. The constructor gives the proxy the
 * named binding from the app config, an endpoint address built from T's name and the ServerUrl
 * setting, and the certificate shared through Authentication.GetCertificate. CreateEndPoint reads
 * ServerUrl by parsing the executable's config file as raw XML, not through generated settings. It
 * throws InvalidOperationException when the entry is missing, duplicated or blank.
 */
using System;
using System.IO;
using System.Configuration;
using System.ServiceModel;
using System.Xml;

namespace Lie.Client.OnlineServices
{
    public abstract class HttpProxyBase<T> : Talsara.Services.WsHttp.ServiceProxyBase<T>
    {
        protected HttpProxyBase()
        {
            // A binding configuration named "wsHttpEndpointBinding" must exist in the app config,
            // or this constructor fails.
            Binding =  new WSHttpBinding("wsHttpEndpointBinding");
            ServiceEndpoint = CreateEndPoint();
            Certificate = Authentication.GetCertificate();
        }

        protected Version ApplicationVersion
        {
            // Uses the entry assembly's version, not the version of this library.
            get { return new Version(System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString()); }
        }

        protected override Exception OnServiceCallFailed(string serviceEndpoint, Exception exception)
        {
            // Writes a console trace, then returns whatever exception the base class produces.
            Console.WriteLine("OnServiceCallFailed");
            return base.OnServiceCallFailed(serviceEndpoint, exception);
        }

        private static string CreateEndPoint()
        {
            // Drops the first character of the contract name, so IFoo becomes Foo.
            string serviceName = typeof (T).Name.Substring(1);

            FileInfo fileInfo = new FileInfo(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath);

            string serverUrl;
            using (FileStream fs = fileInfo.OpenRead())
            {
                XmlDocument xDoc = new XmlDocument();
                // With no resolver, external DTDs or entities are not fetched during loading.
                xDoc.XmlResolver = null;
                xDoc.Load(fs);

                // Hier bitte den XPath anhand Settings-Gruppe und Name der Serveradresse anpassen
                XmlNodeList xmlNodeList = xDoc.SelectNodes(string.Format("configuration/applicationSettings/*[1]/setting[@name='{0}']/value", "ServerUrl"));
                // Only the first section under applicationSettings is searched. Exactly one
                // matching setting is required, so none or duplicates both throw.
                if (xmlNodeList == null || (xmlNodeList.Count != 1))
                {
                    throw new InvalidOperationException(
                        string.Format("Die app.config enthält nicht den Eintrag {0}! Er müsste sich hier befinden: {1}", "ServerUrl",
                                      string.Format("configuration/applicationSettings/*[1]/setting[@name='{0}']/value", "ServerUrl")));
                }

                serverUrl = xmlNodeList[0].InnerText;
                // A value holding only whitespace counts as empty.
                if (string.IsNullOrWhiteSpace(serverUrl))
                {
                    throw new InvalidOperationException(
                        string.Format("Die app.config enthält einen leeren Eintrag {0}! Er müsste sich hier befinden: {1}", "ServerUrl",
                                      string.Format("configuration/applicationSettings/*[1]/setting[@name='{0}']/value", "ServerUrl")));
                }
            }

            // No separator is inserted, so ServerUrl must end with "/". For example, "{ServerUrl}"
            // plus Foo gives "{ServerUrl}Services/Foo.svc".
            return string.Format("{0}Services/{1}.svc", serverUrl, serviceName);
        }
    }
}
