/*
 * Finds one product alias entity from its alias lookup code.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public interface IProductAliasQuery
	{
		Entity QueryProductAliasByAlias(BusinessString LookupCode);
	}
}
