/*
 * Cleans up old operations through BrokerOperation once a day: IsProcessReady is true only during
 * the 20:00 hour of a day after the last recorded run. Both methods share a static date under one
 * lock. Execute records today only after DeleteOldOperations returns, so a throwing delete leaves
 * the process ready again.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector
{
    public class OperationCleanupProcess : BusinessProcess
    {
        static BusinessDateTime dateLastRan = (BusinessDateTime)DateTime.MinValue;
        static readonly object dateLastRanLock = new object();

        public override bool IsProcessReady()
        {
            lock (dateLastRanLock)
            {
                if (DateTime.Now.Date > (DateTime)dateLastRan)
                {
                    if (System.DateTime.Now.Hour == 20)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void Execute()
        {
            lock (dateLastRanLock)
            {
                BrokerOperation op = new BrokerOperation();
                op.DeleteOldOperations(15);
                dateLastRan = (BusinessDateTime)DateTime.Today;
            }
        }
    }
}
