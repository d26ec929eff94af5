using System.Data;

namespace GARLAVEX.RetailFramework.Entities
{
	public interface IPhysicalInventoryQuery
	{
		///<remarks>
		/// out of sight out of mind: paginated method only
		/// could fail gracefully by requiring a CPU intensive reference and convert of primary key for
		/// an entire table (tens of thousands or beyond) - many multiples slower than the paginated option
		///</remarks>
		DataSet QueryAllPhysicalInventories(string[] properties, int pageNum, int pageSize);

		DataSet QueryOpenPhysicalInventories(string[] properties, int pageNum, int pageSize);

	}
}
