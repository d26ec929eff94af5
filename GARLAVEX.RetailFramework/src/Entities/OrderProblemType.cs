/*
 * Problem kinds with explicit values 0 to 4; General is the default.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum OrderProblemType {
		General							= 0,
		PackageDelivery					= 1,
		PaymentProcessing				= 2,
		PaymentDefinition				= 3,
		ShippingCompliance				= 4
	}
}
