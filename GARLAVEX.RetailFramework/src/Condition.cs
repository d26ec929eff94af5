/*
 * Represents one test inside a business rule in one of three forms: a proposition delegate run
 * against the context, a comparison of two context properties, or a comparison of one property
 * with a stored constant. The Type property picks the form from the fields that are set. The
 * Evaluate overloads choose string or integer comparison by the runtime type of the left value,
 * and then apply Operator.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;


namespace GARLAVEX.RetailFramework
{

	public class Condition: Entity
	{
		public OpType Operator;

		public DomainProposition Proposition;

		public string LeftProperty;

		public String RightProperty;

		public String strValue;

		public int	 intValue;

		/// <summary>
		/// Precedence runs from Proposition to RightProperty. Example: ("StoreNumber", EQ,
		/// "HomeStore") gives Predicate, while the BusinessString or int constructors leave
		/// RightProperty null and give PredicateValue.
		/// </summary>
		public ConditionType Type
		{
			get
			{
				if (Proposition != null)
				{
					return ConditionType.Proposition;
				}
				
				if (RightProperty != null)
				{
					return ConditionType.Predicate;
				}
				else
				{
					return ConditionType.PredicateValue; 
				}
			}
		}

		public Condition()
		{
		}

		public Condition(DomainProposition proposition)
		{
			Proposition = proposition;
		}

		public Condition(string property, OpType op, BusinessString value)
		{
			this.LeftProperty = property;
			this.Operator = op;
			// Only the text is kept. A null strValue is what later tells Evaluate(object) to try
			// an integer comparison.
			this.strValue = value.Value;

		}

		public Condition(string property, OpType op, string rightProperty)
		{
			this.LeftProperty = property;
			this.Operator = op;
			this.RightProperty = rightProperty;
		}

		public Condition(string property, OpType op, int value)
		{
			this.LeftProperty = property;
			this.Operator = op;
			this.intValue = value;
		}

		public Condition(string property)
		{
			LeftProperty = property;
			RightProperty = null;
		}

		/// <summary>
		/// The right value is cast to string as well, so both sides must be strings. Any other left
		/// type throws.
		/// </summary>
		public bool Evaluate(object leftValue, object rightValue)
		{
			bool eval = false;

			if (leftValue.GetType() == typeof(string))
			{
				eval = this.EvaluateString((string)leftValue, (string)rightValue);
			}
			else
			{
				throw new Exception(String.Format("Condition object type {0} is not supported at this time", leftValue.GetType().ToString()));
			}

			return eval;

		}

		//
		// Compares the leftProperty with a constant on the right.
		// (Ex Storenumber == 42)
		//
		public bool Evaluate(object leftValue)
		{
			bool eval = false;

			int parsed;

			if (leftValue.GetType() == typeof(string))
			{
				// A null strValue together with a numeric left string means a numeric test against
				// intValue. Example: "42" with intValue 42 and EQ gives true. Any other case falls
				// back to string comparison with strValue.
				if (this.strValue == null && int.TryParse((string)leftValue, out parsed))
				{
					eval = this.EvaluateInt(parsed, this.intValue);
				}
				else
				{
					eval = this.EvaluateString((string)leftValue, this.strValue);
				}
			}
			else if (leftValue.GetType() == typeof(int))
			{
				eval = this.EvaluateInt((int)leftValue, this.intValue);
			}
			else
			{
				throw new Exception(String.Format("Condition object type {0} is not supported at this time", leftValue.GetType().ToString()));
			}

			return eval;

		}

		/// <summary>
		/// Operators outside these five yield false.
		/// </summary>
		private bool EvaluateInt(int leftValue, int rightValue)
		{
			switch (this.Operator)
			{
				case OpType.EQ:
					return leftValue == rightValue;
				case OpType.LT:
					return leftValue < rightValue;
				case OpType.GT:
					return leftValue > rightValue;
				case OpType.LTEQ:
					return leftValue <= rightValue;
				case OpType.GTEQ:
					return leftValue >= rightValue;
				default:
					return false;
			}
		}

		/// <summary>
		/// EQ tests equality with ==, while the ordering operators use String.CompareTo, which
		/// compares by culture rules.
		/// </summary>
		private bool EvaluateString(string leftValue, string rightValue)
		{
			bool eval = false;

			switch (this.Operator)
			{
				case OpType.EQ:
					eval = leftValue == rightValue;
					break;
				case OpType.LT:
					eval = leftValue.CompareTo(rightValue) < 0;
					break;
				case OpType.GT:
					eval = leftValue.CompareTo(rightValue) > 0;
					break;
				case OpType.LTEQ:
					eval = leftValue.CompareTo(rightValue) <= 0;
					break;
				case OpType.GTEQ:
					eval = leftValue.CompareTo(rightValue) >= 0;
					break;
				default:
					break;
			}

			return eval;
		}
    }
}
