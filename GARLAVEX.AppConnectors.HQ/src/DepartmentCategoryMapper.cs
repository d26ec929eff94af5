/*
 * Loads DepartmentCategory entities through the base entity mapper, first removing a leading
 * "{cat}" marker from the business key so the base lookup sees only the bare identifier.
 */
using System;
using System.Collections.Generic;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.AppConnectors.HQ
{
    public class DepartmentCategoryMapper : DBEntityMapper
    {
        public DepartmentCategoryMapper() :
            base(typeof(DepartmentCategory))
        {

        }

        public override bool LoadByDomainId(Entity entity, object businessKey)
        {
            string id = businessKey.ToString();
            if (id.StartsWith("{cat}"))
            {
                // The 5 is the length of "{cat}", so a key of "{cat}12" becomes "12"; keys without
                // the marker pass through unchanged.
                id = id.Remove(0, 5);
            }

            return base.LoadByDomainId(entity, id);
        }
    }
}
