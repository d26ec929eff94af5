/*
 * Club entity: a Group that adds schedule dates, a club type and interval, and a price level that
 * starts at Base. DataSyncCopyTo extends the base sync copy with these fields.
 */
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Data;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
	[DTOAttribute(typeof(GARLAVEX.RetailFramework.Synchronization.ClubDTO), "Club", "Clubs")]
	public class Club : Group
	{
		private BusinessDateTime lastProcessed;
		private BusinessDateTime nextScheduled;
		private ClubType clubType;
		private ClubInterval clubInterval;
		private PriceLevel priceLevel = PriceLevel.Base;

		public Club()
		{	
		}
        public PriceLevel PriceLevel
        {
            get { return priceLevel; }
            set { priceLevel = value; }
        }

		public BusinessDateTime LastProcessed
		{
			get{ return lastProcessed;}
			set{ lastProcessed = value;}
		}

		public BusinessDateTime NextScheduled
		{
			get{ return nextScheduled;}
			set{ nextScheduled = value;}
		}
		
		public ClubType ClubType
		{
			get{ return clubType;}
			set{ clubType = value;}
		}
		
		public ClubInterval ClubInterval
		{
			get{ return clubInterval;}
			set{ clubInterval = value;}
		}

        /// <summary>
        /// Base fields are copied first. The Club fields are only added when the target is also a
        /// Club, so copying to another Group subclass keeps just the base part.
        /// </summary>
        public override void DataSyncCopyTo(Entity entityTo)
        {
            base.DataSyncCopyTo(entityTo);
            Club clubTo = entityTo as Club;
            if( clubTo != null )
            {
                clubTo.ClubType = ClubType;
                clubTo.ClubInterval = ClubInterval;
                clubTo.PriceLevel = PriceLevel;
                // Both dates get new BusinessDateTime objects built from the source values rather
                // than the source references.
                clubTo.LastProcessed = new BusinessDateTime( LastProcessed );
                clubTo.NextScheduled = new BusinessDateTime( NextScheduled );
            }
        }
	}
}
