/*
 * Implements IDataErrorInfo for an observable object by passing the object to DataErrorInfo's
 * GetError for the whole-object message and to GetErrorForProperty for a single property's
 * message.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Talsara.UI;
using Talsara.Validation;

namespace Talsara.Wpf
{
	[System.Serializable]
	[DataContract(IsReference = true)]
	public class ObservableDataObject : ObservableObject, IDataErrorInfo
	{
		#region IDataErrorInfo Members

		[IgnoreDataMember]
		public virtual string Error
		{
			get { return DataErrorInfo.GetError(this); }
		}

		public virtual bool IsValid()
		{
			// Valid means Error is null or empty, so an override of Error also changes this
			// result.
			return string.IsNullOrEmpty(this.Error);
		}

		public virtual string this[string propertyName]
		{
			get
			{
				return DataErrorInfo.GetErrorForProperty(this, propertyName);
			}
		}

		#endregion
	}
}
