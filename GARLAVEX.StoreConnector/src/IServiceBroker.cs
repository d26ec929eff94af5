using System;
using System.Collections.Generic;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.CentralWebService;

namespace GARLAVEX.StoreConnector
{
    public delegate void BrokerEventHandler( object sender, BrokerEventArgs args );
    
    /// <summary>
    /// Types of transfers supported: onSite and offSite with all three initiators
    /// </summary>
    public enum OnSiteProcess
    {
        /// <summary>
        /// Represent none generic process with broker deamon
        /// </summary>
        None = 0,
        /// <summary>
        /// OnSite with Backup initiator
        /// </summary>
        BackupProcess = 1,
        /// <summary>
        /// OnSite with Generate Digital Receipts initiator
        /// </summary>
        OnSiteGenerateDigitalReceipts = 2,
        /// <summary>
        /// OnSite with Import DataFiles initiator
        /// </summary>
        ImportDataFiles = 3
    }

    public enum WebServiceProcess 
    {
        SalesOrderShipped,
        DiscountTrans
    }

    /// <summary>
    /// Interface defines Central Connector service broker API functions
    /// </summary>
    public interface IServiceBroker
    {
        /// <summary>
        /// Initialize the broker.
        /// </summary>        
        void Initialize();

        /// <summary>
        /// Initialize the broker entity.
        /// </summary>        
        void InitializeEntity( string entityName );

        /// <summary>
        /// Broker is entering a normal loop of processing
        /// </summary>
        bool WakeOnNextExecute { get; set; }

        /// <summary>
        /// Specify dependence mode for Execution loop.
        /// </summary>
        /// <param name="fSleepMode"></param>
        void SetSleepMode( bool fSleepMode );

        /// <summary>
        /// Get check in duration in milliseconds.
        /// </summary>
        int CheckinThrottle { get; }

        /// <summary>
        /// Get process control duration in milliseconds.
        /// </summary>
        int ControlThrottle { get; }


        /// <summary>
        /// Get the broker state.
        /// </summary>
        BrokerState BrokerState { get; }

        /// <summary>
        /// Raised when the broker state changes.
        /// </summary>
        event EventHandler BrokerStateChange;

        /// <summary>
        /// Raised on a broker event notification.
        /// </summary>
        event BrokerEventHandler EventNotification;

        /// <summary>
        /// Get the Broker ID
        /// </summary>
        int BrokerId { get; }

        /// <summary>
        /// Get the last time broker check in.
        /// </summary>        
        DateTime LastCheckin { get; }

        /// <summary>
        /// Raise the Event Notification
        /// </summary>
        /// <param name="eventType">BrokerEventType.Trace, BrokerEventType.Information, BrokerEventType.Warning, or BrokerEventType.Error</param>
        /// <param name="message">The event message.</param>
        void RaiseEventNotification( BrokerEventType eventType, string message );
        	
        /// <summary>
        /// Get the Central record counts of the sync items.
        /// </summary>
        Dictionary<CTRLSyncItem,int> SyncCounts {get ;}

        /// <summary>
        /// Get the sync status of an entity.
        /// </summary>
        /// <param name="entityName">Name of the entity to collect sync stats for.</param>
        /// <returns>Sync status (partially complete?) or null if no status applies.</returns>
        MonitorSyncStatus SyncStatus( string entityName );

        /// <summary>
        /// Get the entity count
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        int EntityCount( string entity );
    }

}
