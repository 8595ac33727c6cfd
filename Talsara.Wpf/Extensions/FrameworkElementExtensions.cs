using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Talsara.Wpf.Extensions
{
	/// <summary>
	/// A set of extension methods which drastically simplifies common actions performed with <see cref="FrameworkElement"/>'s.
	/// </summary>
	public static class FrameworkElementExtensions
	{
		/// <summary>
		/// The render and save.
		/// </summary>
		/// <param name="element">
		/// The element.
		/// </param>
		/// <param name="filename">
		/// The filename.
		/// </param>
		public static void RenderAndSave(this FrameworkElement element, String filename)
		{
			// Checks run in order: null element, then null or empty filename, then a path that
			// FileInfo rejects.
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (String.IsNullOrEmpty(filename))
			{
				throw new ArgumentNullException("filename");
			}

			try
			{
				// The instance is discarded; constructing it only makes FileInfo reject malformed
				// paths or unsupported characters before any rendering or file I/O.
				new FileInfo(filename);
			}
			catch
			{
				throw new ArgumentException("Malformed filepath", "filename");
			}

			// Never true here, because the empty case already threw above.
			if (String.IsNullOrEmpty(filename))
				return;

			double width, height;
			BitmapEncoder encoder = GetImageEncoder(out width, out height, element);
			// Null means the element has not been laid out (zero actual size), so nothing is
			// written and no file is created or truncated.
			if (encoder == null)
				return;

			// FileMode.Create overwrites an existing file of the same name.
			using (var outputStream = new FileStream(filename, FileMode.Create))
			{
				encoder.Save(outputStream);
			}
		}

		/// <summary>
		/// The render bitmap from <see cref="FrameworkElement"/>
		/// </summary>
		/// <param name="width">
		/// Width of the image content in pixel
		/// </param>
		/// <param name="height">
		/// Height of the image content in pixel
		/// </param>
		/// <returns>A <see cref="BitmapEncoder"/> with this image</returns>
		public static BitmapEncoder RenderBitmap(this FrameworkElement element, out double width, out double height)
		{
			return GetImageEncoder(out width, out height, element);
		}

		/// <summary>
		/// Creates a bitmap from a <see cref="FrameworkElement"/>
		/// </summary>
		/// <param name="headerControl"></param>
		/// <returns>A <see cref="BitmapImage"/> containing the image of this control</returns>
		public static BitmapImage RenderAsImageSource(this FrameworkElement headerControl)
		{
			var returnImageSource = new BitmapImage();

			using (var memStrm = new MemoryStream())
			{
				double width, height;

				// RenderBitmap returns null for an element with zero actual size, so Save then
				// throws NullReferenceException.
				BitmapEncoder encoder = RenderBitmap(headerControl, out width, out height);

				encoder.Save(memStrm);

				// Rewind so BitmapImage decodes from the start of the PNG just written.
				memStrm.Seek(0, SeekOrigin.Begin);

				returnImageSource.BeginInit();
				returnImageSource.StreamSource = memStrm;
				// OnLoad decodes everything during EndInit, which is required because the stream
				// is disposed when the using block ends.
				returnImageSource.CacheOption = BitmapCacheOption.OnLoad;
				returnImageSource.EndInit();

				// Freezing makes the image usable from threads other than the one that created it.
				returnImageSource.Freeze();
			}

			return returnImageSource;
		}

		/// <summary>
		/// Takes a FrameworkElement as a context thats holding a DataTemplate and returns a FrameworkElement with the data template applied with the passed item as DataSource(DataContext)
		/// (This is basically a way to turn a DataObject in to a FrameworkElement by applying it to the applicable DataTemplate in a Resource Dictionary)
		/// Returns null if the data template is not found
		/// </summary>
		/// <param name="context"></param>
		/// <param name="item"></param>
		/// <returns></returns>
		public static FrameworkElement CreateContainerFromItem(this FrameworkElement context, Object item)
		{
			if (item == null)
				return null;
			if (context == null)
				return null;
			// Looks up an implicit DataTemplate keyed by the item's runtime type, searching the
			// element's resources upward.
			var key = new DataTemplateKey(item.GetType());
			var template = context.TryFindResource(key) as DataTemplate;

			FrameworkElement visual = null;
			if (template != null)
				visual = template.LoadContent() as FrameworkElement;
			// Fallback when no template exists or its root is not a FrameworkElement: a TextBlock
			// showing item.ToString().
			if (visual == null)
				visual = new TextBlock(new Run(item.ToString()));
			visual.DataContext = item;

			return visual;
		}

		/// <summary>
		/// Provides a <see cref="BitmapEncoder"/> for the visual representation of <paramref name="element"/>
		/// </summary>
		/// <param name="width">
		/// Width of the image content in pixel
		/// </param>
		/// <param name="height">
		/// Height of the image content in pixel
		/// </param>
		/// <param name="element">
		/// Visual how it should look like
		/// </param>
		/// <returns></returns>
		private static BitmapEncoder GetImageEncoder(out double width, out double height, FrameworkElement element)
		{
			// RenderTargetBitmap needs positive pixel sizes; an element not yet measured and
			// arranged has zero actual size.
			if (element.ActualHeight > 0 && element.ActualWidth > 0)
			{
				// Casting truncates fractional sizes, e.g. 100.7 x 50.2 becomes 100 x 50. At 96
				// DPI one pixel equals one device-independent unit.
				var renderTargetBitmap = new RenderTargetBitmap((int)element.ActualWidth,
				                                                (int)element.ActualHeight,
				                                                96, 96, PixelFormats.Default);
				var pngBitmapEncoder = new PngBitmapEncoder();
				// The frame is added before Render, but the bitmap is only encoded on Save, which
				// happens after rendering.
				pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
				renderTargetBitmap.Render(element);
				width = renderTargetBitmap.Width;
				height = renderTargetBitmap.Height;

				return pngBitmapEncoder;
			}
			width = height = 0;
			return null;
		}
	}
}
