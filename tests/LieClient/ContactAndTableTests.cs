/*
 * Checks that Lie.Client's wrappers ask the document for an update only when a value really
 * changes. An invalid owner e-mail is rejected with a localized message and leaves the old value
 * and the update count unchanged. A user row is removable and refreshes its DisplayValue, while a
 * data row is not removable.
 */
using System;
using System.Collections.Generic;
using Lie.Client.Domain;
using VeldaZo;
using VeldaZo.Enums;
using Xunit;

namespace Lie.Tests.LieClient
{
    /// <summary>
    /// The owner test switches LocalizationHelper's static resources, so these tests share a
    /// collection and xUnit does not run them in parallel with other tests that use that state.
    /// </summary>
    [Collection("LocalizationHelper")]
    public class ContactAndTableTests
    {
        [Fact]
        public void AnEditedContactAsksTheDocumentForAnUpdateOnlyOnARealChange()
        {
            // The document marks itself dirty on each update it is asked for.
            var contact = new LegalPersonWrapper(new LegalPersonPoco { Name = "Velda", Country = "Germany" });
            var updates = 0;
            contact.DocumentUpdateRequired += (s, e) => updates++;

            // A version change is not a content change, so the count must stay at 0.
            contact.ContactInfoVersion = 4;
            Assert.Equal(0, updates);

            contact.City = "Berlin";
            // Repeating the same City adds no update: City gives 1, the repeat gives 0 and the
            // country change gives 1, so the total is 2.
            contact.City = "Berlin";
            contact.CountryAsEnum = CountryEnumeration.Austria;
            Assert.Equal(2, updates);
            // The enum is stored on the data as its name text.
            Assert.Equal("Austria", contact.Data.Country);
        }

        [Fact]
        public void AnOwnersEmailMustBeAnAddressElseTheOldOneStays()
        {
            // Without this, the message would be looked up in another assembly's resources and the
            // text assertion would not match.
            ClientTestData.UseClientResources();
            var owner = new DeclarationOwnerWrapper(new DeclarationOwnerPoco { Email = "info@velda.example" });
            var updates = 0;
            owner.DocumentUpdateRequired += (s, e) => updates++;

            var error = Assert.Throws<ArgumentException>(() => owner.Email = "info at velda");
            Assert.Equal("Please enter a valid e-mail address.", error.Message);
            Assert.Equal("info@velda.example", owner.Email);
            Assert.Equal(0, updates);

            // An empty address is accepted as clearing the field and counts as one change.
            owner.Email = string.Empty;
            Assert.Equal(string.Empty, owner.Data.Email);
            Assert.Equal(1, updates);
        }

        [Fact]
        public void OnlyAUserRowCanBeRemovedAndAChangedValueRefreshesItsDisplayAndTheDocument()
        {
            var userRow = new StandardRowWrapper(new StandardRowPoco { RowType = RowType.FreeRow, ValueType = global::VeldaZo.Enums.ValueType.String });
            var dataRow = new StandardRowWrapper(new StandardRowPoco { RowType = RowType.DataRow });
            var changed = new List<string>();
            var updates = 0;
            userRow.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            userRow.DocumentUpdateRequired += (s, e) => updates++;

            userRow.Value = "12 mm";
            // The repeated value must not raise a second update, so the count stays at 1.
            userRow.Value = "12 mm";

            // Removability follows the row type: FreeRow can be removed, DataRow cannot.
            Assert.True(userRow.CanBeRemoved);
            Assert.False(dataRow.CanBeRemoved);
            Assert.Equal("12 mm", userRow.DisplayValue);
            Assert.Contains("DisplayValue", changed);
            Assert.Equal(1, updates);
        }
    }
}
