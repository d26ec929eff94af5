/*
 * Named entity holding an ordered ArrayList of business rules.
 */
using System.Collections;
using GARLAVEX.RetailFramework.BusinessTypes;


namespace GARLAVEX.RetailFramework
{
	public class RuleLibrary: Entity
	{	
		private BusinessString name;

		public ArrayList Rules;

		/// <summary>
		/// Appends in order with no duplicate check, so the same rule can appear twice.
		/// </summary>
		public void AddRule(BusinessRule rule)
		{
			this.Rules.Add(rule);
		}

		public BusinessString Name
		{
			get
			{
				return this.name;
			}

			set
			{
				this.name = value;
			}
		}

		public RuleLibrary(string name)
		{
			this.name = new BusinessString(name);
			this.Rules = new ArrayList();
		}

	}

}
