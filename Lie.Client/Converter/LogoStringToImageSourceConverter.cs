/*
 * Turns a server logo name into a bitmap. It builds the company-logo URL, checks with an HTTP HEAD
 * request that the URL exists, and falls back to the bundled "image missing" resource when it does
 * not. Blank names return null.
 */
namespace Lie.Client.Converter
{
    using System;
    using System.Globalization;
    using System.Net;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    using VeldaZo.Enums;

    using Lie.Client.Tools;

    public sealed class LogoStringToImageSourceConverter : IValueConverter
    {
        #region Public Methods and Operators

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string serverImageName = value as string;
            if (string.IsNullOrWhiteSpace(serverImageName))
                return null;

            var image = ImageHelper.GetImageUrl(serverImageName, ImageType.Companylogo);

            // The existence check runs synchronously, so the binding waits on the network round
            // trip.
            if (!RemoteFileExists(image))
                image = @"pack://application:,,,/Resources/Images/image_missing.png";

            var bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri(image, UriKind.Absolute);
            // OnLoad reads the whole image at EndInit instead of lazily. Together with Freeze,
            // this makes the bitmap usable from other threads.
            bmp.CacheOption = BitmapCacheOption.OnLoad;
            bmp.EndInit();

            if (bmp.CanFreeze)
                bmp.Freeze();

            return bmp;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Checks if an remote file exists
        /// </summary>
        private static bool RemoteFileExists(string url)
        {
            // Only an HTTP 200 response counts as existing. Redirected, error or unreachable URLs,
            // and any exception, all give false.
            if (string.IsNullOrWhiteSpace(url))
                return false;

            try
            {
                //Creating the HttpWebRequest
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                //Setting the Request method HEAD, you can also use GET too.
                request.Method = "HEAD";
                //Getting the Web Response.
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                //Returns TRUE if the Status code == 200
                response.Close();
                return (response.StatusCode == HttpStatusCode.OK);
            }
            catch
            {
                //Any exception will returns false.
                return false;
            }
        }
    }
}
