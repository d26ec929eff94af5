using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Contains category information, related to product groups
    /// </summary>
    [DTO(typeof(GroupDTO), "Group", "Groups")]
    public class SubscriberGroup : Group
    {
        /// <summary>
        /// Creates a new instance
        /// </summary>
        public SubscriberGroup()
        {
        }

        /// <summary>
        /// Returns the group name as output
        /// </summary>
        /// <returns>a string value</returns>
        public override string ToString()
        {
            return this.Name.ToString();
        }
    }
}
