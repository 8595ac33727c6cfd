/*
 * Loads, scales, encodes and saves image bytes with WPF imaging. CreateImage decodes bytes into a
 * BitmapImage at a reduced size, and GetEncodedImageData encodes an image source into a chosen
 * format. Resize chains file reading, CreateImage, encoding and SaveImageData, and ReadImage runs
 * Resize into a temporary file and returns its bytes. LoadImageSource loads a file into a frozen,
 * fully cached image for display, and SaveClipboardImageToFile writes the clipboard image as PNG.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Talsara.Wpf.Tools
{
    public static class ImageHelper
    {
        public static ImageSource CreateImage(byte[] imageData, int decodePixelWidth, int decodePixelHeight)
        {
            if (imageData == null) return null;
            // A size of 0 means not given; only negative sizes are rejected.
            if (decodePixelWidth < 0 || decodePixelHeight < 0) throw new ArgumentException("Breiten und Höhen müssen positiv sein!");

            // Sizes below 1 count as not given. If one axis is given, BitmapImage derives the
            // other from the aspect ratio; if neither is given, the image decodes at full size.
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new MemoryStream(imageData);

            // Skalierung beruecksichtigen
            if (decodePixelWidth < 1 || decodePixelHeight < 1)
            {
                // Nur eine Achse wurde angegeben, wir skalieren das Bild nach diesem Wert
                // Dann muss BitmapImage sich aber bereits gelesene Informationen merken, um das ImageSource davon ableiten zu können
                if (decodePixelWidth > 0) image.DecodePixelWidth = decodePixelWidth;
                if (decodePixelHeight > 0) image.DecodePixelHeight = decodePixelHeight;
            }
            else
            {
                // Beide Achsen wurden angegeben, d.h. wir müssen uns das beste Seitenverhältnis ohne Verzerrung selbst errechnen
                image.EndInit();
                // EndInit on this first instance decodes the image only to learn its size. Width
                // and Height are in device-independent units, which equal pixels for 96 dpi
                // images.
                double widthOriginal = image.Width;
                double heightOriginal = image.Height;
                double ratioOriginal = widthOriginal / heightOriginal;

                var ratioProposed = (double)decodePixelWidth / decodePixelHeight;
                double factor;
                // Scales along the axis that is relatively larger, so the result fits the box
                // without distortion. Example: 800x600 into 200x200 gives ratios 1.33 and 1.0, so
                // factor = 200/800 = 0.25 and the decode size is 200x150.
                if (ratioOriginal > ratioProposed)
                {
                    // Skalierung über Breite
                    factor = decodePixelWidth / widthOriginal;
                }
                else
                {
                    // Skalierung über Höhe
                    factor = decodePixelHeight / heightOriginal;
                }
                // Ursprünglichen Stream wieder schließen, damit Ressourcen freigegeben werden
                image.StreamSource.Close();
                // und BitMapImage neu anlegen
                image = new BitmapImage();
                // A BitmapImage cannot be initialised again after EndInit, so a new one is set up
                // from a fresh stream over the same bytes.
                image.BeginInit();
                image.StreamSource = new MemoryStream(imageData);
                // Casting to int truncates, so a computed 149.9 becomes 149.
                image.DecodePixelWidth = (int) (factor*widthOriginal);
                image.DecodePixelHeight = (int) (factor*heightOriginal);
            }
            // The stream stays referenced by StreamSource after EndInit; Resize closes it once the
            // image has been encoded.
            image.CreateOptions = BitmapCreateOptions.None;
            image.CacheOption = BitmapCacheOption.Default;
            image.EndInit();
            return image;
        }
        public static byte[] GetEncodedImageData(ImageSource image, ImageFormat preferredFormat)
        {
            if (image == null) throw new ArgumentNullException("image");

            byte[] data = null;

            BitmapEncoder encoder;
            switch (preferredFormat)
            {
                case ImageFormat.Jpg:
                    encoder = new JpegBitmapEncoder();
                    break;

                case ImageFormat.Bmp:
                    encoder = new BmpBitmapEncoder();
                    break;

                case ImageFormat.Png:
                    encoder = new PngBitmapEncoder();
                    break;

                case ImageFormat.Tiff:
                    encoder = new TiffBitmapEncoder();
                    break;

                case ImageFormat.Gif:
                    encoder = new GifBitmapEncoder();
                    break;

                case ImageFormat.Wmp:
                    encoder = new WmpBitmapEncoder();
                    break;

                default:
                    throw new NotSupportedException(string.Format("Dieses Bildformat wird nicht untertützt: '{0}' !", preferredFormat));
            }

            // Only a BitmapSource can be wrapped in a frame; for other ImageSource kinds, such as
            // a DrawingImage, the method returns null.
            if (image is BitmapSource)
            {
                using (var ms = new MemoryStream())
                {
                    encoder.Frames.Add(BitmapFrame.Create(image as BitmapSource));
                    encoder.Save(ms);

                    // A single frame has been encoded; the stream is rewound and copied into an
                    // array of its full length.
                    ms.Seek(0, SeekOrigin.Begin);

                    data = new byte[ms.Length];

                    using (var reader = new BinaryReader(ms)) reader.Read(data, 0, (int)ms.Length);
                }
            }

            return data;
        }

        public static byte[] LoadImageData(string filePath)
        {
            byte[] retVal;
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader r = new BinaryReader(fs))
                {
                    // Reads the whole file in one call; the length is cast to int.
                    retVal = r.ReadBytes((int)fs.Length);
                }
            }
            return retVal;
        }

        public static BitmapImage LoadImageSource(string path)
        {
            // Returns null for an empty path, a missing file or any load failure instead of
            // throwing.
            if (string.IsNullOrWhiteSpace(path)) return null;
            if (!File.Exists(path)) return null;
            try
            {

                BitmapImage imgSource = new BitmapImage();
                imgSource.BeginInit();
                imgSource.UriSource = new Uri(path, UriKind.Absolute);
                // OnLoad decodes the whole image during EndInit, so the file is not held open
                // afterwards; freezing makes the image read-only and usable from other threads.
                imgSource.CacheOption = BitmapCacheOption.OnLoad;
                imgSource.EndInit();
                // For performance reason, Freeze the Image  
                if (imgSource.CanFreeze)
                {
                    imgSource.Freeze();
                }
                return imgSource;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static byte[] ReadImage(string path, int width, int height, ImageFormat format = ImageFormat.Gif)
        {
            // GetTempFileName creates an empty, uniquely named file, which Resize overwrites; the
            // file is deleted after its bytes are read back.
            var file = new FileInfo(Path.GetTempFileName());
            Resize(path, file.FullName, width, height, format);
            var retVal = LoadImageData(file.FullName);
            file.Delete();
            return retVal;
        }

        public static void Resize(string sourcePath, string destinationName, int width, int height,
                                  ImageFormat format = ImageFormat.Gif)
        {
            var bytes = LoadImageData(sourcePath);
            // CreateImage returns a BitmapImage for non-null bytes, and the cast below relies on
            // that to close its stream once encoding is done.
            var image = CreateImage(bytes, width, height);
            var imageBytes = GetEncodedImageData(image, format);
            ((BitmapImage)image).StreamSource.Close();
            SaveImageData(imageBytes, destinationName);
        }

        public static void SaveClipboardImageToFile(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath)) throw new ArgumentNullException("filePath");
            var image = System.Windows.Clipboard.GetImage();
            if (null == image) throw new InvalidOperationException("Die Zwischenablage enthält kein Bild!");
            using (var fileStream = new FileStream(filePath, FileMode.Create))
            {
                // Always PNG, whatever the file extension; FileMode.Create overwrites an existing
                // file.
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                encoder.Save(fileStream);
            }
        }

        /// <summary>Speichert das Image im angegebenen Dateiname.</summary>
        /// <param name="imageData">Bilddaten zum Speichern</param>
        /// <param name="filePath">Zieldateiname.</param>
        public static void SaveImageData(byte[] imageData, string filePath)
        {
            // FileMode.Create truncates an existing file before writing.
            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                using (var writer = new BinaryWriter(fs))
                {
                    writer.Write(imageData);
                }
            }
        }

        /// <summary>
        /// GetEncodedImageData uses this to choose the encoder; Wmp selects WmpBitmapEncoder, and
        /// Gif is the default in ReadImage and Resize.
        /// </summary>
        public enum ImageFormat
        {
            Jpg,
            Bmp,
            Png,
            Tiff,
            Gif,
            Wmp
        }
    }
}
