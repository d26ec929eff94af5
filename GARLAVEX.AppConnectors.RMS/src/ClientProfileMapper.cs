/*
 * Maps ClientProfile entities for RMS. Save only checks that it received a ClientProfile and
 * throws ArgumentException for anything else; it writes nothing itself. SaveCaption updates the
 * CustomCaption row matching the given style, storing an empty string when the caption is null.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;

namespace GARLAVEX.AppConnectors.RMS
{
	/// <summary>
	/// Entity Mapper for ClientProfile
	/// </summary>
	/// <remarks>For RMS 5.x</remarks>
	public class ClientProfileMapper : DBEntityMapper
	{
        #region Constructor
        
        public ClientProfileMapper() : base(typeof(ClientProfile))
		{
		}

        #endregion

        #region Overrides

		public override void Save(Entity entity, bool isEntitySync, EntitySaveType saveType)
		{
			ClientProfile profile = entity as ClientProfile;

			if (profile == null)
				throw new System.ArgumentException("entity is not of type ClientProfile");
		}

		private void SaveCaption(CaptionType captionType, string caption)
		{
			caption = (caption == null) ? "" : caption;

			using(DataAccess data = new DataAccess())
			{
				data.Execute("update CustomCaption set Caption = @caption where Style = @style",
					DataAccess.CreateParameter("@caption", SqlDbType.NVarChar, caption),
					DataAccess.CreateParameter("@style", SqlDbType.Int, (int)captionType));

				// Complete is reached only if Execute did not throw, so a failed update is never
				// marked complete.
				data.Complete();
			}
		}
        #endregion
    }
}
