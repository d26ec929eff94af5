/*
 * Removes a product class together with its variants and, on save, copies the RMS item-class
 * timestamp into the extension row after a sync. Deletion runs through each variant's own mapper
 * before the class itself is removed, and saving runs inside a data-access scope opened on the
 * ambient transaction.
 */
using System.Collections;
using System.Data;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.AppConnectors.RMS
{
    public class ProductClassMapper : DBEntityMapper
    {

        public ProductClassMapper() : base(typeof(ProductClass))
        {
        }

        public override void DeleteEntity(Entity entity, bool fMarkDeletedEntity)
        {
            ArrayList products = new ArrayList();

            // Matches variants whose ProductClassRemoteId equals this class's id, so each is
            // deleted through its own mapper before the class row goes.
            products = DBEntityMapper.GetMapper<ProductVariant>().Search("ProductClassRemoteId", (int)entity.Id);

            foreach (ProductVariant product in products)
            {
                product.EntityMapper.DeleteEntity(product, fMarkDeletedEntity);
            }
            base.DeleteEntity(entity, fMarkDeletedEntity);


        }

        public override void Save(Entity entity, bool isEntitySync, EntitySaveType saveType)
        {
            using (RetailFramework.DB.DataAccess da = new RetailFramework.DB.DataAccess(RetailFramework.DB.DbTransactionScope.Ambient))
            {
                base.Save(entity, isEntitySync, saveType);
                // Only sync saves copy DBTimeStamp from the ItemClass row joined on RmsId into
                // garlavex_ProductClass.RowTimeStamp.
                if (isEntitySync)
                {//update garlavex_ProductClass with rmsdatetime
                    da.Execute(@"update garlavex_productclass 
                        set RowTimeStamp = rms.DBTimeStamp
                        from garlavex_ProductClass garlavex
                            join ItemClass rms on rms.Id = garlavex.RmsId
                        where rms.Id = @1", DataAccess.CreateParameter("@1", SqlDbType.Int, (int)entity.Id));
                }
                
                da.Complete();
            }
        }
    }
}
