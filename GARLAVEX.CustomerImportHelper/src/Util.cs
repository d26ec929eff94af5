/*
 * Builds an Address entity from separate string fields, moving the second street line into the
 * first when the first is null or empty.
 */
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.CustomerImportHelper
{
    public class Util
    {

        public static Address BuildAddressFromParts(string address1, string address2, string city, string state, string zip, string country)
        {
            Address address = new Address();

            if (!string.IsNullOrEmpty(address1))
            {
                address.Address1 = address1;
                address.Address2 = address2;
            }
            else
            {
                // If address1 is "" and address2 is "Suite 4", Address1 becomes "Suite 4" and
                // Address2 is never assigned here.
                address.Address1 = address2;
            }

            address.City = city;
            address.State = state;
            address.Zip = zip;
            address.Country = country;
            return address;
        }
    }
}
