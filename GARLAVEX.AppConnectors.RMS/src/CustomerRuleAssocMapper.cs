using System;
using System.Data;
using System.Data.Common;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.AppConnectors.RMS
{
	/// <summary>
	/// Entity Mapper for CustomerRuleAssoc
	/// </summary>
	/// <remarks>For RMS 5.x</remarks>
	public class CustomerRuleAssocMapper : DBEntityMapper, ICustomerRuleQuery
	{
        #region Constructor
        public CustomerRuleAssocMapper() : base(typeof(CustomerRuleAssoc))
		{
		}
        #endregion

        #region Overrides
        public System.Data.DataSet GetActiveBalances(int customerId)
		{
			string sqlQuery;

			sqlQuery = "select b.Id, a.ID as ProductId, a.ItemLookupCode as LookupCode, a.Description as Name, b.QtyBalance, b.LastPurchased from item a, garlavex_CustomerRuleAssoc b where a.Id = b.ProductId and b.CustomerId = " + customerId.ToString() + " order by b.QtyBalance Desc";

			return this.PerformQuery(sqlQuery);
		}

		public override void Save(Entity entity, bool isEntitySync, EntitySaveType saveType)
		{
			// Ensure valid customer rule association entity
			CustomerRuleAssoc assoc = entity as CustomerRuleAssoc;
			if (assoc == null)
				throw new System.ArgumentException("entity");

			if (BusinessType.IsNull(assoc.ProductId))
				throw new System.ArgumentException(string.Format("Cannot save CustomerRuleAssoc entity.  Association with GarlavexId={0} does not contain a valid productId", (int)entity.GarlavexId));

			if (BusinessType.IsNull(assoc.CustomerId))
				throw new System.ArgumentException(string.Format("Cannot save CustomerRuleAssoc entity.  Association with GarlavexId={0} does not contain a valid customerId", (int)entity.GarlavexId));

			// Query to find existing CustomerRuleAssoc, indicates an update should be done.
			string sSql = String.Format("select a.Id, a.GlobalId from garlavex_CustomerRuleAssoc a where a.ProductId = {0} and a.CustomerId = {1}", (int)assoc.ProductId, (int)assoc.CustomerId);
			DataSet ds = PerformQuery(sSql, null);
			if(ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
			{
				entity.Id = new BusinessId((int)ds.Tables[0].Rows[0]["Id"]);
			}
			
			// entity gateway should properly detect if an insert or update should be performed by evaluating Id and GlobalId columns
			base.Save(entity, isEntitySync, saveType);
		}

        #endregion
    }
}
