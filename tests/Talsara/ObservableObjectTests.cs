/*
 * Checks change notification, dependent properties and deep copying on a small
 * ObservableObjectExtended subclass.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Talsara.Attributes;
using Talsara.UI;
using Talsara.UI.Extensions;
using Xunit;

namespace Lie.Tests.TalsaraTests
{
    public class ObservableObjectTests
    {
        [DataContract(IsReference = true)]
        public class Contact : ObservableObjectExtended
        {
            [DataMember]
            public string First
            {
                // No backing field is declared; the base class stores and returns the value, and
                // no property name is passed.
                get { return Get<string>(); }
                set { SetAndRaisePropertyChanged(value); }
            }

            [DataMember]
            public string Last
            {
                get { return Get<string>(); }
                set { SetAndRaisePropertyChanged(value); }
            }

            /// <summary>
            /// DependsOn makes a change of First or Last raise FullName as well, though FullName
            /// has no setter.
            /// </summary>
            [DependsOn("First", "Last")]
            public string FullName
            {
                get { return First + " " + Last; }
            }
        }

        [Fact]
        public void SettingAPropertyRaisesItAndItsDependants()
        {
            var contact = new Contact();
            var raised = new List<string>();
            contact.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            contact.First = "Ada";

            // With Last still null, the full name is First followed by a space.
            Assert.Equal(new[] { "First", "FullName" }, raised);
            Assert.Equal("Ada ", contact.FullName);
        }

        [Fact]
        public void ADataContractCopyCanBeChanged()
        {
            var contact = new Contact { First = "Ada", Last = "Lovelace" };

            // The copy is subscribed only after its First changes, so just Last and FullName are
            // recorded; the original keeps its values, and DependsOn still works on the copy.
            var copy = contact.MakeDeepCopy();
            copy.First = "Augusta";
            var raised = new List<string>();
            copy.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            copy.Last = "King";

            Assert.Equal("Augusta King", copy.FullName);
            Assert.Equal(new[] { "Last", "FullName" }, raised);
            Assert.Equal("Ada Lovelace", contact.FullName);
        }
    }
}
