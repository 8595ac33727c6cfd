using System.Collections.Generic;
using System.Linq.Expressions;
using Talsara.UI;

namespace Talsara.Wpf
{
	/// <summary>
	/// Provides a 'saver' wrapper for objects referrencing a reference-object, which could become null.
	/// Use this wrapper, when you bind an ObservableList.ItemSource with an objects reference to a root object. As soon as the root object becomes null,
	/// this could be evaluated in the getter of this object, instead of killing the DataBinding
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class NullableObject<T> : ObservableObject where T : class
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="value"></param>
		public NullableObject(T value = null)
		{
			this.Value = value;
		}

		private T value;

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>
		/// The value.
		/// </value>
		public T Value
		{
			get { return this.value; }
			set
			{
				// Reference comparison for class types, so assigning the same instance again
				// raises no notification.
				if (this.value == value)
					return;
				this.value = value;
				OnPropertyChanged(() => Value);
			}
		}

		/// <summary>
		/// Returns true, if the value is not null
		/// </summary>
		public bool HasValue { get { return !(this.Value == null); } }

		/// <summary>
		/// The conversion operator for simplifing the usage for this.
		/// </summary>
		/// <param name="nullable"></param>
		/// <returns></returns>
		public static implicit operator T(NullableObject<T> nullable)
		{
			// object.Equals is used so the wrapper's own == overload is not invoked; a null
			// wrapper converts to null.
			if (!object.Equals(nullable, null))
				return nullable.Value;
			else
				return default(T);

		}

		/// <summary>
		/// Wraps the object in a new <see cref="NullableObject{T}"/>
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static implicit operator NullableObject<T>(T obj)
		{
			// Each implicit conversion allocates a new wrapper, so two conversions of the same
			// object are different instances.
			return new NullableObject<T>(obj);
		}

		/// <summary>
		/// Operator to check equality between referrence objs
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public static bool operator ==(T x, NullableObject<T> y)
		{
			// Compares by reference against the wrapped value; a null wrapper equals only a null
			// object.
			if (ReferenceEquals(y, null))
				return ReferenceEquals(x, null);
			return ReferenceEquals(x, y.Value);
		}

		/// <summary>
		/// Operator to check inequality between referrence objs
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public static bool operator !=(T x, NullableObject<T> y)
		{
			return !(x == y);
		}

		/// <summary>
		/// Handly helper to check if the reference is still the same
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		protected bool Equals(NullableObject<T> other)
		{
			// Uses the wrapped type's own equality, unlike the == operator, which compares
			// references.
			return EqualityComparer<T>.Default.Equals(this.value, other.value);
		}

		/// <summary>
		/// returns true, if the object referrences are still the same
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Exact type match, so a derived wrapper type never equals a base NullableObject.
			if (obj.GetType() != this.GetType()) return false;
			return Equals((NullableObject<T>)obj);
		}

		/// <summary>
		/// Generates a hashcode based on the related object
		/// </summary>
		/// <returns>Hashcode from related obj</returns>
		public override int GetHashCode()
		{
			// Hash of null is 0. The hash follows the mutable Value, so a wrapper whose value
			// changes is no longer found again in a hash set.
			return EqualityComparer<T>.Default.GetHashCode(this.Value);
		}
	}
}
