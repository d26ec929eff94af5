using System.Collections.ObjectModel;

namespace GARLAVEX.RetailFramework.Engines
{
    /// <summary>
    /// This is a base class for all rules engines.
    /// </summary>
    public class RulesEngine
    {
        public RulesEngine()
        {}

        /// <summary>
        /// Informs the engine that a business event has been raised and provides it with 
        /// an appropriate execution context.  The engine will locate appropriate business rules
        /// and execute them.
        /// </summary>
        public void EvaluateAndRun(BusinessEvent srcEvent, EventContext context, Collection<BusinessRule> rules)
        {
            //Execute rule(s)
            foreach (BusinessRule rule in rules)
            {
                if (rule.Evaluate(context))
                {
                    foreach (RuleAction action in rule.Actions)
                    {
                        action.Invoke(context);
                    }
                }
            }
        }
    }
}
