/*
 * Channel values are distinct bits from 1 to 16; None is zero.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public enum ChannelType 
	{
		None			= 0x0000,
		WebStore		= 0x0001,
		POS				= 0x0002,
		Phone			= 0x0004,
		Kiosk			= 0x0008,
		Club			= 0x0010
	}
}
