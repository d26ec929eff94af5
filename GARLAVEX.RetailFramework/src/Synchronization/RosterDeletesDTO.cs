using System;

namespace GARLAVEX.RetailFramework.Synchronization
{
    /// <summary>
    /// Sync Data Transfer Object for Roster Deletion.
    /// Map definitions between SOAP XML and Framework Entities.
    /// </summary>
    /// <remarks>
    ///		<para>
    ///     <b>Revision History: ERP</b>
    /// <code>
    /// Created: 01/30/2007 10:00 a.m.
    /// Plugin: An Automated C# Code Generator for ProcessDATA DTO Rules.
    /// </code>
    /// </para>
    /// </remarks>
    [DTOXmlElement(DTOPurpose.Both, null, null, null, "Deletes")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.RosterDeleteEntity), DTOPurpose.Results, null, "SyncReason",  "Reason")]
    [DTOXmlElement(DTOPurpose.Both, "Deletes", null, typeof(GARLAVEX.RetailFramework.Entities.RosterDeleteEntity), "Delete")]
    [DTOXmlElement(DTOPurpose.Both, "Delete", "DeletedEntities", typeof(EntityCollection), "Roster")]
    [DTOXmlElement(DTOPurpose.Both, "Roster", "[]", typeof(GARLAVEX.RetailFramework.Entities.DeletedEntity), "Member")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.RosterDeleteEntity), DTOPurpose.Both, null, "GarlavexId",     "Id")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.RosterDeleteEntity), DTOPurpose.Results, null, "SyncResult",     "Status")]

    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.DeletedEntity), DTOPurpose.Results, null, "SyncResult",     "Status")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.DeletedEntity), DTOPurpose.Both, null, "GarlavexId",     "Id")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.DeletedEntity), DTOPurpose.Both, null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.DeletedEntity), DTOPurpose.Results, null, "SyncReason", "Reason")]
    public class RosterDeletesDTO : DTO
    {
        #region Ctor
        /// <summary>
		/// Requires DTO Purpose on constructor.
		/// </summary>
        /// <param name="purpose">The purpose for this DTO.</param>
        public RosterDeletesDTO(DTOPurpose purpose) : base(purpose)
        { }
        #endregion
    }
}
