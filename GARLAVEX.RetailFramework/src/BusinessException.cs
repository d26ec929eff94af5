/*
 * Carries a business-rule failure with its reason, the failing entity's full type name and integer
 * id, and an optional system message. The base exception message is not set from these fields, so
 * handlers must read the fields directly.
 */
using System;
using System.Data.SqlClient;

namespace GARLAVEX.RetailFramework
{
	public class BusinessException : ApplicationException
	{
		public string Reason;
		public string TypeName;
		public int    EntityId;
		public string EntityInfo;
		public string SystemMessage;

		public BusinessException(string reason, System.Type entityType, int entityId)
		{
			this.Reason = reason;
			this.TypeName = entityType.ToString();
			this.EntityId = entityId;
			this.SystemMessage = "";
		}

		public BusinessException(string reason, System.Type entityType, int entityId, string systemMessage)
		{
			this.Reason = reason;
			this.TypeName = entityType.ToString();
			this.EntityId = entityId;
			this.SystemMessage = systemMessage;
		}
	}
}
