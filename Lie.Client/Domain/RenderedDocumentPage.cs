using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Talsara.UI;

using Lie.Client.Annotation;

namespace Lie.Client.Domain {
	/// <summary>
	/// Hält die Informationen eines Dokumentenbildes.
	/// </summary>
	public class RenderedDocumentPage : ObservableObject {

		private List<Occurrence> occurrences;

		public RenderedDocumentPage(int pageIndex) {
			PageIndex = pageIndex;
		}

		/// <summary>
		/// Gibt eine ImageSource zurück, falls HitMapPath ein gültiger Wert ist, andernfalls
		/// null.
		/// </summary>
		public ImageSource HitMap {
			// Each read loads the file again and returns a new image. It is null when the path is
			// blank or loading fails.
			get {
				if (string.IsNullOrWhiteSpace(HitMapPath)) {
					return null;
				} else {
					return PathToImageSource(HitMapPath);
				}
			}
		}

		/// <summary>
		/// Hält den Dateinamen der Hitmap.
		/// </summary>
		public string HitMapPath {
			get;
			set;
		}

		/// <summary>
		/// Gibt die Occurrences zurück, die sich innerhalb der Seite befinden.
		/// </summary>
		public List<Occurrence> Occurrences {
			get { 
				return this.occurrences; 
			}
			set { 
				// Assigning the same list raises no notification. Changes made inside the list are
				// never reported.
				if (this.occurrences == value)
					return; 
				this.occurrences = value;
				this.OnPropertyChanged(() => Occurrences);
			}
		}

		/// <summary>
		/// Hält die Dokumentseite.
		/// </summary>
		public int PageIndex { get; private set; }

		/// <summary>
		/// Gibt eine PreviewImage zurück, falls diese verfügbar ist.
		/// </summary>
		public ImageSource PreviewImage {
			get {
				if (string.IsNullOrWhiteSpace(PreviewImagePath)) {
					return null;
				} else {
					return PathToImageSource(PreviewImagePath);
				}
			}
		}


		/// <summary>
		/// Hält den Dateinamen des PreviewImage.
		/// </summary>
		public string PreviewImagePath {
			get;
			set;
		}



		/// <summary>
		/// Konvertiert einen Pfadnamen in eine ImageSource.
		/// </summary>
		/// <param name="path">Dateinamen.</param>
		/// <returns></returns>
		private static ImageSource PathToImageSource(string path) {
			if (string.IsNullOrWhiteSpace(path)) {
				return null;
			}

			try {
				var bi = new BitmapImage();
				bi.BeginInit();
				// Only absolute paths work. A relative path throws here, and the catch below turns
				// that into null.
				bi.UriSource = new System.Uri(path, System.UriKind.Absolute);
				// OnLoad reads the whole file during EndInit, so the file is not kept open
				// afterwards.
				bi.CacheOption = BitmapCacheOption.OnLoad;
				bi.EndInit();
				// A frozen image can be used from threads other than the one that loaded it.
				if (bi.CanFreeze) {
					bi.Freeze();
				}
				return bi;
			} catch (Exception) {
				return null;
			}
		}

	}
}
