/*
 * Button kinds with gaps in their values: Disabled 0, Url 3, COMAddin 7.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum ButtonType {
		Disabled			= 0,
		Url					= 3,
		COMAddin			= 7,
	}
}
