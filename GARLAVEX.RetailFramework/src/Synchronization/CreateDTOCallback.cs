/*
 * Parameterless factory delegate whose call returns a DTO.
 */
namespace GARLAVEX.RetailFramework.Synchronization
{
	public delegate DTO CreateDTOCallback();
}
