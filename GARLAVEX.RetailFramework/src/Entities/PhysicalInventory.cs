using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public class PhysicalInventory : Entity
	{
		/// <summary>
		/// Possible states of the PhysicalInventory
		/// </summary>
		public enum Status
		{
			Open = 0,
			Calculated = 1,
			Closed = 2
		}
		
        #region Data

		/// <summary>Manual reference to annotate the inventory with. GarlavexId is better for referencing.</summary>
		private BusinessString reference;

		/// <summary>Description of the activity being recorded by this inventory..</summary>
		private BusinessString description;

		/// <summary>Date the inventory was opened for entry/adjustments.</summary>
		private BusinessDateTime openedDate;

		/// <summary>Date the inventory has been closed (no more entries/adjustments allowed)</summary>
		private BusinessDateTime closedDate;

		/// <summary>Current state of the inventory.</summary>
		private PhysicalInventory.Status status;

		/// <summary>Inventory Entries (PhysicalInventoryEntry) associated with this inventory session.</summary>
		private EntityCollection entries;

        #endregion

		#region Constructors

		public PhysicalInventory() : base()
		{
			entries		= new EntityCollection();
			
		}



        #endregion 

		#region Methods
        #endregion

		#region Properties

		public BusinessString Reference
		{
			get { return reference; }
			set { reference = value; }
		}

		public BusinessString Description
		{
			get { return description; }
			set { description = value; }
		}

		public BusinessDateTime OpenedDate
		{
			get { return openedDate; }
			set { openedDate = value; }
		}

		public BusinessDateTime ClosedDate
		{
			get { return closedDate; }
			set { closedDate = value; }
		}

		public PhysicalInventory.Status InventoryStatus
		{
			get { return status; }
			set { status = value; }
		}
		#endregion

        #region Queryable Properties
        public BusinessId ProductId = null;

        private IPhysicalInventoryQuery query = null;
        public IPhysicalInventoryQuery Query
        {
            get
            {
                if (query == null)
                {
                    query = EntityMapper as IPhysicalInventoryQuery;
                }
                if (query == null)
                {
                    string message = string.Format("Physical Inventory query type is not supported by the installed Application Connector");
                    throw new System.Exception(message);
                }
                return query;
            }
        }

        #endregion
    }
}
