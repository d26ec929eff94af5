namespace GARLAVEX.RetailFramework.Entities
{
	public class BusinessRuleLibrary : RuleLibrary
	{
		#region Constructors

		public BusinessRuleLibrary()
			: base("Business Layer Rule Library")
		{
			// BL Rules do not need to exist but we create the library here
			// so the event library gets created.
			_ = BusinessRegistry.EventLibrary;
		}

		#endregion
	}
}
