/*
 * Holds a zone group: name, out-of-zone message, ZoneType and its collection of zones. The DTO
 * attribute links it to ZoneGroupDTO under the names ShippingZone and ShippingZones. Its data-sync
 * copy pairs zones between this group and the target through Zone.FindZone.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Zone group business entity
    /// </summary>
    [DTO(typeof(ZoneGroupDTO), "ShippingZone", "ShippingZones")]
    public class ZoneGroup : Entity
    {
        private BusinessString name = null;
        private BusinessString outOfZoneMessage = null;

        private ZoneType zoneType;

        /// <summary>
        /// A collection of zone entities
        /// </summary>
        private EntityCollection zones;

        public ZoneGroup ()
        {
            zones = new EntityCollection();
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
        public BusinessString OutOfZoneMessage
        {
            get {
                return outOfZoneMessage;
            }
            set {
                outOfZoneMessage = value;
            }
        }
        public ZoneType ZoneType
        {
            get {
                return zoneType;
            }
            set {
                zoneType = value;
            }
        }
        public EntityCollection Zones
        {
            get {
                return zones;
            }
            set {
                zones = value;
            }
        }

        public override void DataSyncCopyTo(Entity entityTo)
        {
            if(entityTo == null) 
            {
                throw new ArgumentNullException("entityTo");
            }
            ZoneGroup groupTo = entityTo as ZoneGroup;
            if(groupTo == null)
            {
                throw new ArgumentException("entityTo");
            }

            base.DataSyncCopyTo(entityTo);

            // Called after the base copy and before both loops below walk this.Zones.
            LoadAssociations();

            Zone existingZone;
            if(groupTo.Zones != null)
            {
                // Each target zone that has a match in this group receives that zone's data, and
                // the matching zone here gets its ZoneGroupId set to a new copy of this group's
                // Id. Target zones without a match are left unchanged.
                foreach(Zone zone in groupTo.Zones)
                {
                    existingZone = Zone.FindZone(this.Zones, zone);
                    if(existingZone != null)
                    {
                        existingZone.DataSyncCopyTo(zone);
                        existingZone.ZoneGroupId = new BusinessId(this.Id);
                    }
                }
            }

            // delete only the zones that do not exist in the target collection
            Zone matchingZone;
            foreach (Zone zone in this.Zones)
            {
                // If the target's Zones is null, FindZone returns null for every zone, so every
                // zone of this group is deleted.
                matchingZone = Zone.FindZone(groupTo.Zones, zone);
                if (matchingZone == null)
                {
                    zone.EntityMapper.DeleteEntity(zone, false);
                }
            }
        }
    }
}
