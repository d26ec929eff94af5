using System;
using System.Collections.Generic;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.CentralWebService;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Services.Import;
using System.IO;

namespace GARLAVEX.StoreConnector.Processes
{
    /// <summary>
    /// Central Data Import Process. Queues single record import files for upload to Central.
    /// </summary>
    public class CentralDataImportProcess
    {
        // Entry point for processing requests
        public static void ProcessImportRequest(BrokerEngine engine, List<CSiteOp> siteOps)
        {
            if (MachineConfig.Current.ImportData)
            {
                string importFilename = MachineConfig.Current.ImportDataFilePath;
                ImportDefinition definition = ImportDefinition.ReadImportDefinition(importFilename);

                foreach (ImportFile file in definition.ImportFiles)
                {
                    if (file.Target == ImportTargetType.Director
                        && file.FileType == ImportFileType.SingleRecord)
                    {
                        // All single record data in the import definition is sent to Central
                        // as an upload operation for the entity type specified in the xml Entity List name

                        // Get the entity list for the referenced file
                        ImportEntities importEntities = definition.GetImportEntitiesByName(file.EntityListName);

                        // Check for null and the required 1:1 mapping of entity type to import file name
                        if (importEntities == null || importEntities.EntityList.Length != 1)
                        {
                            string error = string.Format("Entity list {0} is invalid for import to director.", file.EntityListName);
                            throw new VSFApplicationException(error);
                        }

                        EntitySyncConfig entityConfig = FindSyncConfig(importEntities.EntityList[0].Name);

                        if (entityConfig != null)
                        {
                            // The client moves the file to the Queue folder and adds an upload operation for it.
                            String archPath = Path.GetDirectoryName(file.Name);
                            String filename = Path.GetFileName(file.Name);
                            String queuePath = Path.Combine(archPath, "Queue");
                            String queueFilename = Path.Combine(queuePath, filename);

                            siteOps.Add(engine.CentralProtocol.NewUploadEntityOperation(
                                entityConfig.EntityToken, entityConfig.Owner, entityConfig.UpdateFormat, CentralTokens.Actions.Update,
                                CentralTokens.Options.Mask | CentralTokens.Options.Manifest, queueFilename, Timeline.NullDate));

                            Directory.Move(file.Name, queueFilename);
                        }
                    }
                }
            }
        }

        protected static EntitySyncConfig FindSyncConfig(string entityType)
        {
            EntitySyncConfig config = null;
            foreach (EntitySyncConfig tmpConfig in BrokerProfile.Current.EntitiesToSync)
            {
                // Get the config setting for this entity type
                if (tmpConfig.EntityType.Name == entityType)
                {
                    // If the given entity type is config'd to not sync, skip out of here
                    if ((tmpConfig.Direction & SyncDir.Both) == 0)
                        break;

                    // Save config object for return as we should only recognize distinct entity types in the import filenames
                    config = tmpConfig;
                    break;
                }
            }
            return config;
        }
    }
}
