using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector
{
    public class OperationCleanupProcess : BusinessProcess
    {
        static BusinessDateTime dateLastRan = (BusinessDateTime)DateTime.MinValue;

        public override bool IsProcessReady()
        {
            lock (dateLastRan)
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
            lock (dateLastRan)
            {
                BrokerOperation op = new BrokerOperation();
                op.DeleteOldOperations(15);
                dateLastRan = (BusinessDateTime)DateTime.Today;
            }
        }
    }
}
