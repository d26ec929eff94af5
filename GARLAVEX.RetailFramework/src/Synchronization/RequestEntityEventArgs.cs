/*
 * Carries a request for an entity, identified by entity name and business id, to event handlers. A
 * handler returns the entity it finds through the settable Entity property; Entity starts null,
 * which means no entity was supplied.
 */
namespace GARLAVEX.RetailFramework.Synchronization
{
	using System;
	using GARLAVEX.RetailFramework.BusinessTypes;

	/// <summary>
	/// Summary description for RequestEntityEventArgs.	
	/// </summary>
	public class RequestEntityEventArgs : EventArgs
	{
        private BusinessId _garlavexId;
		private Entity entity;
		private string entityName;
	
		public BusinessId GarlavexId
		{
			get{return _garlavexId;}
		}
	
		public string EntityName
		{
			get{return entityName;}
		}
			
		public Entity Entity
		{
			get{return entity;}
			set{entity = value;}
		}

		private RequestEntityEventArgs()
		{	
			entity = null;	
		}
	
		public RequestEntityEventArgs(string entityName, BusinessId garlavexId) : this()
		{
			_garlavexId = garlavexId;
			this.entityName = entityName;
		}
	}	
}
