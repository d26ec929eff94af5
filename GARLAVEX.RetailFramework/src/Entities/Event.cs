/*
 * Defines an event entity as a group mapped to a DTO, with folder, start time and end time held in
 * plain fields whose setters do not raise Modified.
 */
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
	[DTOAttribute(typeof(EventDTO), "Event", "Events")]
	public class Event : Group
	{
		private BusinessString folder;
		private BusinessDateTime startTime;
		private BusinessDateTime endTime;

		public Event()
		{
		}

		public BusinessString Folder
		{
			get { return folder; }
			set { folder = value; }
		}

		public BusinessDateTime StartTime
		{
			get { return startTime; }
			set { startTime = value; }
		}

		public BusinessDateTime EndTime
		{
			get { return endTime; }
			set { endTime = value; }
		}

		/// <summary>
		/// RSVPs is another name for the inherited Memberships collection, so reads and writes go
		/// straight to it.
		/// </summary>
		public EntityCollection RSVPs
		{
			get
			{
				return Memberships;
			}
			set
			{
				Memberships = value;
			}
		}
	}
}
