/*
 * Abstract base whose protected constructor lets only derived classes create instances.
 */
namespace GARLAVEX.RetailFramework
{
	public abstract class MapperComponent
	{
		protected MapperComponent()
		{
		}
	}
}
