using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.AppConnectors.RMS
{
    /// <summary>
    /// Provides an entity mapper for the DepartmentCategory entity.
    /// </summary>
    public class DepartmentCategoryMapper : DBEntityMapper
    {
        /// <summary>
        /// Intializes a new instance of the DepartmentCategoryMapper class.
        /// </summary>
        public DepartmentCategoryMapper()
            : base(typeof(DepartmentCategory))
        {
        }

        /// <summary>
        /// All RMS department names have a {cat} prefix, we strip this out to enable lookup by lookup code.
        /// </summary>
        /// <param name="entity">The entity to load the data into.</param>
        /// <param name="businessKey">The RMS department name (ie, lookupcode).</param>
        /// <returns>A true value indicates the entity was loaded successfuly.</returns>
        public override bool LoadByDomainId(Entity entity, object businessKey)
        {
            string key = businessKey.ToString();
            if (key.StartsWith("{cat}"))
            {
                key = key.Remove(0,5);  // remove {cat} characters
            }
            return base.LoadByDomainId(entity, key);
        }
    }
}
