/*
 * Saves product variants within the ambient transaction scope. After the base save during entity
 * sync, it copies the DBTimeStamp of the linked ItemClassComponent row into RowTimeStamp.
 */
using System.Data;
using System.Data.Common;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.AppConnectors.RMS
{
	public class ProductVariantMapper : DBEntityMapper
	{
		#region Constructor
		public ProductVariantMapper() : base(typeof(ProductVariant)) {}
		#endregion

		public override void Save(GARLAVEX.RetailFramework.Entity entity, bool isEntitySync, GARLAVEX.RetailFramework.DB.EntitySaveType saveType)
		{
			using (DataAccess da = new DataAccess(DbTransactionScope.Ambient))
			{
                // The base save runs first, so the update below acts on the row just written.
                base.Save(entity, isEntitySync, saveType);

				if (isEntitySync)
				{
					// Make the ProductVariant's RowTimeStamp match up to the DB updated indicator.
					da.Execute(@"update garlavex_productvariant 
                        set RowTimeStamp = rms.DBTimeStamp
                        from garlavex_ProductVariant garlavex
                            join ItemClassComponent rms on rms.Id = garlavex.RmsId
                        where rms.Id = @1", DataAccess.CreateParameter("@1", SqlDbType.Int, (int)entity.Id));
				}

				// Reached only when both the save and any sync update finish without throwing.
				da.Complete();
			}
		}
	}
}
