using System.Runtime.Remoting.Messaging;
using System.Collections;

using GARLAVEX.RetailFramework;

namespace GARLAVEX.RetailFramework
{
    /// <summary>
    /// An application shell uses a business process to identify the
    /// need for an operation, then typically defers the execution of
    /// that process to another object.
    /// </summary>
    public abstract class BusinessProcess
    {

        public BusinessProcess()
        {
        }

        public virtual bool IsProcessReady()
        {
            return true;
        }

        public virtual bool IsProcessComplete()
        {
            return true;
        }
        

        public virtual int Execute(out ArrayList exceptions)
        {
            exceptions = new ArrayList();
            

            return 0;
        }

        public virtual bool Execute(EventContext context)
        {
            return true;
        }

        public virtual void Execute()
        {
        }
    }
}
