/*
 * Models a device at a site as an entity with descriptive fields, a check-in time and a collection
 * of name/value DeviceProperty entries. Most setters raise Modified only when the new value
 * differs, so change tracking reflects real edits. The property collection is created on first
 * access and searched by name through GetPropertyByName.
 */
#region Using

using System;
using System.Xml;


using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Synchronization;



#endregion


namespace GARLAVEX.RetailFramework.Entities
{
	#region DTO helper class

	/// <exclude/>
	[DTO(typeof(DeviceDTO), "Device", "Devices")]
	public class SiteDevice: Entity
	{

		#region Class Data

		private BusinessId _siteId;

		private int _deviceType;

		private BusinessString _description;

		private BusinessString _hardware;

		private BusinessString _os;

		private BusinessString _software;
		
		private BusinessString _operatorName;

		private BusinessString _status;

		private BusinessDateTime _lastCheckin;

		private BusinessId _externalId = null;
		#endregion

		#region Construction

		public SiteDevice()
		{

		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Unlike most setters here, the ExternalId and Description setters assign without touching
		/// Modified. Changing only these leaves the entity unmodified.
		/// </summary>
		public BusinessId ExternalId
		{
			get
			{
				return this._externalId;
			}
			set
			{
				this._externalId = value;
			}
		}

		/// <summary>
		/// Falls back to "&lt;Unknown&gt;" when the description is null or empty.
		/// </summary>
		public override string ToString()
		{

            if (BusinessString.IsNullOrEmpty(_description))
			{
				return "<Unknown>";
			}
			else
			{
				return _description.ToString();
			}
		}

		public BusinessString Description
		{
			get
			{
				return this._description;
			}
			set
			{
				this._description = value;
			}
		}

		public BusinessId SiteId
		{
			get
			{
				return this._siteId;
			}
			set
			{
				// Modified is raised only when the != test reports a difference. Assigning the
				// value the field already holds does not mark the entity dirty.
				if (this._siteId != value)
				{
					this._siteId = value;
					Modified = true;
				}
			}
		}

		public int DeviceType
		{
			get
			{
				return this._deviceType;
			}
			set
			{
				if (this._deviceType != value)
				{
					this._deviceType = value;
					Modified = true;
				}
			}
		}

		public BusinessString Hardware
		{
			get
			{
				return this._hardware;
			}
			set
			{
				if (this._hardware != value)
				{
					this._hardware = value;
					Modified = true;
				}
			}
		}

		public BusinessString Software
		{
			get
			{
				return this._software;
			}
			set
			{
				if (this._software != value)
				{
					this._software = value;
					Modified = true;
				}
			}
		}

		public BusinessString OperatingSystem
		{
			get
			{
				return this._os;
			}
			set
			{
				if (this._os != value)
				{
					this._os = value;
					Modified = true;
				}
			}
		}

		public BusinessString Status
		{
			get
			{
				return this._status;
			}
			set
			{
				if (this._status != value)
				{
					this._status = value;
					Modified = true;
				}
			}
		}

		public BusinessString Operator
		{
			get
			{
				return this._operatorName;
			}
			set
			{
				if (this._operatorName != value)
				{
					this._operatorName = value;
					Modified = true;
				}
			}
		}

		public BusinessDateTime LastCheckin
		{
			get
			{
				return this._lastCheckin;
			}
			set
			{
				if (this._lastCheckin != value)
				{
					this._lastCheckin = value;
					Modified = true;
				}
			}
		}

        /// <summary>
        /// For optimizing and to minimize unnecessary database activities
        /// we're delaying the collection instantiation until required.
        ///
        /// This method checks to see if the collection has
        /// been instantiated (not null) and instantiates it if it's null.
        /// </summary>
		public EntityCollection Properties
		{
			// The getter creates an empty collection without setting Modified, so reading
			// Properties never dirties the entity. Replacing the collection through the setter
			// does.
			get
			{
				if (this._deviceProperties == null)
				{
					this._deviceProperties = new EntityCollection();
				}

				return this._deviceProperties;
			}
			set
			{
				if (this._deviceProperties != value)
				{
					this._deviceProperties = value;
					this.Modified = true;
				}
			}
		}

		/// <summary>
		/// Scans in order and returns the first entry with a matching name, or null when none
		/// match. Going through Properties creates the collection if it is absent. Each item is
		/// cast to DeviceProperty, so any other entity type in the collection throws during the
		/// scan.
		/// </summary>
		public DeviceProperty GetPropertyByName(string name)
		{
			DeviceProperty prop = null;
			foreach (DeviceProperty p in this.Properties)
			{
				if (p.Name == name)
				{
					prop = p;
					break;
				}
			}
			return prop;
		}

		private EntityCollection _deviceProperties;

		#endregion
    }

	#endregion



	#region DeviceProperty helper class

	/// <exclude/>
	public class DeviceProperty: Entity
	{
		/// <summary>
		/// XmlElementAttribute with typeof(string) tells XmlSerializer to write Name and Value as
		/// string elements.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(typeof(string))]
		public BusinessString  Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute(typeof(string))]
		public BusinessString  Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		private BusinessString name;
		private BusinessString value;
	}

	#endregion

}
