/*
 * Maps ClientProfile entities. Save accepts only ClientProfile instances and then returns without
 * calling the base save, and a private helper writes caption text by style.
 */
using System;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.AppConnectors.HQ
{
    public class ClientProfileMapper : DBEntityMapper
    {
        public ClientProfileMapper()
            : base(typeof(ClientProfile))
        {
        }

        public override void Save(Entity entity, bool isEntitySync, EntitySaveType saveType)
        {
            ClientProfile prof = entity as ClientProfile;
            if (prof == null)
                throw new System.ArgumentException("entity is not of type ClientProfile");
        }

        /// <summary>
        /// Updates the Caption of CustomCaption rows whose Style equals the enum's integer value,
        /// passing both values as parameters. A null caption is stored as an empty string.
        /// </summary>
        private void SaveCaption(CaptionType captionType, string caption)
        {
            caption = caption==null?"":caption;
            using (DataAccess da = new DataAccess())
            {
                da.Execute("update CustomCaption set Caption = @caption where Style = @style",
                           DataAccess.CreateParameter("@caption", System.Data.SqlDbType.NVarChar, caption),
                           DataAccess.CreateParameter("@style", System.Data.SqlDbType.Int, (int)captionType));
                da.Complete();
            }
        }
    }
}
