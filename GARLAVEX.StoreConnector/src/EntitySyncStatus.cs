/*
 * Holds synchronization timestamps for one named entity type as an Entity: the last export and
 * import times on the local side and on the central side, plus a separate central time for delete
 * exports. It is plain property storage with no logic.
 */
using GARLAVEX.RetailFramework; 
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.StoreConnector
{
	public class EntitySyncStatus : Entity
	{
		private BusinessString  name = null;
		/// <summary>
		/// Every timestamp starts as null rather than a date, so readers must handle a time that
		/// was never set.
		/// </summary>
		private BusinessDateTime localLastExport = null;
		private BusinessDateTime centralLastExport = null;
        /// <summary>
        /// Delete exports from central are timed apart from ordinary central exports, and there is
        /// no local counterpart.
        /// </summary>
        private BusinessDateTime centralLastDeleteExport = null;
		private BusinessDateTime localLastImport = null;
        private BusinessDateTime centralLastImport = null;

		public EntitySyncStatus()
		{
		}

		public BusinessString   Name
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

		public BusinessDateTime LocalLastExport
		{
			get 
			{
				return this.localLastExport;
			}
			set 
			{
				this.localLastExport = value;
			}
		}

		public BusinessDateTime LocalLastImport
		{
			get 
			{
				return this.localLastImport;
			}
			set 
			{
				this.localLastImport = value;
			}
		}

        public BusinessDateTime CentralLastExport
		{
			get 
			{
                return this.centralLastExport;
			}
			set 
			{
                this.centralLastExport = value;
			}
		}

        public BusinessDateTime CentralLastDeleteExport
        {
            get 
            {
                return this.centralLastDeleteExport;
            }
            set 
            {
                this.centralLastDeleteExport = value;
            }
        }

        public BusinessDateTime CentralLastImport
		{
			get 
			{
                return this.centralLastImport;
			}
			set 
			{
                this.centralLastImport = value;
			}
		}
	}
}
