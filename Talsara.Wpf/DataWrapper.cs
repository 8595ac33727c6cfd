using System.ComponentModel;
using Talsara.UI;
using Talsara.Validation;

namespace Talsara.Wpf
{
	/// <summary>
	/// Base of the view-model wrappers around a data object. Tracks whether the wrapper has been
	/// changed and reports the validation errors of the wrapped data.
	/// </summary>
	public abstract class DataWrapper : ObservableObject, IDataErrorInfo
	{
		public enum DirtyDetectionMode
		{
			/// <summary>
			/// IsDirty is only set by hand.
			/// </summary>
			None,

			/// <summary>
			/// Every property change notification, except of properties marked
			/// <see cref="NonTracked"/>, sets IsDirty.
			/// </summary>
			ByEventNotification
		}

		public enum DataCloningMode
		{
			Shallow,
			Deep
		}

		private bool isDirty;

		/// <summary>
		/// How all wrappers detect changes; set once at application start.
		/// </summary>
		public static DirtyDetectionMode DetectionMode { get; set; }

		/// <summary>
		/// How copies of wrapped data are to be made; set once at application start.
		/// </summary>
		public static DataCloningMode CloningMode { get; set; }

		/// <summary>
		/// Whether the wrapper has changed since it was created or last cleared.
		/// </summary>
		[NonTracked]
		public bool IsDirty
		{
			get { return isDirty; }
			set
			{
				if (isDirty == value) return;
				isDirty = value;
				OnPropertyChanged(() => IsDirty);
			}
		}

		public abstract string Error { get; }

		public bool IsValid
		{
			get { return string.IsNullOrEmpty(Error); }
		}

		public abstract string this[string columnName] { get; }

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (DetectionMode == DirtyDetectionMode.ByEventNotification
				&& !string.IsNullOrEmpty(e.PropertyName)
				&& !NonTracked.IsBlacklisted(GetType(), e.PropertyName))
			{
				IsDirty = true;
			}

			base.OnPropertyChanged(e);
		}
	}

	/// <summary>
	/// Wrapper around a data object of type T; errors are those of the data.
	/// </summary>
	public abstract class DataWrapper<T> : DataWrapper where T : DataObject
	{
		protected DataWrapper(T data)
		{
			Data = data;
		}

		public T Data { get; private set; }

		public override string Error
		{
			get { return Data.Error; }
		}

		public override string this[string columnName]
		{
			get { return Data[columnName]; }
		}
	}
}
