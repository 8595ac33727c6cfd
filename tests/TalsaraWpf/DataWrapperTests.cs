/*
 * Tests DataWrapper dirty tracking with a wrapper whose tracked Name property writes through to
 * the wrapped Contact, while IsBeingEdited is marked NonTracked. Both properties raise
 * PropertyChanged through OnPropertyChanged. DataWrapper.DetectionMode is static and applies to
 * every wrapper, so each test sets it first, and the test that turns detection off restores
 * ByEventNotification in finally so other tests see the default.
 */
using Talsara.Validation;
using Talsara.Wpf;
using Xunit;

namespace Lie.Tests.TalsaraWpf
{
    public class DataWrapperTests
    {
        public class Contact : DataObject
        {
            public string Name { get; set; }
        }

        private class ContactWrapper : DataWrapper<Contact>
        {
            private bool isBeingEdited;

            public ContactWrapper(Contact data) : base(data)
            {
            }

            public string Name
            {
                get { return Data.Name; }
                set
                {
                    Data.Name = value;
                    // The lambda names the property, so the event carries "Name".
                    OnPropertyChanged(() => Name);
                }
            }

            [NonTracked]
            public bool IsBeingEdited
            {
                get { return isBeingEdited; }
                set
                {
                    isBeingEdited = value;
                    OnPropertyChanged(() => IsBeingEdited);
                }
            }
        }

        [Fact]
        public void ByEventNotificationAChangeOfATrackedPropertyMakesTheWrapperDirtyAndOfANonTrackedOneNot()
        {
            DataWrapper.DetectionMode = DataWrapper.DirtyDetectionMode.ByEventNotification;
            var wrapper = new ContactWrapper(new Contact { Name = "Talsara" });
            var dirtyNotices = 0;
            wrapper.PropertyChanged += (s, e) => { if (e.PropertyName == "IsDirty") dirtyNotices++; };

            wrapper.IsBeingEdited = true;
            Assert.False(wrapper.IsDirty);

            wrapper.Name = "Velda";
            Assert.True(wrapper.IsDirty);
            // The first tracked change raises exactly one IsDirty notification.
            Assert.Equal(1, dirtyNotices);

            // After a reset, a change to the NonTracked property must leave the wrapper clean.
            wrapper.IsDirty = false;
            wrapper.IsBeingEdited = false;
            Assert.False(wrapper.IsDirty);
        }

        [Fact]
        public void WithoutDetectionAChangeLeavesTheWrapperClean()
        {
            DataWrapper.DetectionMode = DataWrapper.DirtyDetectionMode.None;
            try
            {
                var wrapper = new ContactWrapper(new Contact());
                wrapper.Name = "Velda";
                Assert.False(wrapper.IsDirty);
            }
            finally
            {
                DataWrapper.DetectionMode = DataWrapper.DirtyDetectionMode.ByEventNotification;
            }
        }
    }
}
