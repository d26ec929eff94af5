/*
 * Returns the active balances for one customer id as a DataSet.
 */
using System.Data;

namespace GARLAVEX.RetailFramework.Entities
{
	public interface ICustomerRuleQuery
	{
		DataSet GetActiveBalances(int customerId);
	}
}
