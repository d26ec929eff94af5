using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities 
{
	/// <summary>
	/// UnitOfMeasure (UnitOfMeasure) class
	/// </summary>
	public class UnitOfMeasure : Entity
	{
        public UnitOfMeasure()
        {
        }
	}
}
