/*
 * Entity pairing a message text with one of four alert audience types.
 */
using System;

using GARLAVEX.RetailFramework;

namespace GARLAVEX.RetailFramework
{
	public class UserAlert: Entity
	{
		public String Message;

		public enum AlertType { Cashier, Shopper, Manager, Owner };

		public AlertType Alert;

		public UserAlert()
		{
		}
	}
}
