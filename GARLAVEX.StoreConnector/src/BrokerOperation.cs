/*
 * Tracks one queued broker operation as an Entity: the entity token and import or export operation
 * it covers, its state, its queued file, a retry count and the next retry time. IsComplete treats
 * Failed and Succeeded as the only finished states. ClearActiveOperationsForEntityToken uses the
 * same pair to delete only unfinished rows from garlavex_BrokerOperation, and DeleteOldOperations
 * removes rows by the age of LastUpdated. IsActiveOperation does not touch the table. It parses
 * each site operation of a checkout with CentralParameters to see whether a matching entity and
 * operation is already queued.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.StoreConnector.Operations;

namespace GARLAVEX.StoreConnector
{
	/// <summary>
	/// This class is used to keep track of operations on the database.
	/// </summary>
	[DebuggerDisplay("{operationId} (Token={entityToken}, Op={entityOp}, File={queuedFile}")]
	public class BrokerOperation : Entity
	{
		private int brokerId;
		private int operationId;
		/// <summary>
		/// Starts as Unknown, which IsComplete reports as not finished, until a caller sets a real
		/// state.
		/// </summary>
		private OperationState state = OperationState.Unknown;
		private BusinessString queuedFile = null;
		private BusinessString comment = null;
		private BusinessString entityToken = null;
		/// <summary>
		/// Starts as Unknown, which matches none of the four branches in IsActiveOperation.
		/// </summary>
		private EntityOperation entityOp = EntityOperation.Unknown;
		private int numRetries;
		private BusinessDateTime nextRetryTime;

		/// <summary>
		/// Default Constructor
		/// </summary>
		public BrokerOperation()
		{
		}

		public int BrokerId
		{
			get { return brokerId; }
			set { this.brokerId = value; }
		}

		public int OperationId
		{
			get { return operationId; }
			set { this.operationId = value; }
		}

		public OperationState OpState
		{
			get { return state; }
			set { this.state = value; }
		}
        
		public BusinessString QueuedFile
		{
			get { return queuedFile; }
			set { this.queuedFile = value; }
		}

		public BusinessString Comment
		{
			get { return comment; }
			set { this.comment = value; }
		}

		public BusinessString EntityToken
		{
			get { return entityToken; }
			set { this.entityToken = value; }
		}

		public EntityOperation EntityOp
		{
			get { return entityOp; }
			set { this.entityOp = value; }
		}

		public int NumRetries
		{
			get { return numRetries; }
			set { this.numRetries = value; }
		}

		public BusinessDateTime NextRetryTime
		{
			get { return nextRetryTime; }
			set { this.nextRetryTime = value; }
		}

		/// <summary>
		/// Test whether this operation indicates that work associated with it has completed.
		/// </summary>
		public bool IsComplete()
		{
			// Unknown and every other state fall through to false.
			if (this.state == OperationState.Failed || this.state == OperationState.Succeeded)
				return true;

			return false;
		}

		/// <summary>
		/// Delete operations that are older than a certain number of days
		/// </summary>
		public void DeleteOldOperations(int daysToKeep)
		{
			DateTime now = DateTime.Now;
			// The cutoff is the local clock minus whole days. With daysToKeep = 7, rows last
			// updated more than 168 hours ago are deleted. A negative value moves the cutoff into
			// the future, so every row with an earlier LastUpdated goes.
			DateTime oldest = now.Subtract(TimeSpan.FromDays(daysToKeep));
			// The invariant culture and fixed pattern keep the date text the same whatever the
			// thread culture is.
			string expression = string.Format("Delete from garlavex_BrokerOperation where LastUpdated < '{0}'", oldest.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
			using (DataAccess da = new DataAccess(DbTransactionScope.Ambient))
			{
				da.Execute(expression);
				// Complete runs only after Execute returns, so a failing delete never marks the
				// scope complete.
				da.Complete();
			}
		}

		/// <summary>
		/// Delete any active operations for the token in the list
		/// </summary>
		public static void ClearActiveOperationsForEntityToken(CentralTokens.Entities entityToken)
		{
			// The token is written by its enum name and the states by their integer values, so
			// OpState is compared as stored numbers. Rows that are already Succeeded or Failed are
			// kept.
			string expression = string.Format("Delete from garlavex_BrokerOperation where EntityToken='{0}' AND OpState<>'{1}' AND OpState<>'{2}'",
				entityToken.ToString(), ((int)OperationState.Succeeded).ToString(), ((int)OperationState.Failed).ToString());
			using (DataAccess da = new DataAccess(DbTransactionScope.Ambient))
			{
				da.Execute(expression);
				da.Complete();
			}
		}

		/// <summary>
		/// Check if this entity and operation are already in the queue (i.e. waiting to be executed)
		/// </summary>
		public static bool IsActiveOperation(CentralTokens.Entities entityToken, EntityOperation entityOp, CCheckOut checkOut)
		{
			// A null checkout or a null SiteOps list means nothing is queued, so the result is
			// false.
			if (checkOut != null && checkOut.SiteOps != null)
			{
				foreach (CSiteOp siteOp in checkOut.SiteOps)
				{
					if (siteOp != null)
					{
						CentralParameters centralParam = new CentralParameters(siteOp.Params);
						// 2.0.4355.0
						if (centralParam != null && centralParam.EntityToken == entityToken)
						{
							// Export and Import match any queued operation of that kind for the
							// token, whatever its action. So a queued delete export also satisfies
							// an Export query.
							if (entityOp == EntityOperation.Export && 
								siteOp.Operation == CentralTokens.Operations.Export_Entity.ToString())
								return true;

							if (entityOp == EntityOperation.Import &&
								siteOp.Operation == CentralTokens.Operations.Import_Entity.ToString())
								return true;

							// The delete variants also require the parsed ActionToken to be
							// Delete.
							if(entityOp == EntityOperation.ExportDelete && 
								siteOp.Operation == CentralTokens.Operations.Export_Entity.ToString() &&
								centralParam.ActionToken == CentralTokens.Actions.Delete)
								return true;

							if(entityOp == EntityOperation.ImportDelete && 
								siteOp.Operation == CentralTokens.Operations.Import_Entity.ToString() &&
								centralParam.ActionToken == CentralTokens.Actions.Delete)
								return true;
						}
					}
				}
			}
			return false;
		}
	}
}
