using System;
namespace GARLAVEX.RetailFramework
{
    /// <summary>
    /// Initialize a class to hold application connector options' guids which may vary across multiple application connectors
    /// </summary>
    public class AppConnectorGuids
    {
        private static Guid _orderImportOptionGuid = new Guid("{8B48F14B-DCBA-4d52-BCA3-82EEE9014E11}");

        /// <summary>
        /// OrderImportOptionGuid, identify if an app connector supports the Order Import option
        /// </summary>
        public static Guid OrderImportOptionGuid
        {
            get { return _orderImportOptionGuid; }
        }
    }
}
