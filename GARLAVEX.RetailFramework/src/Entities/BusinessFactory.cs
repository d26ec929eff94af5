/*
 * Concrete factory that keeps VSFFactory's default construction unchanged.
 */
namespace GARLAVEX.RetailFramework.Entities
{
	public class BusinessFactory : VSFFactory
	{	
		public BusinessFactory() : base()
		{
		}
	}
}
