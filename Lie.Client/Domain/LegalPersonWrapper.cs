/*
 * Two view-model wrappers over contact data, one for a legal person and one for a declaration
 * owner, each exposing the address and contact fields of its data object. Each setter ignores an
 * unchanged value, writes through to the data, then raises its property change and the
 * document-update notification in that order. Country is stored as text and also offered as a
 * CountryEnumeration, with localized display names for pickers, and validation errors come from
 * DataErrorInfo_Future. The declaration-owner wrapper adds an e-mail format check and an event
 * raised when its first-owner flag changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Talsara.Localization;
using Talsara.UI.Commands;
using VeldaZo;
using VeldaZo.Enums;
using Lie.Client.Domain.Base;
using Lie.Client.TalsaraFuture;

namespace Lie.Client.Domain
{
	public class LegalPersonWrapper : DocumentNotifyingDataWrapper<LegalPersonPoco>, ICheckForConflicts<LegalPersonPoco>, IContact
	{
		public LegalPersonWrapper(LegalPersonPoco data) : base(data)
		{
		}

		public override string this[string columnName]
		{
			get
			{
				// A binding to CountryAsEnum reports the error of the stored Country text, since
				// both show the same value; every other column is validated against the data
				// object by its name.
				if (columnName == "CountryAsEnum")
				{
					return base["Country"];
				}
				return DataErrorInfo_Future.GetErrorForProperty(this.Data, columnName);
			}
		}

		public string City
		{
			get
			{
				return this.Data.City;
			}
			set
			{
				if (this.Data.City == value) return;
				this.Data.City = value;
				this.OnPropertyChanged(() => this.City);
				this.OnDocumentUpdateRequired();
			}
		}

		/// <summary>
		/// Not assigned by this class's own methods; CheckForConflicts below records nothing.
		/// </summary>
		public LegalPersonPoco ConflictedData { get; set; }

		public int ContactInfoVersion
		{
			get { return this.Data.ContactInfoVersion; }
			// Unlike the other fields, a new version is stored without a change notification and
			// without marking the document changed.
			set
			{
				this.Data.ContactInfoVersion = value;
			}
		}

		public string Country
		{
			get
			{
				return this.Data.Country;
			}
			set
			{
				if (this.Data.Country == value) return;
				this.Data.Country = value;
				this.OnPropertyChanged(() => this.Country);
				this.OnDocumentUpdateRequired();
			}
		}

		public CountryEnumeration CountryAsEnum
		{
			get
			{
				if (string.IsNullOrWhiteSpace(this.Data.Country))
				{
					return CountryEnumeration.None;
				}
				// Enum.Parse throws when the stored text is not the name of a member;
				// whitespace-only text counts as None.
				return
					(CountryEnumeration) Enum.Parse(typeof (CountryEnumeration), this.Data.Country);
			}
			set
			{
				// ToString gives the member name, so the getter's Enum.Parse reads it back; None
				// is stored as the text "None" rather than as an empty value, and the getter still
				// returns None for it.
				string countryStr = value.ToString();
				if (this.Data.Country == countryStr) return;
				this.Data.Country = countryStr;
				this.OnPropertyChanged(() => this.CountryAsEnum);
				this.OnDocumentUpdateRequired();
			}
		}

		/// <summary>
		/// Builds a new dictionary on each read, looking up the current language through
		/// "CountryDisplayName" plus the member name; None is left out.
		/// </summary>
		public static IDictionary<CountryEnumeration, string> CountryEnumerationValues
		{
			get
			{
				IDictionary<CountryEnumeration, string> values = new Dictionary<CountryEnumeration, string>();
				foreach (CountryEnumeration countryEnumeration in Enum.GetValues(typeof(CountryEnumeration)))
				{
					if (countryEnumeration == CountryEnumeration.None)
					{
						continue;
					}
					var countryDisplayName = LocalizationHelper.GetLocalizedString(string.Format("CountryDisplayName{0}", countryEnumeration));
					values.Add(countryEnumeration, countryDisplayName);
				}
				return values;
			}
		}

		public string Email
		{
			get
			{
				return this.Data.Email;
			}
			set
			{
				if (this.Data.Email == value) return;
				this.Data.Email = value;
				this.OnPropertyChanged(() => this.Email);
				this.OnDocumentUpdateRequired();
			}
		}

		public string Fax
		{
			get
			{
				return this.Data.Fax;
			}
			set
			{
				if (this.Data.Fax == value) return;
				this.Data.Fax = value;
				this.OnPropertyChanged(() => this.Fax);
				this.OnDocumentUpdateRequired();
			}
		}

		public string HouseNumber
		{
			get
			{
				return this.Data.HouseNumber;
			}
			set
			{
				if (this.Data.HouseNumber == value) return;
				this.Data.HouseNumber = value;
				this.OnPropertyChanged(() => this.HouseNumber);
				this.OnDocumentUpdateRequired();
			}
		}

		/// <summary>
		/// Read-only; the identity comes from the data object.
		/// </summary>
		public Guid Id
		{
			get { return this.Data.Id; }
		}

		public bool IsConflicted { get; set; }

		public string Logo
		{
			get
			{
				return this.Data.Logo;
			}
			set
			{
				if (this.Data.Logo == value) return;
				this.Data.Logo = value;
				this.OnPropertyChanged(() => this.Logo);
				this.OnDocumentUpdateRequired();
			}
		}

		public string Name
		{
			get
			{
				return this.Data.Name;
			}
			set
			{
				if (this.Data.Name == value) return;
				this.Data.Name = value;
				this.OnPropertyChanged(() => this.Name);
				this.OnDocumentUpdateRequired();
			}
		}

		public string Phone
		{
			get
			{
				return this.Data.Phone;
			}
			set
			{
				if (this.Data.Phone == value) return;
				this.Data.Phone = value;
				this.OnPropertyChanged(() => this.Phone);
				this.OnDocumentUpdateRequired();
			}
		}

		public string PostalCode
		{
			get
			{
				return this.Data.PostalCode;
			}
			set
			{
				if (this.Data.PostalCode == value) return;
				this.Data.PostalCode = value;
				this.OnPropertyChanged(() => this.PostalCode);
				this.OnDocumentUpdateRequired();
			}
		}

		public string Street
		{
			get
			{
				return this.Data.Street;
			}
			set
			{
				if (this.Data.Street == value) return;
				this.Data.Street = value;
				this.OnPropertyChanged(() => this.Street);
				this.OnDocumentUpdateRequired();
			}
		}

		public string Website
		{
			get
			{
				return this.Data.Website;
			}
			set
			{
				if (this.Data.Website == value) return;
				this.Data.Website = value;
				this.OnPropertyChanged(() => this.Website);
				this.OnDocumentUpdateRequired();
			}
		}

		/// <summary>
		/// Reports no conflict for any input and leaves IsConflicted and ConflictedData untouched,
		/// so AdoptServerVersion and DiscardChanges below have nothing to resolve.
		/// </summary>
		public bool CheckForConflicts(LegalPersonPoco poco)
		{
			return false;
		}

		public void AdoptServerVersion()
		{
		}

		public void DiscardChanges()
		{
		}
	}

	/// <summary>
	/// Offers the same field wrappers as LegalPersonWrapper without conflict handling, plus a
	/// checked e-mail address and a first-owner flag with its own change event.
	/// </summary>
	public class DeclarationOwnerWrapper : DocumentNotifyingDataWrapper<DeclarationOwnerPoco>, IContact
	{
		/// <summary>
		/// Starts from a new, empty data object.
		/// </summary>
		public DeclarationOwnerWrapper() : this(new DeclarationOwnerPoco())
		{
		}

		public DeclarationOwnerWrapper(DeclarationOwnerPoco data) : base(data)
		{
		}

		public override string this[string columnName]
		{
			get
			{
				// Same mapping as in LegalPersonWrapper: CountryAsEnum takes the error of the
				// Country text.
				if (columnName == "CountryAsEnum")
				{
					return base["Country"];
				}
				return DataErrorInfo_Future.GetErrorForProperty(this.Data, columnName);
			}
		}

		public string City
		{
			get
			{
				return this.Data.City;
			}
			set
			{
				if (this.Data.City == value) return;
				this.Data.City = value;
				this.OnPropertyChanged(() => this.City);
				this.OnDocumentUpdateRequired();
			}
		}

		public int ContactInfoVersion
		{
			get { return this.Data.ContactInfoVersion; }
			// As in LegalPersonWrapper, storing a version raises no notification and does not mark
			// the document changed.
			set
			{
				this.Data.ContactInfoVersion = value;
			}
		}

		public string Country
		{
			get
			{
				return this.Data.Country;
			}
			set
			{
				if (this.Data.Country == value) return;
				this.Data.Country = value;
				this.OnPropertyChanged(() => this.Country);
				this.OnDocumentUpdateRequired();
			}
		}

		public CountryEnumeration CountryAsEnum
		{
			get
			{
				// Blank text maps to None without parsing; text that names no member makes
				// Enum.Parse throw an ArgumentException.
				if (string.IsNullOrWhiteSpace(this.Data.Country))
				{
					return CountryEnumeration.None;
				}
				return (CountryEnumeration) Enum.Parse(typeof (CountryEnumeration), this.Data.Country);
			}
			set
			{
				// Member name as text, the form the getter parses back.
				string countryStr = value.ToString();
				if (this.Data.Country == countryStr) return;
				this.Data.Country = countryStr;
				this.OnPropertyChanged(() => this.CountryAsEnum);
				this.OnDocumentUpdateRequired();
			}
		}

		/// <summary>
		/// Uses the same lookup as LegalPersonWrapper.CountryEnumerationValues; each read returns a
		/// fresh dictionary in the current language, so a read after a culture change yields the
		/// updated names.
		/// </summary>
		public static IDictionary<CountryEnumeration, string> CountryEnumerationValues
		{
			get
			{
				IDictionary<CountryEnumeration, string> values = new Dictionary<CountryEnumeration, string>();
				foreach (CountryEnumeration countryEnumeration in Enum.GetValues(typeof(CountryEnumeration)))
				{
					if (countryEnumeration == CountryEnumeration.None)
					{
						continue;
					}
					var countryDisplayName = LocalizationHelper.GetLocalizedString(string.Format("CountryDisplayName{0}", countryEnumeration));
					values.Add(countryEnumeration, countryDisplayName);
				}
				return values;
			}
		}

		public string Email
		{
			get
			{
				return this.Data.Email;
			}
			set
			{
				if (this.Data.Email == value) return;
				if (!string.IsNullOrWhiteSpace(value) && !Regex.IsMatch(value, @"^\S+@\S+\.\S+$"))
				{
					throw new ArgumentException(LocalizationHelper.GetLocalizedString(() => Resources.LegalPersonWrapperErrorValidEmail));
				}
				this.Data.Email = value;
				this.OnPropertyChanged(() => this.Email);
				this.OnDocumentUpdateRequired();
			}
		}

		public string Fax
		{
			get
			{
				return this.Data.Fax;
			}
			set
			{
				if (this.Data.Fax == value) return;
				this.Data.Fax = value;
				this.OnPropertyChanged(() => this.Fax);
				this.OnDocumentUpdateRequired();
			}
		}

		public string HouseNumber
		{
			get
			{
				return this.Data.HouseNumber;
			}
			set
			{
				if (this.Data.HouseNumber == value) return;
				this.Data.HouseNumber = value;
				this.OnPropertyChanged(() => this.HouseNumber);
				this.OnDocumentUpdateRequired();
			}
		}

		public Guid Id
		{
			get { return this.Data.Id; }
		}

		public bool IsConflicted { get; set; }

		public bool IsFirstDeclarationOwner
		{
			get
			{
				return this.Data.IsFirstDeclarationOwner;
			}
			set
			{
				if (this.Data.IsFirstDeclarationOwner == value) return;
				this.Data.IsFirstDeclarationOwner = value;
				this.OnPropertyChanged(() => this.IsFirstDeclarationOwner);
				this.OnDocumentUpdateRequired();
				// Raised after the document-update notification and carries the new flag value;
				// the null check skips the call when nobody has subscribed.
				if (this.firstDeclarationOwnerChanged != null)
				{
					this.firstDeclarationOwnerChanged(this, new Talsara.EventArgs.ObjectEventArgs<bool>(value));
				}
			}
		}

		public string Logo
		{
			get
			{
				return this.Data.Logo;
			}
			set
			{
				if (this.Data.Logo == value) return;
				this.Data.Logo = value;
				this.OnPropertyChanged(() => this.Logo);
				this.OnDocumentUpdateRequired();
			}
		}

		public string Name
		{
			get
			{
				return this.Data.Name;
			}
			set
			{
				if (this.Data.Name == value) return;
				this.Data.Name = value;
				this.OnPropertyChanged(() => this.Name);
				this.OnDocumentUpdateRequired();
			}
		}

		public string Phone
		{
			get
			{
				return this.Data.Phone;
			}
			set
			{
				if (this.Data.Phone == value) return;
				this.Data.Phone = value;
				this.OnPropertyChanged(() => this.Phone);
				this.OnDocumentUpdateRequired();
			}
		}

		public string PostalCode
		{
			get
			{
				return this.Data.PostalCode;
			}
			set
			{
				if (this.Data.PostalCode == value) return;
				this.Data.PostalCode = value;
				this.OnPropertyChanged(() => this.PostalCode);
				this.OnDocumentUpdateRequired();
			}
		}

		public string Street
		{
			get
			{
				return this.Data.Street;
			}
			set
			{
				if (this.Data.Street == value) return;
				this.Data.Street = value;
				this.OnPropertyChanged(() => this.Street);
				this.OnDocumentUpdateRequired();
			}
		}

		public string Website
		{
			get
			{
				return this.Data.Website;
			}
			set
			{
				if (this.Data.Website == value) return;
				this.Data.Website = value;
				this.OnPropertyChanged(() => this.Website);
				this.OnDocumentUpdateRequired();
			}
		}

		/// <summary>
		/// Backing delegate for FirstDeclarationOwnerChanged, held in a field so the add accessor
		/// can reject duplicates.
		/// </summary>
		private EventHandler<Talsara.EventArgs.ObjectEventArgs<bool>> firstDeclarationOwnerChanged;
		public event EventHandler<Talsara.EventArgs.ObjectEventArgs<bool>> FirstDeclarationOwnerChanged
		{
			add
			{
				// A handler already in the invocation list is not added again, so subscribing the
				// same method on the same target twice still gives one call per change; Contains
				// compares delegates by target and method.
				if (this.firstDeclarationOwnerChanged == null || !this.firstDeclarationOwnerChanged.GetInvocationList().Contains(value))
				{
					this.firstDeclarationOwnerChanged += value;
				}
			}

			// Removing a handler that was never added leaves the list unchanged.
			remove { this.firstDeclarationOwnerChanged -= value; }
		}
	}
}
