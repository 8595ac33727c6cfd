/*
 * Checks that DataObject turns data-annotation attributes into IDataErrorInfo messages, written
 * out literally or looked up in resources.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Talsara.Localization;
using Talsara.Validation;
using Xunit;

namespace Lie.Tests.TalsaraTests
{
    [Collection("LocalizationHelper")]
    public class ValidationTests
    {
        public class Person : DataObject
        {
            [Required(ErrorMessage = "Name fehlt")]
            public string Name { get; set; }

            /// <summary>
            /// This message comes from the AgeMissing resource of the resources chosen at the start
            /// of the test; NotDefault fails on 0, the default of int.
            /// </summary>
            [NotDefault(ErrorMessageResourceName = "AgeMissing")]
            public int Age { get; set; }
        }

        [Fact]
        public void DataObjectReportsLiteralAndLocalizedErrorsThroughIDataErrorInfo()
        {
            // No entry assembly under the test host: the resources come from this assembly.
            Lie.Tests.LieClient.ClientTestData.UseResourcesOf(typeof(ValidationTests).Assembly.GetName().Name, null);
            IDataErrorInfo person = new Person();

            Assert.Equal("Name fehlt", person["Name"]);
            Assert.Equal("Alter fehlt", person["Age"]);
            // A property without attributes gives null and a valid one gives an empty string;
            // Error collects the messages of the invalid ones.
            Assert.Null(person["Unknown"]);
            Assert.Contains("Name fehlt", person.Error);
            Assert.False(((Person)person).IsValid());

            var valid = new Person { Name = "Ada", Age = 36 };
            Assert.Equal(string.Empty, valid["Name"]);
            Assert.True(valid.IsValid());
        }
    }
}
