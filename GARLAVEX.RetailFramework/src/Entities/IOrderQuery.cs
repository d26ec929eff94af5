using System.Data;

namespace GARLAVEX.RetailFramework.Entities {
	public interface IOrderQuery {

		///<remarks>
		///does not return lines, only new headers, submitted header for each store
		///</remarks>
		DataSet GetNewShippedWorkOrders();
	}
}
