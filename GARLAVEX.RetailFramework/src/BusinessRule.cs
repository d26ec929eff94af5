/*
 * Defines how business rules and their conditions map to XML when sent as DTO payloads, and holds
 * each rule as a name, an ordered list of Condition objects and a list of actions. Conditions are
 * appended through the AddCondition overloads, and Evaluate checks all of them against an
 * EventContext. A rule passes only when every condition holds.
 */
using System;
using System.Collections;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework
{

	#region DTO helper class

	/// <summary>
	/// These attributes set the XML element names for rule payloads; the names mapped for Condition
	/// match its public fields LeftProperty, Operator, RightProperty, strValue and intValue.
	/// </summary>
	[DTOXmlElement(DTOPurpose.Payload, null, null, null, "BusinessRules")]
	[DTOXmlElement(DTOPurpose.Payload, "BusinessRules", null, typeof(BusinessRule), "BusinessRule")]
	[DTOXmlElement(DTOPurpose.Payload, "Conditions", "[]", typeof(Condition), "Condition")]
	[DTOXmlMap(typeof(Condition), DTOPurpose.Payload, null, "LeftProperty", "LeftProperty")]
	[DTOXmlMap(typeof(Condition), DTOPurpose.Payload, null, "Operator", "Operator")]
	[DTOXmlElement(DTOPurpose.Payload, "BusinessRule", "Conditions", typeof(ArrayList), "Conditions")]
	[DTOXmlElement(DTOPurpose.Payload, "Actions", "[]", typeof(ArrayList), "Actions")]
	[DTOXmlMap(typeof(Condition), DTOPurpose.Payload, null, "RightProperty", "RightProperty")]
	[DTOXmlMap(typeof(Condition), DTOPurpose.Payload, null, "strValue", "strValue")]
	[DTOXmlMap(typeof(Condition), DTOPurpose.Payload, null, "intValue", "intValue")]
	public class BusinessRuleDTO: DTO
	{
		#region Construction

		public BusinessRuleDTO(DTOPurpose purpose)
			: base(purpose)
		{
		}

		#endregion

	}
	#endregion

	public class BusinessRule: Entity
	{

		private BusinessString	name;

		public ArrayList Conditions;

		public ArrayList Actions;

		/// <summary>
		/// Both lists start empty, so AddCondition and AddAction can append straight away; the
		/// parameterless constructor routes through here with a null name.
		/// </summary>
		public BusinessRule(string name)
		{
            			this.name = new BusinessString( name);
            Conditions = new ArrayList();
            Actions = new ArrayList();
		}
        public BusinessRule() : this(null)
        {
        }
		public BusinessRule(string name, RuleAction action)
		{
			this.name = new BusinessString(name);
			this.Conditions = new ArrayList();
			this.Actions = new ArrayList();
			this.AddAction(action);
		}

		/// <summary>
		/// Passing false adds nothing and leaves the rule as it was. Passing true adds a condition
		/// whose LeftProperty is "true", which Evaluate accepts without any property lookup.
		/// </summary>
		public void AddCondition(bool conditionState)
		{
			if (conditionState == true)
			{
				Condition condition = new Condition("true");
				
				this.Conditions.Add(condition);
			}
		}

		public void AddCondition(Condition condition)
		{
			this.Conditions.Add(condition);
		}

		public void AddCondition(DomainProposition proposition)
		{

			Condition condition = new Condition(proposition);
			this.Conditions.Add(condition);

		}

		public void AddCondition(string property, OpType op, BusinessString value)
		{
			Condition condition = new Condition(property, op, value);
			this.Conditions.Add(condition);
		}

		public void AddCondition(string property, OpType op, string rightProperty)
		{
			Condition condition = new Condition(property, op, rightProperty);
			this.Conditions.Add(condition);
		}

		/// <summary>
		/// Starts at true and ANDs in each condition, so a rule with no conditions is satisfied.
		/// Because &amp;= does not short-circuit, every condition is still evaluated after one
		/// fails. Example: the "true" condition followed by StoreNumber EQ 42, with StoreNumber
		/// "41" in the context, gives true &amp; false = false.
		/// </summary>
		public bool Evaluate(EventContext eventContext)
		{
			bool satisfied = true;

			object leftValue;
			object rightValue;

			foreach (Condition condition in this.Conditions)
			{
				switch (condition.Type)
				{
					case ConditionType.Proposition:
						satisfied &= condition.Proposition.Invoke(eventContext);
						break;
					case ConditionType.Predicate:
						// Both sides are looked up by name through the context. Condition.Evaluate
						// calls GetType on the left value, so the left property must resolve to a
						// non-null value.
						leftValue = eventContext.GetProperty(condition.LeftProperty);
						rightValue = eventContext.GetProperty(condition.RightProperty);

						satisfied &= condition.Evaluate(leftValue, rightValue);
						break;
					default:
						
						//
						// Evaluate the Value types.
						//
						if(condition.LeftProperty == "true")
						{
							satisfied &= true;
						}
						else
						{
							leftValue = eventContext.GetProperty(condition.LeftProperty);
						
							satisfied &= condition.Evaluate(leftValue);
						}
						break;
				}
			}

			return satisfied;
		}

		public void AddAction(RuleAction action)
		{
			this.Actions.Add(action);
		}


		public void RunAction(EventContext context)
		{

		}
	}
}
