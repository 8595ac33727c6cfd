/*
 * Describes a contact through settable strings for name, address, phone, fax, email, website and
 * logo, plus an int version; Id has only a getter, so callers through this interface cannot change
 * it.
 */
using System;

namespace Lie.Client.Domain.Base
{
    public interface IContact
    {
        string City { get; set; }

        int ContactInfoVersion { get; set; }

        string Country { get; set; }

        string Email { get; set; }

        string Fax { get; set; }

        string HouseNumber { get; set; }

        Guid Id { get; }

        string Logo { get; set; }

        string Name { get; set; }

        string Phone { get; set; }

        string PostalCode { get; set; }

        string Street { get; set; }

        string Website { get; set; }
    }
}
