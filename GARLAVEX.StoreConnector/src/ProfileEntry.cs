/*
 * Holds one profile entry: a named item with a sync direction, an owner, a timer, and locked and
 * active flags, all exposed through plain get-set properties with no checks.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector
{
    public class ProfileEntry:BusinessObject
    {
        string entryName;
        SyncDir direction;
        bool locked;
        bool active;
        SyncOwner owner;
        int syncTimer;

        /// <summary>
        /// The parameterless constructor leaves entryName null, direction at its zero default, and
        /// both Locked and Active false, while the named constructor marks the entry active; both
        /// set the owner to Shared and the timer to 15.
        /// </summary>
        public ProfileEntry()
        {
            this.owner = SyncOwner.Shared;
            this.syncTimer = 15;
        }

        public ProfileEntry(string entryName, SyncDir direction)
        {
            this.entryName = entryName;
            this.direction = direction;
            this.locked = false;
            this.active = true;
            this.owner = SyncOwner.Shared;
            this.syncTimer = 15;
        }

        public bool Active
        {
            get { return active; }                
            set { active = value; }                
        }
      
        public bool Locked
        {
            get { return locked; }                
            set { locked = value; }                
        }
        
        public string EntryName
        {
            get { return entryName; }                
            set { entryName = value; }                
        }
        
        public SyncDir Direction
        {
            get { return direction; }
            set { direction = value; }                
        }

        public SyncOwner Owner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }

        /// <summary>
        /// Any int is stored, including zero or negative values; nothing here interprets the timer.
        /// </summary>
        public int SyncTimer
        {
            get { return this.syncTimer; }
            set { this.syncTimer = value; }
        }
        
    }
}
