/*
 * Exposes three operations through one shared proxy instance: loading an Epd document by language
 * id, storing an Epd file sent as raw bytes, and fetching an Lca Excel template as bytes for a
 * language flag code. Each operation has a blocking form over Run and a ServiceCallback form over
 * RunAsync. It also has a Task form that runs the blocking form through Task.Factory.StartNew. All
 * forms send the current Authentication credentials, true and ApplicationVersion.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using VeldaZo;
using VeldaZo.Interfaces.Services;
using VeldaZo.Objects;

namespace Lie.Client.OnlineServices
{
    [DebuggerStepThrough]
    public sealed class EpdDocumentService : HttpProxyBase<IEpdDocumentService>, IEpdDocumentService
    {
        private static EpdDocumentService _instance;

        private EpdDocumentService()
        {
        }

        /// <summary>
        /// Built on the first read and returned unchanged on every read after that.
        /// </summary>
        public static EpdDocumentService Instance
        {
            get { return _instance ?? (_instance = new EpdDocumentService()); }
        }

        public EpdDocumentPoco LoadEpdDocument(int epd2LanguageId)
        {
            return Run(s => s.LoadEpdDocument(epd2LanguageId), Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void LoadEpdDocumentAsync(int epd2LanguageId, ServiceCallback<EpdDocumentPoco> loadEpdDocumentAsyncCompleted)
        {
            RunAsync(s => s.LoadEpdDocument(epd2LanguageId), loadEpdDocumentAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<EpdDocumentPoco> LoadEpdDocumentAsync(int epd2LanguageId)
        {
            return Task.Factory.StartNew(() => LoadEpdDocument(epd2LanguageId));
        }

        public EpdStoreResult StoreEpd(byte[] epdFile)
        {
            // The whole file is passed as one byte array, with no size or null check here before
            // it is handed to Run.
            return Run(s => s.StoreEpd(epdFile), Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void StoreEpdAsync(byte[] epdFile, ServiceCallback<EpdStoreResult> storeEpdAsyncCompleted)
        {
            RunAsync(s => s.StoreEpd(epdFile), storeEpdAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<EpdStoreResult> StoreEpdAsync(byte[] epdFile)
        {
            // The array is captured by reference, so if the caller changes its contents before the
            // task runs, the changed bytes are what gets stored.
            return Task.Factory.StartNew(() => StoreEpd(epdFile));
        }

        public byte[] LoadLcaExcelTemplate(string languageFlagCode)
        {
            return Run(s => s.LoadLcaExcelTemplate(languageFlagCode), Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public void LoadLcaExcelTemplateAsync(string languageFlagCode, ServiceCallback<byte[]> loadLcaExcelTemplateAsyncCompleted)
        {
            RunAsync(s => s.LoadLcaExcelTemplate(languageFlagCode), loadLcaExcelTemplateAsyncCompleted, Authentication.AuthenticatedUserName, Authentication.AuthenticatedPassword, true, ApplicationVersion);
        }

        public Task<byte[]> LoadLcaExcelTemplateAsync(string languageFlagCode)
        {
            return Task.Factory.StartNew(() => LoadLcaExcelTemplate(languageFlagCode));
        }
    }
}
