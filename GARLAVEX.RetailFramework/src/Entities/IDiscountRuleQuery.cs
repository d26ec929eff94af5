/*
 * Discount rule queries: one rule's products as a DataSet, and rule lists as ArrayLists,
 * optionally per customer.
 */
using System.Collections;
using System.Data;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public interface IDiscountRuleQuery
	{

		DataSet GetDiscountRuleProducts(int ruleId, string[] properties, string orderbyProp);

		ArrayList GetDiscounts(bool activeOnly);

		ArrayList GetDiscounts(BusinessId customerId, bool activeOnly);
	}
}
