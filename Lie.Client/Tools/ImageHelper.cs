using System;
using Lie.Client.Properties;
using VeldaZo.Enums;

namespace Lie.Client.Tools
{
    /// <summary>
    /// Addresses of the images the EPD server hands out.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// The address of a stored image on the server, e.g. "{ServerUrl}Images/Companylogo/logo.png".
        /// </summary>
        public static string GetImageUrl(string serverImageName, ImageType imageType)
        {
            return string.Format("{0}Images/{1}/{2}", Settings.Default.ServerUrl, imageType, Uri.EscapeDataString(serverImageName));
        }
    }
}
