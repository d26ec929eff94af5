/*
 * Looks up discount rules for the POS channel and loads each as a DiscountRule entity. Every query
 * keeps rules whose ChannelFilter has bit 2 set: a filter of 3 passes (3 & 2 = 2), while a filter
 * of 1 fails (1 & 2 = 0). The first GetDiscounts returns global rules only. The customer overload
 * adds loyalty-scoped rules reachable through the customer's programs. Both return rules ordered
 * by Priority, optionally limited to Status 0. GetDiscountRuleProducts lists the items a rule
 * covers directly, by category, or by department.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.AppConnectors.RMS
{
	/// <summary>
	/// Entity Mapper for DiscountRule
	/// </summary>
	/// <remarks>For RMS 5.x</remarks>
	public class DiscountRuleMapper : DBEntityMapper, IDiscountRuleQuery
	{
        #region Constructor

        public DiscountRuleMapper() : base(typeof(DiscountRule))
		{
		}

        #endregion

        /// <summary>
        /// Returns global-scope POS rules ordered by Priority, restricted to Status 0 when
        /// activeOnly is true. Each row is loaded with a separate Load call, so N rules cost one
        /// query plus N entity loads.
        /// </summary>
        public System.Collections.ArrayList GetDiscounts(bool activeOnly)
		{
			System.Collections.ArrayList discs = new System.Collections.ArrayList();

            string sqlQuery;

            if (activeOnly)
		    {
    			// Global Scope, Active, and Channel is the POS
                sqlQuery = @"
				    select	Id
				    from	garlavex_DiscountRule 
				    where	scope = 0 -- Global Discount 
				    and		status = 0 -- Active
				    and		ChannelFilter & 2 = 2 -- POS Channel
				    order by Priority";
            }
            else
            {
                sqlQuery = @"
				    select	Id
				    from	garlavex_DiscountRule 
				    where	scope = 0 -- Global Discount 
				    and		ChannelFilter & 2 = 2 -- POS Channel
				    order by Priority";
            }

			DataSet ds = this.PerformQuery(sqlQuery);

			DiscountRule disc;
			// Reads Tables[0] directly; a query with no matching rows yields an empty list.
			foreach(DataRow row in ds.Tables[0].Rows)
			{
				disc = BusinessRegistry.Factory.CreateEntity<DiscountRule>();
				disc.Load(new BusinessId((int)(row["Id"])));

				discs.Add(disc);
			}

			return discs;
		}

		/// <summary>
		/// Includes every global rule plus scope 1 rules linked to a loyalty program that either
		/// covers all customers or has this customer as a member.
		/// </summary>
		public System.Collections.ArrayList GetDiscounts(BusinessId customerId, bool activeOnly)
		{
			// A null customer id is rejected up front instead of being formatted into the SQL.
			if (BusinessId.NullId(customerId))
				throw new System.ArgumentNullException("customerId");

			System.Collections.ArrayList discs = new System.Collections.ArrayList();

            string sqlQuery;

            if (activeOnly)
		    {
    			// Global Scope, Active, and Channel is the POS
                sqlQuery = @"select	distinct a.Id, a.Priority
				    	from	garlavex_discountrule a
							    		left join
								    		(
									    	select	b.RuleId, 1 as ProgramDiscount
										    from	garlavex_loyaltydiscountassoc b
										    		join garlavex_loyaltyprogram c
    												    on c.Id = b.ProgramId
										    where	(c.AllCustomers = 1
											    or c.Id in (select ProgramId from garlavex_LoyaltyMembership where PartyId = {0})
											    )
										    ) d on a.Id = d.RuleId
						    where	a.Status = 0 -- Active
							        and		a.ChannelFilter & 2 = 2
							        and		(  (a.Scope = 0)
    									    or(a.Scope = 1 and d.ProgramDiscount = 1) )
						    order by a.Priority
						    ";
            }
            else
            {
                sqlQuery = @"select	distinct a.Id, a.Priority
				    	from	garlavex_discountrule a
							    		left join
								    		(
									    	select	b.RuleId, 1 as ProgramDiscount
										    from	garlavex_loyaltydiscountassoc b
										    		join garlavex_loyaltyprogram c
    												    on c.Id = b.ProgramId
										    where	(c.AllCustomers = 1
											    or c.Id in (select ProgramId from garlavex_LoyaltyMembership where PartyId = {0})
											    )
										    ) d on a.Id = d.RuleId
						    where	a.ChannelFilter & 2 = 2
							        and		(  (a.Scope = 0)
    									    or(a.Scope = 1 and d.ProgramDiscount = 1) )
						    order by a.Priority
						    ";

            }

			// The customer id's Value fills the {0} placeholder inside the membership subquery.
			string query = string.Format(sqlQuery, customerId.Value);

			DataSet ds = this.PerformQuery(query);

			DiscountRule disc;
			foreach(DataRow row in ds.Tables[0].Rows)
			{
				disc = BusinessRegistry.Factory.CreateEntity<DiscountRule>();
				disc.Load(new BusinessId((int)(row["Id"])));

				discs.Add(disc);
			}

			return discs;
		}
		/*
		 * Get list of products within a qualifier; used to display in UI
		 */
        public System.Data.DataSet GetDiscountRuleProducts(int ruleId, string[] properties, string orderbyProp)
		{
			string sqlQuery;

			// The three UNION branches gather item ids linked to the rule directly, through the
			// item's category, and through its department. UNION drops duplicates, so an item
			// matched by several branches appears once. The rule id is concatenated into each
			// branch, and results are ordered by lookup code.
			sqlQuery = "select a.ID as Id, a.ItemLookupCode as LookupCode, a.Description as Name from item a where a.ID in (select c.Id from garlavex_discountrule a, garlavex_ProductDiscountAssoc b, item c where a.Id = b.RuleId and b.ProductId = c.ID and a.Id = " + ruleId.ToString() + 
						" UNION select c.Id from garlavex_DiscountRule a, garlavex_CategoryDiscountAssoc b, item c where a.Id = b.RuleId and b.CategoryId = c.CategoryId and a.Id = " + ruleId.ToString() + 
						" UNION select c.Id from garlavex_DiscountRule a, garlavex_DepartmentDiscountAssoc b, item c where a.Id = b.RuleId and b.DeptId = c.DepartmentId and a.ID = " + ruleId.ToString() + ") Order By a.ItemLookupCode";

			// properties is handed through to PerformQuery with the query text.
			return this.PerformQuery(sqlQuery, properties);
		}
	}
}
