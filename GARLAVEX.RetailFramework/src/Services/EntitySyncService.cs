/*
 * Exports local entities to the central web service and requests or processes entity data from it.
 * Each entity type must carry a DTOAttribute, which supplies the DTO class, entity name and format
 * used for serialization. Before an export, a missing or "0" global id is replaced by a newly
 * created one. ExportAsync serializes the entity and starts an "Import_Entity" site operation on
 * the service instance held by the object. When that operation finishes,
 * ExportEntityCompletedHandler reads the status, reason and id from the response payload and
 * raises OnExportEntityCompleted exactly once. ExportEntityState carries the entity and the
 * caller's state through the async call, and ExportEntityCompleteArgs carries the outcome back to
 * subscribers.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Services
{
    /// <summary>
    /// EntitySyncService class
    /// </summary>
    public class EntitySyncService : ServiceBase
    {
        #region Delegates

        public delegate void ExportEntityCompleted(object sender, ExportEntityCompleteArgs e);

        #endregion

        #region Events

        /// <summary>
        /// Starting with an empty delegate means the event can be raised without a null check, even
        /// when no one has subscribed.
        /// </summary>
        public event ExportEntityCompleted OnExportEntityCompleted = delegate { };

        #endregion


        #region Private Members

        /// <summary>
        /// One service proxy per instance, shared by every call. Its completion event is what
        /// ExportAsync subscribes to.
        /// </summary>
        private Central _central;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public EntitySyncService()
        {
            _central = GlobalRegistry.GetCentralWebService();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Synchronous export. It rejects null and Membership entities, assigns a global id if
        /// needed, and passes a Payload-purpose DTO with the attribute's name and format to
        /// ExportEntity.
        /// </summary>
        public void Export(Entity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            if (entity is Membership)
            {
                throw new VSFApplicationException("Cannot use EntitySyncService.Export to export membership entities.  Must use EntitySyncService.ExportMembership.");
            }

            // A global id of "0" is treated the same as a missing one.
            if (BusinessString.IsNullOrEmpty(entity.GlobalId) || entity.GlobalId == "0")
            {
                entity.GlobalId = new BusinessString(DBEntityMapper.CreateSystemGlobalId());
            }

            Type type = entity.GetType();
            // Only attributes declared directly on the runtime type count, because inherit is
            // false. Only the first attribute is used.
            DTOAttribute[] attrs = (DTOAttribute[])type.GetCustomAttributes(typeof(DTOAttribute), false);
            if (attrs.Length == 0)
            {
                throw new VSFApplicationException(String.Format("Cannot export entity {0}.  Type is missing DTOAttribute", type.Name));
            }

            // The DTO type named by the attribute must have a constructor taking a DTOPurpose, or
            // CreateInstance throws.
            DTO dto = (DTO)Activator.CreateInstance(attrs[0].Type, DTOPurpose.Payload);
            ExportEntity(entity, dto, attrs[0].EntityName, attrs[0].EntityFormat);
        }

        /// <summary>
        /// Sends a delete for the entity under the attribute's entity name. No global id is
        /// assigned here.
        /// </summary>
        public void ExportDeletedEntity(Entity entity)
        {
            Type type = entity.GetType();
            DTOAttribute[] attrs = (DTOAttribute[])type.GetCustomAttributes(typeof(DTOAttribute), false);
            if (attrs.Length == 0)
            {
                throw new VSFApplicationException(String.Format("Cannot export entity {0}.  Type is missing DTOAttribute", type.Name));
            }
            ExportDeletedEntity(entity, attrs[0].EntityName);
        }

        /// <summary>
        /// Exports a group's memberships in one call. The first membership's type picks the DTO,
        /// name and format, and its global id is filled in if missing. A group with no memberships
        /// is a no-op.
        /// </summary>
        public void ExportMembership(Entities.Group group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            if (group.Memberships == null || group.Memberships.Count == 0)
            {
                return;
            }

            Membership member = (Membership)group.Memberships[0];
            Type type = member.GetType();
            DTOAttribute[] attrs = (DTOAttribute[])type.GetCustomAttributes(typeof(DTOAttribute), false);
            if (attrs.Length == 0)
            {
                throw new VSFApplicationException(String.Format("Cannot export entity {0}.  Type is missing DTOAttribute", type.Name));
            }

            if (BusinessString.IsNullOrEmpty(member.GlobalId) || member.GlobalId == "0")
            {
                member.GlobalId = new BusinessString(DBEntityMapper.CreateSystemGlobalId());
            }

            DTO dto = (DTO)Activator.CreateInstance(attrs[0].Type, DTOPurpose.Payload);
            // The group itself is serialized, and the id returned by ExportEntity is stored only
            // on the first membership.
            group.Memberships[0].GarlavexId = ExportEntity(group, dto, attrs[0].EntityName, attrs[0].EntityFormat);
        }


        /// <summary>
        /// Resolves the entity type from entityName and asks the central service for the entity
        /// with that id. It returns null, with operationId left at 0, for a null id or a type
        /// without a DTOAttribute.
        /// </summary>
        public Entity RequestEntity(BusinessId garlavexId, string entityName, out int operationId)
        {
            operationId = 0;

            if (BusinessId.IsNull(garlavexId))
                return null;

            // The factory builds a throwaway instance only to find its runtime type and that
            // type's attributes.
            Type entityType = BusinessRegistry.Factory.CreateEntity(entityName).GetType();

            DTOAttribute[] attrs = (DTOAttribute[])entityType.GetCustomAttributes(typeof(DTOAttribute), false);
            if (attrs.Length == 0)
            {
                Logger.LogTrace(LogCategory.Sync, "EntitySyncService.RequestEntity", "DTO Attributes do not exist for type {0}", entityType.Name);
                return null;
            }
            DTO dto = (DTO)Activator.CreateInstance(attrs[0].Type, DTOPurpose.Payload);

            return RequestEntity(garlavexId, dto, attrs[0].EntityName, attrs[0].EntityFormat, out operationId);
        }

        /// <summary>
        /// Applies the results of an earlier operation to the entity using a Results-purpose DTO.
        /// It returns true only for a Success result code, and false when the type has no
        /// DTOAttribute.
        /// </summary>
        public bool ProcessResults(int operationId, Entity entity)
        {
            Type type = entity.GetType();
            DTOAttribute[] attrs = (DTOAttribute[])type.GetCustomAttributes(typeof(DTOAttribute), false);
            if (attrs.Length == 0)
            {
                Logger.LogTrace(LogCategory.Sync, "EntitySyncService.ProcessResults", "DTO Attributes do not exist for type {0}", type.Name);
                return false;
            }
            DTO dto = (DTO)Activator.CreateInstance(attrs[0].Type, DTOPurpose.Results);

            return (ProcessResults(operationId, entity, dto) == CTRLResult.Success);
        }

        /// <summary>
        /// Asynchronous counterpart of Export. It returns once the request has started, and the
        /// outcome arrives later through OnExportEntityCompleted.
        /// </summary>
        public void ExportAsync(Entity entity, Object userState)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            if (entity is Membership)
            {
                throw new VSFApplicationException("Cannot use EntitySyncService.Export to export membership entities.  Must use EntitySyncService.ExportMembership.");
            }

            if (BusinessString.IsNullOrEmpty(entity.GlobalId) || entity.GlobalId == "0")
            {
                entity.GlobalId = new BusinessString(DBEntityMapper.CreateSystemGlobalId());
            }

            Type type = entity.GetType();
            DTOAttribute[] attrs = (DTOAttribute[])type.GetCustomAttributes(typeof(DTOAttribute), false);
            if (attrs.Length == 0)
            {
                throw new VSFApplicationException(String.Format("Cannot export entity {0}.  Type is missing DTOAttribute", type.Name));
            }
            DTO dto = (DTO)Activator.CreateInstance(attrs[0].Type, DTOPurpose.Payload);

            // A null update time is set to now before serializing, so the payload always carries
            // one.
            if (BusinessType.IsNull(entity.Updated))
                entity.Updated = BusinessDateTime.Now;
            string payload = SerializeObject(dto, entity);
            CSiteOpIn submit = CreateSiteOperation("Import_Entity");
            submit.Payload = payload;
            // Example: an entity name Customer with format F gives "/Entity:Customer /Format:F
            // /Action:Update".
            submit.Params = String.Format("/Entity:{0} /Format:{1} /Action:Update", attrs[0].EntityName, attrs[0].EntityFormat);
            if (BusinessString.IsNullOrEmpty(entity.GlobalId))
                submit.Params += " /Options:AddRemoteID";

            Logger.LogTrace(LogCategory.Sync, "ExportEntity", "Request: Broker {0}, Operation = {1}, Params = {2}",
                submit.BrokerID, submit.Operation, submit.Params);
            Logger.LogTrace(LogCategory.Sync, "ExportEntity", "Request Payload: {0}", submit.Payload);

            // Wraps the entity together with the caller's state, so the handler can set the
            // entity's id and hand the caller's state back.
            ExportEntityState userStateEx = new ExportEntityState();
            userStateEx.Entity = entity;
            userStateEx.UserState = userState;

            // Removing the handler before adding it keeps exactly one subscription on the shared
            // proxy, however many exports this instance starts.
            _central.ProcessOpCompleted -= new ProcessOpCompletedEventHandler(ExportEntityCompletedHandler);
            _central.ProcessOpCompleted += new ProcessOpCompletedEventHandler(ExportEntityCompletedHandler);
            _central.ProcessOpAsync(submit, userStateEx);
        }

        #endregion

        /// <summary>
        /// Turns a finished operation into exactly one OnExportEntityCompleted call. The checks run
        /// in a fixed order: cancellation or transport error, then result code, then operation
        /// status, then the Status tag in the payload. Only when every check passes does it set the
        /// entity's id and args.Entity.
        /// </summary>
        protected void ExportEntityCompletedHandler(object sender, ProcessOpCompletedEventArgs e)
        {
            // Expects the ExportEntityState passed by ExportAsync as the user state.
            ExportEntityState userState = e.UserState as ExportEntityState;
            ExportEntityCompleteArgs args = new ExportEntityCompleteArgs();
            args.Cancelled = e.Cancelled;
            args.UserState = userState.UserState;
            args.Error = e.Error;

            // Cancellation and transport errors are passed on as they are, with no result fields
            // read.
            if (args.Cancelled || args.Error != null)
            {
                OnExportEntityCompleted(this, args);
            }
            else if (e.Result.ResultCode != CTRLResult.Success)
            {
                args.Error = new VSFApplicationException(String.Format("Error exporting entity {0}.  Operation failed with result: {1}.  Comment: {2}",
                    userState.Entity.GetType().Name, e.Result.ResultCode, e.Result.Comment));
                OnExportEntityCompleted(this, args);
            }
            else if (e.Result.m_Status != CTRLOpState.OperationPassed.ToString())
            {
                args.Error = new VSFApplicationException(String.Format("Error exporting entity {0}.  Operation failed with status: {1}.  Comment: {2}",
                    userState.Entity.GetType().Name, e.Result.m_Status, e.Result.Comment));
                OnExportEntityCompleted(this, args);
            }
            else
            {
                Logger.LogTrace(LogCategory.Sync, "EntitySyncService.ExportEntityCompletedHandler", "Response: OpId {0} ({1}), Status = {2}, ResultCode = {3}, Params = {4}",
                    e.Result.OperationID, e.Result.Operation, e.Result.m_Status, e.Result.ResultCode, e.Result.Params);
                Logger.LogTrace(LogCategory.Sync, "EntitySyncService.ExportEntityCompletedHandler", "Response Payload: {0}", e.Result.Payload);

                // The payload is read with regular expressions, not parsed as XML. Only the text
                // of the first Status, Reason and Id tags is used.
                Match match = Regex.Match(e.Result.Payload, @"<Status>(?'Status'[^<]*)</Status>");
                // A payload with no Status tag counts as "General Failure", so it is reported as
                // an error.
                string resultStatus = "General Failure";
                if (match.Success)
                    resultStatus = match.Groups["Status"].Value;
                if (resultStatus == "Failed" || resultStatus == "Rejected" || resultStatus == "General Failure")
                {
                    string reason = "Unknown Failure";
                    match = Regex.Match(e.Result.Payload, @"<Reason>(?'Reason'[^<]*)</Reason>");
                    if (match.Success)
                        reason = match.Groups["Reason"].Value;
                    args.Error = new VSFApplicationException(String.Format("Error exporting entity {0}.  Status={1}, Reason={2}",
                        userState.Entity.GetType().Name, resultStatus, reason));
                    OnExportEntityCompleted(this, args);
                    return;
                }

                BusinessId entityGarlavexId = BusinessId.Null;
                // An Id tag must hold a plain integer, otherwise Int32.Parse throws. With no Id
                // tag, the entity's id is set to BusinessId.Null.
                match = Regex.Match(e.Result.Payload, @"<Id>(?'Id'[^<]*)</Id>");
                if (match.Success)
                    entityGarlavexId = new BusinessId(Int32.Parse(match.Groups["Id"].Value));
                userState.Entity.GarlavexId = entityGarlavexId;

                Logger.LogTrace(LogCategory.Sync, "ExportEntity", "Entity: {0}, Operation {1} completed successfully for garlavexId {2}",
                    userState.Entity.GetType().Name, e.Result.m_OperationID, entityGarlavexId);

                // Entity is set on the args only on success. In every error case subscribers see a
                // null Entity.
                args.Entity = userState.Entity;
                OnExportEntityCompleted(this, args);
            }
        }

    }

    /// <summary>
    /// This class is used to hold the entity that is being saved as well as the user's defined state when making an async call
    /// </summary>
    public class ExportEntityState
    {
        /// <summary>
        /// Set by ExportAsync and read back in ExportEntityCompletedHandler, so the handler can
        /// find which entity the finished operation belongs to.
        /// </summary>
        private Entity _entity;
        private Object _userState;

        /// <summary>
        /// Gets or sets the entity.
        /// </summary>
        /// <value>The entity.</value>
        public Entity Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }

        /// <summary>
        /// Gets or sets the user state.
        /// </summary>
        /// <value>The user state.</value>
        public Object UserState
        {
            get { return _userState; }
            set { _userState = value; }
        }
    }

    /// <summary>
    /// Represents the EventArgs passed to the delegate handling the OnExportEntityCompleted event
    /// </summary>
    public class ExportEntityCompleteArgs : EventArgs
    {
        /// <summary>
        /// The setters are internal, so subscribers can read the outcome but only this assembly can
        /// fill it in. Error stays null on success, and Entity stays null on any failure.
        /// </summary>
        private Entity _entity;
        private Object _userState;
        private Exception _error;
        private bool _cancelled;

        /// <summary>
        /// Gets the entity.
        /// </summary>
        /// <value>The entity.</value>
        public Entity Entity
        {
            get { return _entity; }
            internal set { _entity = value; }
        }

        /// <summary>
        /// Gets the user state.
        /// </summary>
        /// <value>The user state.</value>
        public Object UserState
        {
            get { return _userState; }
            internal set { _userState = value; }
        }

        /// <summary>
        /// Gets the error.
        /// </summary>
        /// <value>The error.</value>
        public Exception Error
        {
            get { return _error; }
            internal set { _error = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the operation has been cancelled.
        /// </summary>
        public bool Cancelled
        {
            get { return _cancelled; }
            internal set { _cancelled = value; }
        }
    }
}
