using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Talsara.Wpf
{
	/// <summary>
	/// This attribute makes changes on the property be 'untracked'
	/// This is used to detect if the property is 'dirty'
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class NonTracked : Attribute
	{
		/// <summary>
		/// Cache of per-type blacklists. It is filled once per type and never invalidated.
		/// </summary>
		private static readonly Dictionary<Type, string[]> _dict = new Dictionary<Type, string[]>();
		private static readonly object _lockObject = new object();

		/// <summary>
		/// Queries the blacklist for the specified object type
		/// </summary>
		/// <param name="type"></param>
		/// <param name="propertyName"></param>
		public static bool IsBlacklisted(Type type, string propertyName)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			if (string.IsNullOrEmpty(propertyName))
				throw new ArgumentNullException("propertyName");

			// Each type is reflected only once. Reads and writes both happen inside
			// the lock.
			string[] list;
			lock (_lockObject)
			{
				if (!_dict.ContainsKey(type))
					_dict.Add(type, GetBlacklistForType(type));
				list = _dict[type];
			}

			if (list == null)
			{
				throw new InvalidOperationException(string.Format("Error reflecting the propertyBlacklist for object '{0}'!", type));
			}

			// Matching is ordinal and case-sensitive.
			return list.Where(s => s.Equals(propertyName)).Any();
		}

		/// <summary>Gets all properties which are annotated with <see cref="NonTracked"/>.</summary>
		/// <param name="t">The object for which the blacklist should be generated.</param>
		/// <returns>Returns all property names, which are annotated with <see cref="NonTracked"/>.</returns>
		private static string[] GetBlacklistForType(Type t)
		{
			var blacklist = new List<string>();
			// GetRuntimeProperties includes non-public and inherited properties, so attributes on
			// base-class properties are also found.
			foreach (var prop in t.GetRuntimeProperties())
			{
				foreach (var att in Attribute.GetCustomAttributes(prop))
				{
					if (att is NonTracked)
					{
						blacklist.Add(prop.Name);
					}
				}
			}
			return blacklist.ToArray();
		}
	}
}
