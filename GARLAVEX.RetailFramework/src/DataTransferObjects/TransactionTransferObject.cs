/*
 * Declares an empty transfer type with only a parameterless constructor.
 */
namespace GARLAVEX.RetailFramework.DataTransferObjects
{
    public class TransactionTransferObject 
    {
        public TransactionTransferObject()
        {

        }
    }
}
