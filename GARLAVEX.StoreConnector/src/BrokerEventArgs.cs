/*
 * Carries a broker notification's type and message to event handlers, and stamps the local time at
 * which the arguments object was created.
 */
using System;

namespace GARLAVEX.StoreConnector
{
	[Serializable]
	public class BrokerEventArgs : EventArgs
	{
		public BrokerEventArgs( BrokerEventType eventType, string message )
		{
			this.message = message;
			this.eventType = eventType;
		}

		public BrokerEventType EventType
		{
			get{ return eventType; }
		}

		public DateTime EventTime
		{
			get{ return eventTime; }
		}

		public string Message
		{
			get{ return message; }
		}

		private string message;
		private BrokerEventType eventType;
		private	DateTime eventTime = DateTime.Now;
	}
}
