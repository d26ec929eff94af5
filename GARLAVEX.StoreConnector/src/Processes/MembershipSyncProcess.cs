/*
 * Syncs membership records by treating each downloaded object as a parent Group whose Memberships
 * list holds the child records to store. ProcessDownloadObjects runs the base pass with
 * EntityMapper swapped to the mapper for the parent type, which GroupType derives from the
 * configured entity name. ProcessDownloadObject then finds the local parent, asking for it through
 * RequestEntityEvent if it is missing, and saves each child. When a save hits a duplicate key, it
 * deletes the clashing row and retries. DeleteEntity either deletes a local membership or detaches
 * it by clearing its ids. ImportDeletedEntities feeds roster delete records from a file through
 * DeleteEntity and can write the results to a second file. Upload overrides only log.
 */
using System;
using System.Linq;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Services;
using GARLAVEX.RetailFramework.Synchronization;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.IO;
using System.IO;
using System.Data.SqlClient;
using System.Threading;

namespace GARLAVEX.StoreConnector.Processes
{
    /// <summary>
    /// Description of MembershipSyncProcess.
    /// </summary>
    public class MembershipSyncProcess : EntitySyncProcess
    {
        /// <summary>
        /// The base pass runs with EntityMapper pointed at the parent group's mapper. The finally
        /// block restores the membership mapper even if the base call throws, so later calls on
        /// this instance see the original mapper.
        /// </summary>
        internal override bool ProcessDownloadObjects(DataSyncType syncType, string inputPath, string resultsPath)
        {
            // We have to process Memberships table manually
            DBEntityMapper tmpMapper = this.EntityMapper;
            this.EntityMapper = this.GroupEntityMapper;
            bool ret;
            try
            {
                ret = base.ProcessDownloadObjects(syncType, inputPath, resultsPath);
            }
            finally
            {
                this.EntityMapper = tmpMapper;
            }
            return ret;
        }
        #region Properties
        /// <summary>
        /// Maps the configured membership entity name to its parent type, for example
        /// ClubMembership to Club and EventRSVP to Event. Any other name throws, which makes
        /// GroupEntityMapper and ProcessDownloadObjects throw too.
        /// </summary>
        private Type GroupType
        {
            get
            {
                string MemebershipName = this.EntitySyncConfig.EntityType.Name;
                Type GroupType = null;
                switch (MemebershipName)
                {
                    case "ClubMembership":
                        GroupType = typeof(Club);
                        break;
                    case "GroupMembership":
                        GroupType = typeof(SubscriberGroup);
                        break;
                    case "EventRSVP":
                        GroupType = typeof(Event);
                        break;
                    case "LoyaltyMembership":
                        GroupType = typeof(LoyaltyProgram);
                        break;
                    default:
                        throw new Exception("BeldaVex Service Broker Data Replication Error - Membership Type not supported: " + MemebershipName);
                }

                return GroupType;
            }
        }

        /// <summary>
        /// Asks the factory for a new mapper on every access; nothing is cached.
        /// </summary>
        private DBEntityMapper GroupEntityMapper
        {
            get
            {
                return GlobalRegistry.AppConnector.EntityMapperFactory(GroupType);
            }
        }
        #endregion

        /// <summary>
        /// Returns false if the parent group cannot be found locally or if any child fails with an
        /// application or SQL error. Each failure is recorded on that child's sync result, and the
        /// loop goes on with the remaining children.
        /// </summary>
        protected override bool ProcessDownloadObject(DataSyncType syncType, BusinessObject centralEntity)
        {
            Group membership = centralEntity as Group;
            bool ret = true;

            int saveCount = 0;

            // If the parent entity doesn't exist on the node, don't bother loading the membership
            Group group;
            try
            {
                // A blank entity of the downloaded object's own runtime type, used only to look up
                // the local copy by GarlavexId.
                group = (Group)BusinessRegistry.Factory.CreateEntity(membership.GetType());
                // Success is recorded on the group only when it is found on this first lookup. A
                // group found after the request keeps whatever sync result it already had.
                if (group.LoadByGarlavexId(membership.GarlavexId) == false)
                {
                    // Use the RequestEntity event to force the sync of the parent entity
                    RequestEntityEventArgs args = new RequestEntityEventArgs(membership.EntityName, membership.GarlavexId);
                    // Event handlers run synchronously, so anything a handler syncs for the parent
                    // is in place before the second lookup.
                    this.RequestEntityEvent(this, args);

                    // Step 2) try to load again
                    if (group.LoadByGarlavexId(membership.GarlavexId) == false)
                    {
                        // Placeholder shown in the log when no site operation is set.
                        string opId = "<Sync Op>";
                        if (this.SiteOperation != null)
                            opId = this.SiteOperation.OperationID.ToString();
                        Logger.LogWarning(LogCategory.Sync, "MembershipSyncProcess.ImportEntity",
                                            "OpId {0} : Skipping Load of Memberships since parent entity doesn't exist.  GarlavexId={1}",
                                            opId, (int)membership.GarlavexId);
                        // None of this group's memberships are saved when the parent is missing.
                        membership.SetSyncResult(DataSyncResult.Failure, "Dependent entity not found:  Group");
                        return false;
                    }
                }
                else
                    membership.SetSyncResult(DataSyncResult.Success);

                // Delete Existing Memberships on Upload
                if (syncType == DataSyncType.Upload)
                    group.DeleteAllMemberships();

                // Save Records
                foreach (Membership entity in membership.Memberships)
                {
                    // For an Upload sync, all the group's existing memberships were deleted just
                    // above, so each child is written into an emptied set. Per-child errors are
                    // caught at the end of this block so that one bad record does not stop the
                    // rest.
                    try
                    {
                        // Only children already marked Success are saved; the others keep their
                        // earlier result.
                        if (entity.SyncResult != DataSyncResult.Success)
                            continue;

                        // Don't save memberships where the party doesn't exist.
                        //  - This is a specific problem with stores where user accounts are still the old format where
                        //     the Customer may be leftover from testing
                        if (BusinessType.IsNull(entity.PartyId))
                        {

                            // Zero is logged when the member or its GarlavexId is missing.
                            int accountId = 0;
                            if (entity.Member != null && entity.Member.GarlavexId != null)
                                accountId = (int)entity.Member.GarlavexId;
                            Logger.LogNotice(LogCategory.Communications, "MembershipSyncProcess.ImportObject - Error importing {0}.  Customer (GarlavexId={1}) does not exist.", EntitySyncConfig.EntityType.Name, accountId);
                            entity.SetSyncResult(DataSyncResult.Failure, "Dependent entity not found: Customer=" + accountId.ToString());
                            continue;
                        }

                        // Links the child to the local parent's Id rather than the central one.
                        entity.GroupId = group.Id;
                        // Resolves the local copy by GarlavexId, then by GlobalId when one is set.
                        // A failed GlobalId lookup sets existingEntity to null, so nothing is
                        // copied into the child.
                        Membership existingEntity = (Membership)GlobalRegistry.Factory.CreateEntity(EntitySyncConfig.EntityType.Name);
                        if (existingEntity.LoadByGarlavexId(entity.GarlavexId) == false && BusinessString.IsNullOrEmpty(entity.GlobalId) == false)
                        {
                            if (existingEntity.LoadByGlobalId(entity.GlobalId) == false)
                                existingEntity = null;
                        }

                        // Moves latestCentralUpdate forward to the newest Updated timestamp among
                        // the saved children; an older or missing timestamp leaves it unchanged.
                        if (entity != null && entity.Updated != null && entity.Updated.Value > latestCentralUpdate)
                            latestCentralUpdate = entity.Updated.Value;

                        // Copy Data from Existing Entity - preserve Id and data not copied from Central
                        if (existingEntity != null)
                            existingEntity.DataSyncCopyTo(entity);

                        // SQL Server error 2601 means a duplicate key in a unique index. In that
                        // case the row with the same parent and party is deleted and the save is
                        // retried once. The per-child SqlException handler catches a failure on
                        // that retry, and any other SQL error is rethrown to the same handler.
                        try
                        {
                            entity.EntityMapper.Save(entity, true, EntitySaveType.Full);

                        }
                        catch (SqlException ex)
                        {
                            // Duplicate PK exception - delete and try again
                            if (ex.Number == 2601) // Duplicate PK Exception
                            {
                                // The table and parent column depend on the membership type, using
                                // the same four names GroupType accepts. For example, a
                                // ClubMembership with GroupId 12 and PartyId 40 removes the
                                // clubmembership row where ClubId=12 and PartyId=40.
                                string sql = null;
                                switch (this.EntitySyncConfig.EntityType.Name)
                                {
                                    case "ClubMembership":
                                        sql = string.Format("delete from garlavex_clubmembership where ClubId={0} and PartyId={1}",
                                            (int)entity.GroupId, (int)entity.PartyId);
                                        break;
                                    case "GroupMembership":
                                        sql = string.Format("delete from garlavex_groupmembership where GroupId={0} and PartyId={1}",
                                            (int)entity.GroupId, (int)entity.PartyId);
                                        break;
                                    case "EventRSVP":
                                        sql = string.Format("delete from garlavex_eventRSVP where EventId={0} and PartyId={1}",
                                            (int)entity.GroupId, (int)entity.PartyId);
                                        break;
                                    case "LoyaltyMembership":
                                        sql = string.Format("delete from garlavex_loyaltymembership where ProgramId={0} and PartyId={1}",
                                            (int)entity.GroupId, (int)entity.PartyId);
                                        break;
                                }

                                // The delete runs on its own DataAccess, which is disposed before
                                // the retry save.
                                using (DataAccess da = new DataAccess())
                                {
                                    da.Execute(sql);
                                }

                                entity.EntityMapper.Save(entity, true, EntitySaveType.Full);
                            }
                            else
                                throw;
                        }
                    }
                    catch (VSFApplicationException ex)
                    {
                        // The log names the parent's type and GarlavexId rather than the child's.
                        // The failure is still recorded on the child, and the whole call returns
                        // false.
                        Logger.LogException(LogCategory.Communications, ex, "Error importing {0} (Entity number={1})", membership.GetType().Name, (int)membership.GarlavexId);
                        ret = false;
                        if (entity != null)
                            entity.SetSyncResult(DataSyncResult.Failure, ex.Message);
                    }
                    catch (SqlException ex)
                    {
                        Logger.LogException(LogCategory.Communications, ex, "Error importing {0} (GarlavexId={1}).", entity.GetType().Name, (int)entity.GarlavexId); ;
                        ret = false;
                        if (entity != null)
                            entity.SetSyncResult(DataSyncResult.Failure, ex.Message);
                    }

                    saveCount++;
                }
            }
            catch (SqlException ex)
            {
                // Catches SQL errors raised outside the per-child handlers, such as from the
                // parent lookup or DeleteAllMemberships, and marks the whole group failed.
                Logger.LogException(LogCategory.Communications, ex, "Error importing {0} (GarlavexId={1}).", membership.GetType().Name, (int)membership.GarlavexId);
                ret = false;
                if (membership != null)
                    membership.SetSyncResult(DataSyncResult.Failure, ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// Logs and reports success; no memberships are written to outputFileName.
        /// </summary>
        internal override bool UploadEntities(DataSyncType synctype, DateTime sinceDateTime, string outputFileName)
        {
            Logger.LogWarning(LogCategory.Communications, "ExportOnlyMembershipSyncProcess.ExportEntities", "Imports not supported for this EntitySyncProcess. Entity={0}",
                                EntitySyncConfig.EntityType.Name);
            return true;
        }

        internal override bool UploadDeletedEntities(string outputFileName, CSiteOp siteOp)
        {
            Logger.LogWarning(LogCategory.Communications, "ExportOnlyMembershipSyncProcess.ExportDeletedEntities", "Imports not supported for this EntitySyncProcess. Entity={0}",
                                EntitySyncConfig.EntityType.Name);
            return true;
        }

        /// <summary>
        /// Finds the local membership by GarlavexId first, then by GlobalId. It always returns true
        /// and reports the outcome through the sync result set on the entity passed in.
        /// </summary>
        public override bool DeleteEntity(Entity entity)
        {
            Membership localEntity = null;

            if (!BusinessType.IsNull(entity.GarlavexId))
                localEntity = (Membership)GlobalRegistry.Factory.LoadByGarlavexId(EntitySyncConfig.EntityType.Name, entity.GarlavexId);
            if (localEntity == null && !BusinessString.IsNullOrEmpty(entity.GlobalId))
                localEntity = (Membership)GlobalRegistry.Factory.LoadByGlobalId(EntitySyncConfig.EntityType.Name, entity.GlobalId);

            if (localEntity != null)
            {
                // One exception.  Master file entites owned by the broker should not be deleted.
                // Instead, change the EVTID and GlobalId so that it can be inserted as a new entity during discovery
                // The result will be that the local entity will still be intact but sent out for discovery
                if ((EntitySyncConfig != null && (EntitySyncConfig.Delete & SyncDelete.Export) == 0) ||
                    ownerParam == SyncOwner.Broker)
                {
                    // Clear out the GARLAVEX Id and GlobalId
                    entity.SetSyncResult(DataSyncResult.AlreadyDone, "Locally owned data. Only GARLAVEX data updated.");
                    localEntity.GarlavexId = new BusinessId(0);
                    localEntity.GlobalId = new BusinessString("");
                    localEntity.EntityMapper.Save(localEntity);
                }
                else
                {
                    entity.SetSyncResult(DataSyncResult.Deleted);
                    localEntity.EntityMapper.DeleteEntity(localEntity, false);
                }
            }

            else
            {
                // A missing local row counts as done, so the delete is not retried.
                entity.SetSyncResult(DataSyncResult.AlreadyDone, "Local entity not found.  No Retry");
            }

            return true;

        }


        /// <summary>
        /// Specific code for membership records
        /// </summary>
        /// <param name="inputFileName"></param>
        /// <param name="resultsPath"></param>
        /// <returns></returns>
        public override bool ImportDeletedEntities(string inputFileName, string resultsPath)
        {
            // Setup 
            EntityMapper.SetExportComponent();

            // Each record read is a roster delete that holds child DeletedEntity records. Every
            // processed child and record is written to the results file when resultsPath is given.
            DTO serializer = new RosterDeletesDTO(DTOPurpose.Payload);
            string[] serializationFormat = null;
            Stream resultsStream = null;
            DTO resultSerializer = null;
            try
            {
                // Load DTO Objects
                if (resultsPath != null)
                {
                    // A results writer is opened only when a results path is given; otherwise
                    // results are not written anywhere.
                    resultsStream = new ProtocolStream(ProtocolStreamDirection.Write, resultsPath, false, true);
                    resultSerializer = new RosterDeletesDTO(DTOPurpose.Results);
                    resultSerializer.BeginSerialization(resultsStream, this.TimeDifference, serializationFormat);
                }
                using (Stream stream = new ProtocolStream(ProtocolStreamDirection.Read, inputFileName, false, true))
                {
                    serializer.BeginDeserialization(stream, this.TimeDifference);

                    int count = 0;
                    // The loop ends when DeserializeNextObject returns null. A
                    // VSFApplicationException on one record is logged and the loop continues. Any
                    // other exception goes to the outer catch, which returns false and skips
                    // SetLastDeleteExportDate.
                    while (true)
                    {
                        // Counts records read. The final null read breaks out before the sleep, so
                        // 25 records cause pauses after the 10th and 20th, for 500 ms in total.
                        count++;
                        try
                        {
                            RosterDeleteEntity deletedEntity = (RosterDeleteEntity)serializer.DeserializeNextObject();

                            // Deserializer returns null when objects are exhausted
                            if (deletedEntity == null)
                                break;

                            // Import this delete record
                            // DeleteRecord at this level just goes through the sequence and calls the DeletedEntity delete method
                            deletedEntity.SetSyncResult(DataSyncResult.Deleted);
                            // DeleteEntity sets each child's sync result before the child is
                            // serialized, so the results file carries the outcome of each child.
                            foreach (DeletedEntity childEntity in deletedEntity.DeletedEntities)
                            {
                                this.DeleteEntity(childEntity);

                                // Write Result to output file
                                if (childEntity != null && resultSerializer != null)
                                    resultSerializer.SerializeObject(childEntity);
                            }

                            // Write Result to output file
                            if (deletedEntity != null && resultSerializer != null)
                                resultSerializer.SerializeObject(deletedEntity);
                        }
                        catch (VSFApplicationException ex)
                        {
                            // Timestamp exception can be ignored ( timestamps indicate no changes )
                            Logger.LogWarning(LogCategory.Communications, "MembeshipSyncProcess.ImportDeletedEntities", ex.Message);
                        }

                        // Pause after 10 updates
                        if (count % 10 == 0)
                            Thread.Sleep(250);
                    }
                }
                // Reached only when the whole file was read without an unhandled exception.
                this.SetLastDeleteExportDate();
            }
            catch (Exception ex)
            {
                Logger.LogException(LogCategory.Communications, ex, "EntitySyncProcess.ImportDeletedEntities");
                return false;
            }
            finally
            {
                // Runs on success and on failure. It finishes and closes the results output if it
                // was opened, and always ends deserialization.
                if (resultSerializer != null)
                {
                    resultSerializer.EndResultsSerialization();
                    resultsStream.Close();
                }
                serializer.EndDeserialization();
            }
            return true;
        }
    }
}
