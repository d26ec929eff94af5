using System;
using System.Runtime.CompilerServices;

namespace GARLAVEX.StoreConnector
{
    public class BrokerMontor : MarshalByRefObject
    {
        public event EventHandler BrokerStateChange;
        public event BrokerEventHandler EventNotification;

        public void ProcessStateChangeEvent(Object sender, EventArgs args)
        {
            if (BrokerStateChange != null)
            {
                foreach (Delegate d in BrokerStateChange.GetInvocationList())
                {
                    EventHandler eh = (EventHandler)d;
                    try
                    {

                        eh(this, args);
                    }
                    catch (System.Exception)
                    {
                        BrokerStateChange -= eh;
                    }
                }
            }
        }
        public void ProcessNotificationEvent(Object sender, BrokerEventArgs args)
        {
            if (EventNotification != null)
            {
                foreach (Delegate d in EventNotification.GetInvocationList())
                {
                    BrokerEventHandler eh = (BrokerEventHandler)d;
                    try
                    {
                        eh(this, args);
                    }
                    catch (System.Exception)
                    {
                        EventNotification -= eh;
                    }
                }
            }
        }

        /// <summary>
        /// This function is a dirty hack. We are using this object to implicitly 
        /// communicate with the broker host services and we don't want this object
        /// to time out. So we are overriding the regular method by forcing it to 
        /// return null, which gives the object an infinite lifetime lease.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
