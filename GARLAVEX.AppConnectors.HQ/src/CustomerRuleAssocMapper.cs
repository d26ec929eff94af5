/*
 * Maps customer rule associations, each linking one customer to one product with a quantity
 * balance. The mapper reads a customer's balances joined to item details. On save, it reuses the
 * Id of any existing row for the same product and customer before the base save runs.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using System.Data;

namespace GARLAVEX.AppConnectors.HQ
{
    public class CustomerRuleAssocMapper : DBEntityMapper, ICustomerRuleQuery
    {
        public CustomerRuleAssocMapper()
            : base(typeof(CustomerRuleAssoc))
        {
        }

        /// <summary>
        /// Joins item to garlavex_CustomerRuleAssoc on the product id for one customer and renames
        /// item columns to ProductId, LookupCode and Name. Rows come back with the largest
        /// QtyBalance first.
        /// </summary>
        public DataSet GetActiveBalances(int customerId)
        {
            string select = "select b.Id, a.ID as ProductId, a.ItemLookupCode as LookupCode, a.Description as Name, b.QtyBalance, b.LastPurchased " +
                              "from item a, garlavex_CustomerRuleAssoc b where a.Id = b.ProductId and b.CustomerId = " + customerId.ToString() +
                              " order by b.QtyBalance Desc";
            return PerformQuery(select);
        }

        public override void Save(Entity entity, bool isEntitySync, EntitySaveType saveType)
        {
            CustomerRuleAssoc rule = entity as CustomerRuleAssoc;
            if (rule == null)
                throw new ArgumentException("entity");

            // Both ids must be present, because the lookup below finds an existing row by the
            // product and customer pair.
            if (RetailFramework.BusinessTypes.BusinessType.IsNull(rule.ProductId))
                throw new ArgumentException(string.Format("Cannot save CustomerRuleAssoc entity.  Association with GarlavexId={0} does not contain a valid productId",
                    (int)entity.GarlavexId));

            if (RetailFramework.BusinessTypes.BusinessType.IsNull(rule.CustomerId))
                throw new ArgumentException(string.Format("Cannot save CustomerRuleAssoc entity.  Association with GarlavexId={0} does not contain a valid customerId",
                    (int)entity.GarlavexId));

            string query = string.Format("select a.Id, a.GlobalId from garlavex_CustomerRuleAssoc a where a.ProductId = {0} and a.CustomerId = {1}", (int)rule.ProductId, (int)rule.CustomerId);
            DataSet ds = PerformQuery(query, null);

            // When a row already exists for this product and customer, its Id is placed on the
            // entity so the base save targets that row. If several rows match, the first one
            // returned is used.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                entity.Id = new RetailFramework.BusinessTypes.BusinessId((int)ds.Tables[0].Rows[0]["Id"]);
            }

            base.Save(entity, isEntitySync, saveType);
        }
    }
}
