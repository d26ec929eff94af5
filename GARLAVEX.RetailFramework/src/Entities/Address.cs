/*
 * Address is an Entity holding six address strings. Each setter changes the field and sets
 * Modified only when the new value differs, so assigning an equal value leaves the entity
 * unmodified. Static helpers abbreviate country names, copy an address through its setters and
 * compare two addresses field by field.
 */
using System;
using GARLAVEX.RetailFramework.Data;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Address contains generic address details.
    /// </summary>
    public class Address : Entity
    {
        private string address1;
        private string address2;
        private string city;
        private string state;
        private string zip;
        private string country;

        /// <summary>
        /// Address constructor
        /// </summary>
        public Address()
        {}

        /// <summary>
        /// Fields are copied directly rather than through the setters, so building from a Location
        /// does not set Modified. A null location throws NullReferenceException.
        /// </summary>
        public Address(Location location)
        {
            address1 = location.Address1;
            address2 = location.Address2;
            city = location.City;
            state = location.State;
            zip = location.Zip;
            country = location.Country;
            
        }
        public string Address1
        {
            get { return address1; }
            set 
            { 
                // String != compares values with case, so "Main St" to "main st" counts as a
                // change and sets Modified.
                if (address1 != value)
                {
                    address1 = value;
                    Modified = true;
                }
            }
        }

        public string Address2
        {
            get { return address2; }
            set 
            { 
                if (address2 != value)
                {
                    address2 = value;
                    Modified = true;
                }
            }
        }

        public string City
        {
            get { return city; }
            set 
            { 
                if (city != value)
                {
                    city = value;
                    Modified = true;
                }
            }
        }

        public string State
        {
            get { return state; }
            set 
            { 
                if (state != value)
                {
                    state = value;
                    Modified = true;
                }
            }
        }

        public string Zip
        {
            get { return zip; }
            set 
            { 
                if (zip != value)
                {
                    zip = value;
                    Modified = true;
                }
            }
        }

        public string Country
        {
            get { return country; }
            set 
            { 
                if (country != value)
                {
                    country = value;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Joins Address1, City, State and Zip in that order, with StrUtil helpers supplying the
        /// separators; Address2 and Country are not included.
        /// </summary>
        public string Location
        {
            get
            {
                string strAddress = StrUtil.SafeString(Address1);
                strAddress = StrUtil.AddTrailingSpace(strAddress, ",");
                strAddress += StrUtil.SafeString(City);
                strAddress = StrUtil.AddTrailingSpace(strAddress, ",");
                strAddress += StrUtil.SafeString(State);
                strAddress = StrUtil.AddTrailingSpace(strAddress);
                strAddress += StrUtil.SafeString(Zip);

                return strAddress;
            }
        }

        public static string GetCountryAbrv(string country)
        {
            // Both null and "" return "".
            if (String.IsNullOrEmpty(country))
                return "";

            // The comparisons ignore case, so "united states" gives "US" and "CANADA" gives "CA".
            // Any other name, such as "Mexico", is returned unchanged.
            if (String.Compare(country, "United States of America", true) == 0 || String.Compare(country, "United States", true) == 0)
                return "US";

            if (String.Compare(country, "Canada", true) == 0)
                return "CA";

            return country;
        }

        /// <summary>
        /// A null source gives null. The copy is filled through the setters, so its Modified flag
        /// follows their change check, not the source's flag.
        /// </summary>
        public static Address Copy(Address addressFrom)
        {
            Address addressTo = null;

            if (addressFrom != null)
            {
                addressTo = new Address();
                addressTo.Address1 = StrUtil.Copy(addressFrom.Address1);
                addressTo.Address2 = StrUtil.Copy(addressFrom.Address2);
                addressTo.City = StrUtil.Copy(addressFrom.City);
                addressTo.State = StrUtil.Copy(addressFrom.State);
                addressTo.Zip = StrUtil.Copy(addressFrom.Zip);
                addressTo.Country = StrUtil.Copy(addressFrom.Country);
            }
            return addressTo;
        }

        /// <summary>
        /// Two nulls count as equal and exactly one null as unequal. Otherwise all six fields must
        /// match under StrUtil.Compare, and checking stops at the first mismatch.
        /// </summary>
        static public bool Compare(Address address1, Address address2)
        {
            if (address1 != null && address2 != null)
            {
                if (!StrUtil.Compare(address1.Address1, address2.Address1))
                    return false;

                if (!StrUtil.Compare(address1.Address2, address2.Address2))
                    return false;

                if (!StrUtil.Compare(address1.City, address2.City))
                    return false;

                if (!StrUtil.Compare(address1.State, address2.State))
                    return false;

                if (!StrUtil.Compare(address1.Zip, address2.Zip))
                    return false;

                if (!StrUtil.Compare(address1.Country, address2.Country))
                    return false;

                return true;
            }
            else if (address1 == null && address2 == null)
            {
                return true;
            }
            return false;
        }
    }
}
