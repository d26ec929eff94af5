/*
 * Stream directions: Read is zero and the default, Write is one.
 */
namespace GARLAVEX.RetailFramework.IO
{
	public enum ProtocolStreamDirection 
	{
		Read, 
		Write
	}
}
