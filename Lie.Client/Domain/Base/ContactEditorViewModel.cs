/*
 * Keeps a contact wrapper in an editor in step with the shared contact list. The command built in
 * the constructor is enabled only while the view model is Enabled and ContactManager holds an
 * entry with the wrapper's Id and a strictly higher ContactInfoVersion. Running the command copies
 * that entry's fields onto the wrapper.
 */
using System;
using System.Linq;

using VeldaZo;

using Lie.Client.Tools;

using Talsara.EventArgs;
using Talsara.UI;

namespace Lie.Client.Domain.Base
{
    public abstract class ContactEditorViewModel<TWrapper, TPoco> : ObservableObjectExtended
        where TWrapper : DocumentNotifyingDataWrapper<TPoco>, IContact
        where TPoco : LegalPersonPoco, new()
    {
        protected ContactEditorViewModel()
        {
            // The out value is thrown away here. UpdateContact repeats the same check when it
            // runs, so if the shared list changed after the button was enabled, nothing is copied.
            UpdateSelectedAuthorCommand = new Talsara.UI.Commands.RelayCommand<TWrapper>(UpdateContact, o =>
                {
                    LegalPersonPoco updatedVersion;
                    return Enabled && CanBeUpdated(o, out updatedVersion);
                });
        }

        public Talsara.UI.Commands.RelayCommand<TWrapper> UpdateSelectedAuthorCommand { get; }

        private static bool CanBeUpdated(TWrapper wrapper, out LegalPersonPoco updatedVersion)
        {
            if (wrapper == null)
            {
                updatedVersion = null;
                return false;
            }

            // Id and version are read before the search so the lambda compares against a fixed Id.
            // An entry with the same Id but a lower or equal version does not count.
            Guid currentId = wrapper.Id;
            int currentContactVersion = wrapper.Data.ContactInfoVersion;
            updatedVersion = ContactManager.Instance.Contacts.FirstOrDefault(c => c.Id == currentId);
            if (updatedVersion == null)
            {
                return false;
            }

            // Only a strictly newer version counts. A wrapper at 3 with the list at 5 allows the
            // update, while 5 against 5 or 5 against 4 does not.
            if (updatedVersion.ContactInfoVersion <= currentContactVersion)
            {
                return false;
            }

            return true;
        }

        protected override void Dispose(bool disposeManaged)
        {
            // Later Dispose calls return early, so the command is disposed at most once, before
            // the base cleanup.
            if (Disposed)
            {
                return;
            }

            UpdateSelectedAuthorCommand.Dispose();
            base.Dispose(disposeManaged);
        }

        private static void UpdateContact(TWrapper o)
        {
            LegalPersonPoco updatedVersion;
            if (!CanBeUpdated(o, out updatedVersion))
            {
                return;
            }

            // Each field is assigned through the wrapper, one by one, so every property raises its
            // own change on the document wrapper.
            o.City = updatedVersion.City;
            o.Country = updatedVersion.Country;
            o.Email = updatedVersion.Email;
            o.Fax = updatedVersion.Fax;
            o.HouseNumber = updatedVersion.HouseNumber;
            o.Logo = updatedVersion.Logo;
            o.Name = updatedVersion.Name;
            o.Phone = updatedVersion.Phone;
            o.PostalCode = updatedVersion.PostalCode;
            o.Street = updatedVersion.Street;
            o.Website = updatedVersion.Website;
            // The version is copied last, so the wrapper's version becomes the list's (3 to 5 in
            // the example). CanBeUpdated then turns false and the command stays disabled until a
            // newer version appears.
            o.ContactInfoVersion = updatedVersion.ContactInfoVersion;
        }
    }
}
