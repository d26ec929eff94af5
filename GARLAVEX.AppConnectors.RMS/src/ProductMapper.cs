using System.Collections;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Data;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Entities;
using EntityRegister = GARLAVEX.RetailFramework.Entities;


namespace GARLAVEX.AppConnectors.RMS
{
    public class ProductMapper : DBEntityMapper
    {
        public ProductMapper()
            : base(typeof(GARLAVEX.RetailFramework.Entities.Product))
        {
        }

        // An ItemClass must be empty of Items before it can be deleted as part of Hierarchy.SyncHierarchies
        // so we mimic its ORM api to remove all the variants before deleting the Product.
        public override void DeleteEntity(Entity entity, bool fMarkDeletedEntity)
        {
            ArrayList variants = new ArrayList();

            EntityRegister.ProductVariant variant = BusinessRegistry.Factory.CreateEntity<EntityRegister.ProductVariant>();
            variants = variant.EntityMapper.Search("ProductRemoteId", (int)entity.Id);

            foreach (EntityRegister.ProductVariant vr in variants)
            {
                vr.EntityMapper.DeleteEntity(vr, fMarkDeletedEntity);
            }
            base.DeleteEntity(entity,fMarkDeletedEntity);
        }

    }
}
