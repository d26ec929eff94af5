/*
 * Keeps a named set of business events for one layer, keyed by event Id. Rules subscribe to an
 * event by Id, and FireEvent hands the context to that event's Fire. Both operations throw when
 * the Id was never added.
 */
using System;
using System.Collections.Generic;

namespace GARLAVEX.RetailFramework
{
	public class EventLibrary
	{
		private string name;
		private VSFLayer layer;
		private Dictionary<int, BusinessEvent> events;

		public EventLibrary(string name, VSFLayer layer)
		{
			this.name = name;
			this.layer = layer;
			this.events = new Dictionary<int, BusinessEvent>();
		}

		public string Name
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

        public VSFLayer Layer
		{
			get
			{
				return this.layer;
			}

			set
			{
				this.layer = value;
			}
		}

		public void AddEvent(BusinessEvent bizEvent)
		{
			// Assigning through the indexer replaces any event already stored under the same Id
			// instead of throwing.
			this.events[bizEvent.Id] = bizEvent;
		}


		public void Subscribe(int eventId, BusinessRule rule)
		{
			BusinessEvent bizEvent;
			// TryGetValue leaves bizEvent null for an unknown Id, which the following check turns
			// into an exception.
			this.events.TryGetValue(eventId, out bizEvent);
			if (bizEvent == null)
			{
				throw new Exception(String.Format("Business Event ({0}) not found in Event Library - {1}", eventId.ToString(), this.name));
			}

			bizEvent.Subscriptions.Add(rule);
		}

		public void FireEvent(int eventId, EventContext context)
		{
			BusinessEvent bizEvent;
			this.events.TryGetValue(eventId, out bizEvent);
			if (bizEvent == null)
			{
				throw new Exception(String.Format("Business Event ({0}) not found in Event Library - {1}", eventId.ToString(), this.name));
			}

			bizEvent.Fire(context);
		}

	}

}
