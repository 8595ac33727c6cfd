/*
 * Holds an image's bytes together with file metadata as a data contract, and builds one from a
 * file given by path or picked in an open-file dialog. ImportImage asks for a file when no path is
 * given. LoadImage then either shrinks the image through ImageHelper.ReadImage to fit a given
 * width and height, or, with no size, checks that the file is an image and keeps its bytes
 * unchanged. ImportImageAsync runs the same import on a StaTaskScheduler and disposes the
 * scheduler when done.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using Talsara.Threading;
using Talsara.Tools;
using Microsoft.Win32;

namespace Talsara.Wpf.Tools
{
    [DataContract]
    public class ImageData
    {
        #region ResourceTexts

        private const string DEFAULT_IMAGE_FILTER = "Bilddateien (*.jpg, *.jpeg, *.png, *.tiff, *.bmp, *.gif) | *.jpg; *.jpeg; *.png; *.tiff; *.bmp; *.gif";

        #endregion ResourceTexts

        #region Eigenschaften
        
        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public Byte[] Data { get; set; }

        [DataMember]
        public String Hash { get; set; }

        [DataMember]
        public DateTime LastModified { get; set; }

        [DataMember]
        public DateTime CreationDate { get; set; }

        [DataMember]
        public String OriginalFilename { get; set; }

        [DataMember]
        public Int64 FileSize { get; set; }

        #endregion Eigenschaften

        #region Methoden

        public static ImageData ImportImage(string filePath = null, Double width = 0, Double height = 0, Window parentWindow = null)
        {
            if (null == filePath)
            {
                var ofd = new OpenFileDialog
                {
                    Filter = DEFAULT_IMAGE_FILTER
                };
                var result = ofd.ShowDialog(parentWindow);
                // ShowDialog returns a nullable bool; a false result (the dialog was cancelled)
                // ends the import with null.
                if (!result == true) return null;
                filePath = ofd.FileName;
            }
            return LoadImage(filePath, width, height);
        }

        public static Task<ImageData> ImportImageAsync(string filePath = null, Double width = 0, Double height = 0, Window parentWindow = null)
        {
            // The scheduler and token source exist for this one call only. The continuation
            // disposes them before reading t.Result, so disposal also happens when the import
            // failed; t.Result then rethrows the failure as an AggregateException that faults the
            // returned task.
            var staTaskScheduler = new StaTaskScheduler(1);
            var cancelTokenSource = new System.Threading.CancellationTokenSource();
            var token = cancelTokenSource.Token;

            return Task.Factory
                       .StartNew(() => ImportImage(filePath, width, height, parentWindow), token, TaskCreationOptions.None, staTaskScheduler)
                       .ContinueWith(t =>
                                         {
                                             cancelTokenSource.Dispose();
                                             staTaskScheduler.Dispose();
                                             return t.Result;
                                         }, token);
        }

        private static ImageData LoadImage(String path, Double width = 0, Double height = 0)
        {
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentNullException("path");
            var file = new FileInfo(path);
            if (!file.Exists) throw new FileNotFoundException("Bild wurde nicht gefunden!");
            byte[] data;
            // A resize needs both sizes to be non-zero. The values are truncated to int, the image
            // is scaled to fit inside them keeping its aspect ratio, and it is re-encoded as GIF.
            // If only one size is non-zero, the file is stored unscaled.
            if (Math.Abs(width) > double.Epsilon && Math.Abs(height) > double.Epsilon)
            {
                try
                {
                    data = ImageHelper.ReadImage(file.FullName, (int) width, (int) height, ImageHelper.ImageFormat.Gif);
                }
                catch (NotSupportedException exc)
                {
                    throw new InvalidDataException("Die angegebene Datei ist kein Bild!", exc);
                }
            }
            else
            {
                // On the unscaled path the file is only checked, then its bytes are stored exactly
                // as read.
                if (!IsValidImage(file.FullName)) throw new InvalidDataException("Die angegebene Datei ist kein Bild!");
                data = File.ReadAllBytes(file.FullName);
            }
            // Hash and FileSize describe the stored bytes, so after a resize they differ from the
            // file on disk. The dates come from the file in UTC, and Name is left unset.
            var hash = FileSystemHelper.GetHash(data);
            var imageData = new ImageData
                                {
                                    OriginalFilename = file.Name,
                                    Data = data,
                                    Hash = hash,
                                    CreationDate = file.CreationTimeUtc,
                                    LastModified = file.LastWriteTimeUtc,
                                    FileSize = data.LongLength
                                };
            return imageData;
        }

        private static Boolean IsValidImage(string filename)
        {
            try
            {
                // System.Drawing's Image.FromFile throws OutOfMemoryException for a file that is
                // not a supported image, which becomes false here; a loaded image is disposed
                // right away.
                using (System.Drawing.Image.FromFile(filename)) { }
            }
            catch (OutOfMemoryException)
            {
                return false;
            }
            return true;
        }

        #endregion Methoden

    }
}
