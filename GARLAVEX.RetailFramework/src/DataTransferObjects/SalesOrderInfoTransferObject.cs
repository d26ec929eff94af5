/*
 * Declares an empty transfer type with only a parameterless constructor.
 */
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.DataTransferObjects
{
    public class SalesOrderInfoTransferObject 
    {
        public SalesOrderInfoTransferObject()
        {

        }
    }
}
