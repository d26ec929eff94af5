/*
 * Holds an event's integer ID and a lazily created list of subscribed rules, and on firing hands
 * the event, its context and that list to the registry's rules engine in one call.
 */
using System.Collections.ObjectModel;

namespace GARLAVEX.RetailFramework
{
    /// <summary>
    /// Class to represent a business event located in the <i>BusinessEvent</i> table of the
    /// database.  A business rule is an implementation of a business decision or business
    /// rule.  Business events are "landmarks" in a business process.
    /// </summary>
    public class BusinessEvent
    {
        /// <summary>
        /// Set only by the constructor or the Id setter; nothing here checks it for uniqueness.
        /// </summary>
        private int id;

        /// <summary>
        /// Subscriptions
        /// </summary>
        private System.Collections.ObjectModel.Collection<BusinessRule> subscriptions;

        /// <summary>Creates a business event with the given ID.</summary>
        /// <param name="eventId">
        /// The unique ID of the event.</param>
        public BusinessEvent(int eventId)
        {
            id = eventId;
        }

        /// <summary>Gets or sets the unique ID of the business event.</summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Returns the collection of <see cref="RetailFramework.BusinessRule"/> objects contained by the business event.
        /// </summary>
        public Collection<BusinessRule> Subscriptions
        {
            get
            {
                // The collection is created on first access, so callers never get null, and later
                // calls return the same instance, so rules added through this property stay
                // attached.
                if (subscriptions == null)
                {
                    subscriptions = new Collection<BusinessRule>();
                }
                return subscriptions;
            }
        }


        /// <summary>
        /// Fire the business event.  The specified <paramref name="eventContext">EventContext</paramref> contains
        /// all of the params.
        /// </summary>
        public void Fire( EventContext eventContext)
        {
            // Goes through the Subscriptions property rather than the field, so an event with no
            // added rules passes an empty collection instead of null.
            GlobalRegistry.RulesEngine.EvaluateAndRun(this, eventContext, this.Subscriptions);
        }
    }
}
