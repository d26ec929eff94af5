/*
 * Describes one queued synchronization record. It holds which entity and operation it concerns,
 * when it was last tried and should next be tried, when it expires, and its failure details and
 * retry count. The Query property casts the entity's EntityMapper to IEntitySyncQueueQuery and
 * caches the result. If the mapper does not provide that interface, Query throws.
 */
using System;
using System.Collections.Generic;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// The EntitySyncQueue Entity
    /// </summary>
	public class EntitySyncQueue : Entity
	{

        #region Properties and Fields

        #region Name

		private BusinessString _name;
		/// <summary>
		/// Get/Set Name
		/// </summary>
		public BusinessString Name{
			get{ return this._name;} 
			set{ this._name = value;}
		}

		#endregion

        #region EntityGarlavexId

		/// <summary>
		/// Holds the identifier of the entity being queued. This is separate from the identifier
		/// the record itself inherits from Entity.
		/// </summary>
		private BusinessId _entityGarlavexId;
		/// <summary>
		/// Get/Set EntityGarlavexId
		/// </summary>
		public BusinessId EntityGarlavexId{
			get{ return this._entityGarlavexId;} 
			set{ this._entityGarlavexId = value;}
		}

		#endregion

		#region OpId

		private BusinessId _opId;
		/// <summary>
		/// Get/Set OpId
		/// </summary>
		public BusinessId OpId{
			get{ return this._opId;} 
			set{ this._opId = value;}
		}

		#endregion

        #region LastAttempt

		private BusinessDateTime _lastAttempt;
		/// <summary>
		/// Get/Set LastAttempt
		/// </summary>
		public BusinessDateTime LastAttempt{
			get{ return this._lastAttempt;} 
			set{ this._lastAttempt = value;}
		}

		#endregion
		
		#region NextAttempt

		private BusinessDateTime _nextAttempt;
		/// <summary>
		/// Get/Set NextAttempt
		/// </summary>
		public BusinessDateTime NextAttempt{
			get{ return this._nextAttempt;} 
			set{ this._nextAttempt = value;}
		}

		#endregion

        #region Expiration

		private BusinessDateTime _expiration;
		/// <summary>
		/// Get/Set Expiration
		/// </summary>
		public BusinessDateTime Expiration{
			get{ return this._expiration;} 
			set{ this._expiration = value;}
		}

		#endregion

        #region FailureId

		private BusinessId _failureId;
		/// <summary>
		/// Get/Set FailureId
		/// </summary>
		public BusinessId FailureId{
			get{ return this._failureId;} 
			set{ this._failureId = value;}
		}

		#endregion

        #region FailureComment

        private BusinessString _failureComment;
        /// <summary>
        /// Get/Set FailureComment
        /// </summary>
        public BusinessString FailureComment
        {
            get { return this._failureComment; }
            set { this._failureComment = value; }
        }

        #endregion

        #region RetryCount

        /// <summary>
        /// RetryCount is a plain int that starts at 0. This class sets no upper bound and never
        /// resets it, so any retry limit is applied by the code that updates it.
        /// </summary>
        private int _retryCount;
        /// <summary>
        /// Get/Set RetryCount
        /// </summary>
        public int RetryCount
        {
            get { return this._retryCount; }
            set { this._retryCount = value; }
        }

        #endregion

        #region Query

        private IEntitySyncQueueQuery _query;
        /// <summary>
        /// Gets the Entity Sync Queue Query object
        /// </summary>
        public IEntitySyncQueueQuery Query
        {
            // The cast is done only while _query is null. Once it succeeds, the cached value is
            // returned without consulting EntityMapper again, so replacing the mapper afterwards
            // does not change the result.
            get
            {
                if (_query == null)
                {
                    _query = this.EntityMapper as IEntitySyncQueueQuery;
                }
                // The as cast yields null instead of throwing when the mapper is null or of
                // another type, and this check turns both cases into an exception. Because null is
                // never cached, each later read tries the cast again and throws again while it
                // keeps failing.
                if (_query == null)
                {
                    string s = string.Format("EntitySyncQueue query type is not supported by the installed Application Connector", new object[0]);
                    throw new Exception(s);
                }

                return _query;
            }
        }
        #endregion
        #endregion
    }
}
