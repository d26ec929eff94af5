using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.AppConnectors.RMS
{
	/// <summary>
	/// Entity Mapper for ShippingService
	/// </summary>
	/// <remarks>For RMS 16.x</remarks>
	public class ShippingServiceMapper : DBEntityMapper
	{
		#region Constructor

		public ShippingServiceMapper() : base(typeof(ShippingService))
		{
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Implementation class for saving ShippingService entities.
		/// 
		/// This implementation first saves the db entity, then updates the
		/// row timestamp from the rms timestamp when synchronizing.
		/// </summary>
		/// <param name="entity">ShippingService to save</param>
		/// <param name="isEntitySync">indicates this action is the result of an
		/// entity synchronization operation.</param>
		/// <param name="saveType">Specifies whether to perform an insert or an update
		/// operation if the entity does not natively implement IEntityPersist</param>
		public override void Save(Entity entity, bool isEntitySync, EntitySaveType saveType)
		{
			// do synchronization of rowtimestamp
			using (DataAccess da = new DataAccess(DbTransactionScope.Required))
			{
				base.Save(entity, isEntitySync, saveType);

				if (isEntitySync)
				{
					da.Execute(@"update garlavex_ShippingService " +
						"set RowTimestamp = rms.DBTimestamp " +
						"from garlavex_ShippingService garlavex join ShippingService rms on rms.id = garlavex.rmsid " +
						"where rms.id = @1",
						DataAccess.CreateParameter("@1", SqlDbType.Int, (int)entity.Id));
				}

				da.Complete();
			}
		}
		#endregion
	}
}
