/*
 * Describes a zone by name, state, two zip values and the id of the zone group that owns it. Two
 * static helpers serve callers. One wraps the constant default zone id in a new BusinessId. The
 * other finds a zone in a collection by GarlavexId or GlobalId, and ZoneGroup uses it to pair its
 * zones with another group's zones during data sync.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Summary description for Zone.
    /// </summary>
    public class Zone : Entity
    {
        private const int DefaultZoneId = 0;

        private BusinessString name = null;
        private BusinessId zoneGroupId = null;
        private BusinessString state = null;
        private BusinessString zip1 = null;
        private BusinessString zip2 = null; 

        public Zone ()
        {
        }

        public BusinessString Name
        {
            get {
                return name;
            }
            set {
                name = value;
            }
        }
        public BusinessId ZoneGroupId
        {
            get {
                return zoneGroupId;
            }
            set {
                zoneGroupId = value;
            }
        }
        public BusinessString State
        {
            get {
                return state;
            }
            set {
                state = value;
            }
        }
        public BusinessString Zip1
        {
            get {
                return zip1;
            }
            set {
                zip1 = value;
            }
        }
        public BusinessString Zip2
        {
            get {
                return zip2;
            }
            set {
                zip2 = value;
            }
        }

        /// <summary>
        /// Retrieves the Zone ID to use to determine the default tax rate.
        /// </summary>
        public static BusinessId GetDefaultZoneId()
        {
            // Each call builds a new BusinessId from DefaultZoneId, which is 0.
            return new BusinessId(DefaultZoneId);
        }

        /// <summary>
        /// Given a collection of Zone objects, iterate over the collection
        /// to find one that most closely matches the search Zone data,
        /// and return it.
        /// </summary>
        public static Zone FindZone(EntityCollection zones, Zone searchZone)
        {
            // A null or empty collection returns null before searchZone is checked, so a null
            // searchZone only throws when there are zones to search.
            if(zones == null || zones.Count == 0)
            {
                return null;
            }
            if(searchZone == null)
            {
                throw new System.ArgumentNullException("searchZone");
            }

            if(zones != null)
            {
                // Returns the first zone in collection order whose GarlavexId or GlobalId equals
                // the search zone's, or null once the loop finds none.
                foreach(Zone zone in zones)
                {
                    if (zone.GarlavexId == searchZone.GarlavexId)
                    {
                        return zone;
                    }
                    else if (zone.GlobalId == searchZone.GlobalId)
                    {
                        return zone;
                    }
                }
            }
            return null;
        }
    }
}
