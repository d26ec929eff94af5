/*
 * Imports delimited text files and serialized entity files into local business entities, driven by
 * an import definition read from a named definition file. Execute loads and caches the definition,
 * sends each file whose target is Local to ImportText or ImportXml, and then leaves, deletes or
 * renames-and-moves the file depending on whether the import succeeded. Text lines are split by
 * ReadNextFieldSet, stored in the property list, and handed to ImportRow. ImportRow looks up or
 * creates each configured entity through its lookup keys, applies property maps and list
 * operations, and saves it, with one transaction per row. Values come from GetPropertyValue, which
 * reads constants, functions, import columns, earlier loaded entities or regex groups and converts
 * them with ConvertType. The cached definition, the loaded-entity list and one held-back sales
 * order status are shared across rows and files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Text.RegularExpressions;

using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Synchronization;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.BusinessTypes;


namespace GARLAVEX.RetailFramework.Services.Import
{
    /// <summary>
    /// Instances keep state between calls: the definition read by the first IsImportFileAvailable
    /// or Execute call is reused by every later call, whatever definition name is passed then.
    /// </summary>
    public class LocalDataImport
    {
        /// <summary>
        /// Read on first use and not replaced afterwards; header processing also writes column
        /// positions into its ImportColumn objects, so positions found in one text file carry over
        /// to later files and calls.
        /// </summary>
        private ImportDefinition _importDef;
        /// <summary>
        /// Name-to-entity pairs filled by ImportRow; nothing here clears them between rows or
        /// files, so PropSource.Entity lookups and cache checks see entities from earlier rows as
        /// well as earlier entities of the same row.
        /// </summary>
        private List<LoadedEntity> _loadedEntities;
        /// <summary>
        /// Rebuilt at the start of each Execute from the definition's columns and refilled by
        /// ProcessRow for every text row; PropSource.Import values and constraint comparisons read
        /// from it.
        /// </summary>
        private ImportPropertyList _propList;
        /// <summary>
        /// Set in ImportRow when a SalesOrder is saved as Approved instead of Delivery or Closed,
        /// and consumed when a later row finds that same order still in the loaded list.
        /// </summary>
        private PaymentStatus? _savedOrderStatus; // status held back from the last completed order saved

        public LocalDataImport()
        {
            _loadedEntities = new List<LoadedEntity>();
        }

        /// <summary>
        /// Linear search that returns the first entry with the given name, or null when there is
        /// none; ImportRow removes an entry before re-adding the same name, so each name normally
        /// appears at most once.
        /// </summary>
        private Entity GetLoadedEntity(string entityName)
        {
            foreach (LoadedEntity le in _loadedEntities)
            {
                if (le.Name == entityName)
                {
                    return le.Entity;
                }
            }
            return null;
        }
        /// <summary>
        /// Appends without checking for an existing entry of the same name; a caller replacing an
        /// entry must call RemoveLoadedEntity first.
        /// </summary>
        private void AddLoadedEntity(string name, Entity entity)
        {
            _loadedEntities.Add(new LoadedEntity(name, entity));
        }

        /// <summary>
        /// Removes only the first entry with the name and does nothing when no entry matches.
        /// </summary>
        private void RemoveLoadedEntity(string name)
        {
            for (int x = 0; x < _loadedEntities.Count; x++)
            {
                if (_loadedEntities[x].Name == name)
                {
                    _loadedEntities.RemoveAt(x);
                    return;
                }
            }
        }

        private void ResetLoadedEntityList()
        {
            _loadedEntities.Clear();
        }

        /// <summary>
        /// Resolves one property definition to a value in three stages: fetch it from the
        /// configured source, optionally truncate it to MaxLength, then apply a Convert mapping. It
        /// is reentrant, because function arguments, regex inputs, constraints and lookup keys all
        /// come back through here.
        /// </summary>
        private object GetPropertyValue(PropertyDef propDef)
        {
            Object propValue = null;
            string msg;

            try
            {
                switch (propDef.PropSource)
                {
                    case PropSource.Constant:
                        propValue = GetConstantValue(propDef);
                        break;
                    case PropSource.Function:
                        propValue = GetFunctionValue(propDef.FunctionProp);
                        break;
                    case PropSource.Entity:
                        {
                            // Get property value from a known entity
                            Entity entity = GetLoadedEntity(propDef.Entity); // propDef.Entity is the name of a previously imported entity
                            // An entity is only available here after LoadEntity has registered it,
                            // either from an earlier entity in the same row's entity list or from
                            // an earlier row.
                            if (entity == null)
                            {
                                msg = String.Format("Entity {0} is not loaded.  Unable to get property {1}.", propDef.Entity, propDef.EntityProp);
                                throw new VSFApplicationException(msg);
                            }
                            propValue = entity.GetPropertyValue(propDef.EntityProp);
                            // Follows one level of nesting only; the first value must be an Entity
                            // or the cast throws, and a null first value skips the nested read and
                            // yields null.
                            if (propDef.NestedEntityProp != null && propValue != null)
                            {
                                Entity nestedEntity = (Entity)propValue;
                                propValue = nestedEntity.GetPropertyValue(propDef.NestedEntityProp);
                            }
                            break;
                        }
                    case PropSource.Import:
                        propValue = GetImportPropertyValue(propDef.ImportProp);
                        break;
                    case PropSource.Expression:
                        {
                            // Value from a regular expression evaluation of an ImportDef Path or ImportProp
                            ImportRegEx regEx = GetRegExByName(propDef.RegEx);
                            ImportRegExTarget regExTarget = GetRegExTargetByName(regEx, propDef.Target);
                            // The regex definition is itself passed to GetPropertyValue as a
                            // property definition to get the text to match, and the result is the
                            // text of the group named by the target. A new Regex is built on every
                            // call.
                            Regex rx = new Regex(regEx.Expression);
                            string matchData = GetPropertyValue(regEx).ToString();
                            Match m = rx.Match(matchData);
                            propValue = m.Groups[regExTarget.Name].ToString();
                            break;
                        }
                    default:
                        msg = String.Format("Property is invalid, must have a source.");
                        throw new VSFApplicationException(msg);
                }

                // -1 means no limit. Any other limit turns the value into a string: with MaxLength
                // 3 a value of 12345 becomes "123", while a shorter value such as "AB" is kept
                // whole.
                if (propDef.MaxLength != -1)
                {
                    string strProp = propValue.ToString();
                    propValue = strProp.Substring(0,
                        Math.Min(propDef.MaxLength, strProp.Length));
                }

                // Only the two listed conversions change the value, and any other Convert setting
                // leaves it as it is; both conversions produce strings, not bool or int.
                switch (propDef.Convert)
                {
                    case DataConvertType.BooleanToBit:
                        propValue = ConvertBooleanToBit(propValue);
                        break;
                    case DataConvertType.BooleanToSalesTaxId:
                        propValue = ConvertBooleanToSalesTaxId(propValue);
                        break;
                }

            }
            catch (Exception ex)
            {
                // Every failure, including one from a nested resolution, is rewrapped with this
                // property's DisplayName. A failing function argument therefore produces a chain
                // of inner exceptions that names each level.
                msg = String.Format("Unable to get property {0}.", propDef.DisplayName); ;
                throw new VSFApplicationException(msg, ex);
            }

            return propValue;
        }

        /// <summary>
        /// Constants are matched by name, and the first match wins; its stored value is converted
        /// to the constant's declared type, whose name is resolved with Type.GetType.
        /// </summary>
        private object GetConstantValue(PropertyDef propDef)
        {
            foreach (ImportConstant ic in _importDef.ImportConstants)
            {
                if (propDef.ConstantProp == ic.Name)
                {
                    return ConvertType(ic.Value, System.Type.GetType(ic.Type));
                }
            }
            throw new VSFApplicationException("Constant not found");
        }

        /// <summary>
        /// Finds the first function with the given name and resolves each argument definition
        /// through GetPropertyValue. Each argument is converted to its declared type, the method is
        /// invoked as static with a null target, and the return value is converted to the
        /// function's declared type.
        /// </summary>
        private object GetFunctionValue(string functionProp)
        {
            foreach (ImportFunction fd in _importDef.ImportFunctions)
            {
                if (functionProp == fd.Name)
                {
                    Object[] args = new Object[fd.ImportFunctionArgList.Length];
                    for (int x = 0; x < fd.ImportFunctionArgList.Length; x++)
                    {
                        object argData = GetPropertyValue(fd.ImportFunctionArgList[x]);
                        args[x] = ConvertType(argData, System.Type.GetType(fd.ImportFunctionArgList[x].Type));
                    }
                    // An exception thrown inside the invoked method arrives wrapped in a
                    // TargetInvocationException, which GetPropertyValue then wraps again.
                    object returnValue = fd.Method.Invoke(null, args);
                    return ConvertType(returnValue, System.Type.GetType(fd.Type));
                }
            }
            throw new VSFApplicationException(string.Format("Function <{0}> not found", functionProp));
        }

        /// <summary>
        /// Returns null for an unknown name, and GetPropertyValue then fails as soon as it uses the
        /// result.
        /// </summary>
        private ImportRegEx GetRegExByName(string regExName)
        {
            foreach (ImportRegEx rx in _importDef.ImportRegEx)
            {
                if (rx.Name == regExName)
                {
                    return rx;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for an unknown target, and the group lookup in GetPropertyValue then fails
        /// and is wrapped there.
        /// </summary>
        private ImportRegExTarget GetRegExTargetByName(ImportRegEx regEx, string targetName)
        {
            foreach (ImportRegExTarget target in regEx.TargetList)
            {
                if (target.Name == targetName)
                {
                    return target;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the current row's value for a named import column from the property list; it only
        /// reflects the row once ImportRow has called ProcessRow for it.
        /// </summary>
        private object GetImportPropertyValue(string importPropName)
        {
            Object propValue = _propList.GetPropertyValue(importPropName);
            return propValue;
        }

        /// <summary>
        /// Maps values that StrUtil.Compare matches with "y" or "t" to the string "true";
        /// everything else, including null, gives "false".
        /// </summary>
        private object ConvertBooleanToBit(object propValue)
        {
            Object convValue = "false";

            if (propValue != null)
            {
                if (StrUtil.Compare(propValue.ToString(), "y") ||
                    StrUtil.Compare(propValue.ToString(), "t"))
                {
                    convValue = "true";
                }
            }
            return convValue;
        }

        /// <summary>
        /// Only a match with "y" gives "1"; "t", null and any other text give "0", which differs
        /// from ConvertBooleanToBit.
        /// </summary>
        private object ConvertBooleanToSalesTaxId(object propValue)
        {
            Object convValue = "0";
            if (propValue != null)
            {
                if (StrUtil.Compare(propValue.ToString(), "y"))
                {
                    convValue = "1";
                }
            }
            return convValue;
        }

        /// <summary>
        /// Counts the definition's files that exist on disk, whatever their import target, and
        /// returns true when at least one exists. A definition that cannot be read is logged and
        /// reported as false instead of thrown.
        /// </summary>
        public bool IsImportFileAvailable(string importFileDefName)
        {
            // load the import configuration
            int availCount = 0;
            try
            {
                // The definition is cached on first read, so a different name passed on a later
                // call is not read.
                if (_importDef == null)
                {
                    _importDef = ImportDefinition.ReadImportDefinition(importFileDefName);
                }
                foreach (ImportFile importFile in _importDef.ImportFiles)
                {
                    if (importFile != null)
                    {
                        if (System.IO.File.Exists(importFile.Name))
                        {
                            availCount++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = String.Format("Unable to open Import file definition file {0}.",
                    importFileDefName);
                Logger.LogException(LogCategory.Import, ex, msg);
                return false;
            }
            if (availCount > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the whole import: each file whose target is Local is imported and then handled by
        /// its MoveSuccess or MoveFailure setting. An error in one file is reported through
        /// AddStatusMsg and the log, and processing goes on with the next file; only failures
        /// before the file loop reach the outer catch.
        /// </summary>
        public void Execute(string importFileDefName,
            AddStatusMsg AddStatusMsg, RowCompleted RowCompleted)
        {
            string msg;

            try
            {
                // load the import configuration
                if (_importDef == null)
                {
                    _importDef = ImportDefinition.ReadImportDefinition(
                        importFileDefName);
                }

                // A new property list is built on every call from the definition's columns.
                _propList = new ImportPropertyList(_importDef.ImportColumns);

                // for each of the files get the file header list and record count
                foreach (ImportFile importFile in _importDef.ImportFiles)
                {
                    bool importedFile = false;

                    // process file
                    try
                    {
                        // The continue skips the rest of the loop body, including the move block
                        // below, so files with other targets are neither imported nor moved nor
                        // deleted.
                        if (importFile.Target != ImportTargetType.Local)
                        {
                            continue;
                        }


                        msg = String.Format("Begin importing file {0}", importFile.Name);
                        AddStatusMsg(msg, null);
                        Logger.LogNotice(LogCategory.Import, msg);

                        int created = 0;
                        int updated = 0;

                        // ImportText reports row failures by returning false, while a thrown
                        // exception lands in the catch below; both routes lead to the failure
                        // handling of the file.
                        switch (importFile.FileType)
                        {
                            case ImportFileType.Text:

                                importedFile = ImportText(importFile, RowCompleted, out created, out updated);
                                break;

                            case ImportFileType.Xml:

                                importedFile = ImportXml(importFile, RowCompleted, out created, out updated);
                                break;

                            default:
                                msg = String.Format("Import failed.  Invalid file type {0}", importFile.FileType);
                                throw new VSFApplicationException(msg);

                        }
                        // For text files these counts leave out rows that failed.
                        msg = String.Format("{0} - {1} Created, {2} Updated",
                            importFile.Name, created, updated);
                        AddStatusMsg(msg, null);
                        Logger.LogNotice(LogCategory.Import, msg);
                    }
                    catch (Exception ex)
                    {
                        msg = String.Format("Import failed for file {0}.", importFile.Name);
                        Logger.LogException(LogCategory.Import, ex,msg);
                        AddStatusMsg(msg, ex);
                        importedFile = false;
                    }
                    // Copy file to the success or failure folder
                    try
                    {
                        // A null setting leaves the file untouched, "." also leaves it in place,
                        // "Delete" removes it, and any other value is used as a destination
                        // folder.
                        if (importedFile)
                        {
                            // Move file to the success folder
                            if (importFile.MoveSuccess != null)
                            {
                                if (importFile.MoveSuccess == ".")
                                {
                                    // do nothing.  File stays in inbox folder
                                }
                                else if (importFile.MoveSuccess == "Delete")
                                {
                                    Logger.LogTrace(LogCategory.Import, "LocalDataImportProcess.Execute", "Deleting file {0} on success.", importFile.Name);
                                    System.IO.File.Delete(importFile.Name);
                                }
                                else
                                {
                                    // The moved name keeps the base name and extension and inserts
                                    // a timestamp between them in the pattern
                                    // yyyy-MM-dd@HH-mm-ss-ffff; any folder part of the source path
                                    // is dropped. For example, inbox\items.csv moved to done
                                    // becomes done\items.<timestamp>.csv.
                                    string newFileName = string.Concat(System.IO.Path.GetFileNameWithoutExtension(importFile.Name)
                                    , "."
                                    , DateTime.Now.ToString("yyyy-MM-dd@HH-mm-ss-ffff")
                                    , System.IO.Path.GetExtension(importFile.Name));

                                    string newFileToSave = System.IO.Path.Combine(importFile.MoveSuccess, newFileName);
                                    Logger.LogTrace(LogCategory.Import, "LocalDataImportProcess.Execute", "Moving file {0} to {1} on success.", importFile.Name, newFileToSave);
                                    System.IO.File.Move(importFile.Name, System.IO.Path.Combine(importFile.MoveSuccess,
                                        newFileName));
                                }
                            }
                        }
                        else
                        {
                            // Move file to the failure folder
                            if (importFile.MoveFailure != null)
                            {
                                if (importFile.MoveFailure == ".")
                                {
                                    // do nothing.  File stays in inbox folder
                                }
                                else if (importFile.MoveFailure == "Delete")
                                {
                                    Logger.LogTrace(LogCategory.Import, "LocalDataImportProcess.Execute", "Deleting file {0} on failure.", importFile.Name);
                                    System.IO.File.Delete(importFile.Name);
                                }
                                else
                                {
                                    // Uses the same naming as the success branch, placed under the
                                    // MoveFailure folder.
                                    string newFileName = string.Concat(System.IO.Path.GetFileNameWithoutExtension(importFile.Name)
                                    , "."
                                    , DateTime.Now.ToString("yyyy-MM-dd@HH-mm-ss-ffff")
                                    , System.IO.Path.GetExtension(importFile.Name));

                                    string newFileToSave = System.IO.Path.Combine(importFile.MoveFailure, newFileName);
                                    Logger.LogTrace(LogCategory.Import, "LocalDataImportProcess.Execute", "Moving file {0} to {1} on failure.", importFile.Name, newFileToSave);
                                    System.IO.File.Move(importFile.Name, newFileToSave);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors while moving or deleting are only reported through AddStatusMsg;
                        // unlike the import catch above, they are not logged.
                        msg = String.Format("Import failed for file {0}.", importFile.Name);
                        AddStatusMsg(msg, ex);
                        importedFile = false;
                    }
                }

            }
            catch (Exception ex)
            {
                msg = String.Format("Unable to read import definition file {0}",
                    importFileDefName);
                Logger.LogException(LogCategory.Import, ex, msg);
                AddStatusMsg(msg, ex);
            }
        }

        /*
        ********************************************************
        * Text File Processing
        ********************************************************
        */
        protected bool ImportText(ImportFile importFile, RowCompleted RowCompleted,
            out int created, out int updated)
        {
            // Reads the file one field set at a time. The first line may be a header that remaps
            // column positions, and every other set is imported by ImportRow in its own
            // transaction. A failing row is logged, reported through RowCompleted(false) and marks
            // the file unsuccessful, but the rows after it are still processed and its counts are
            // not added.
            created = 0;
            updated = 0;
            bool success = true;

            Logger.LogTrace(LogCategory.Import, "ImportText", "Importing file {0}.", importFile.Name);
            using (System.IO.StreamReader reader = new System.IO.StreamReader(importFile.Name))
            {
                int lineNumber = 0;
                ArrayList rgFields = null;
                // lineNumber counts physical lines, including skipped empty lines and extra lines
                // used by multi-line quoted fields, so error messages point at the position in the
                // file.
                while ((rgFields = ReadNextFieldSet(importFile.Delimiter, reader, ref lineNumber)) != null)
                {
                    // If header then save the header names
                    if (lineNumber == 1 && importFile.HeaderRowExists)
                    {
                        // The header test uses the physical line number, so a header is only
                        // recognized when it is the first line of the file. When HeaderRowExists
                        // is set but UseHeaderRow is not, the header line is skipped without being
                        // read.
                        Logger.LogTrace(LogCategory.Import, "ImportText", "Header row exists.");
                        if (importFile.UseHeaderRow)
                        {
                            Logger.LogTrace(LogCategory.Import, "ImportText", "Using header row.");
                            try
                            {
                                // Header matching compares exact strings after AddSingleField has
                                // trimmed them, and a match stores the field index as the column
                                // position. Columns without a Header keep their configured
                                // position.
                                foreach (ImportColumn importColumn in _importDef.ImportColumns)
                                {
                                    Logger.LogTrace(LogCategory.Import, "ImportText", "Updating column property {0} from header row.", importColumn.Name);
                                    if (importColumn.Header != null)
                                    {
                                        // a column this file's header lacks has no value in this file
                                        importColumn.Position = -1;
                                    }
                                    for (int x = 0; x < rgFields.Count; x++)
                                    {
                                        if (importColumn.Header == (string)rgFields[x])
                                        {
                                            Logger.LogTrace(LogCategory.Import, "ImportText", "Found header column {0} in position {1}", importColumn.Header, x);
                                            importColumn.Position = x;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                string msg = string.Format("Unable to update headers.");
                                throw new VSFApplicationException(msg, ex);
                            }
                        }
                    }
                    else if (rgFields.Count == 0)
                    {
                        // Skip empty rows
                        continue;
                    }
                    else
                    {
                        try
                        {
                            // Process Row
                            int rowCreated, rowUpdated;
                            // Each row runs in its own DataAccess scope, and Complete is reached
                            // only when ImportRow returns without throwing, so a row that fails
                            // partway does not mark its scope complete.
                            using (DataAccess da = new DataAccess(DbTransactionScope.Required))
                            {
                                ImportRow(importFile, rgFields, out rowCreated, out rowUpdated);
                                da.Complete();
                             }

                            created += rowCreated;
                            updated += rowUpdated;

                            RowCompleted(true);
                        }
                        catch (Exception exImportRow)
                        {
                            string msg = string.Format("Unable to import line {0} from file {1}.",
                                lineNumber, importFile.Name);
                            Logger.LogException(LogCategory.Import, exImportRow, msg);
                            RowCompleted(false);
                            success = false;
                        }
                    }
                }
            }
            return success;
        }

        /*
        ********************************************************
        * Xml File Processing
        ********************************************************
        */
        protected bool ImportXml(ImportFile fileDef, RowCompleted RowCompleted,
            out int created, out int updated)
        {

            // Imports a serialized stream of entities. The file's single listed entity selects a
            // DTO map, the DTO deserializes objects one at a time, and each object is matched to a
            // local entity and saved. Unlike text import there is no per-item catch, so the first
            // failure throws to Execute and the whole file is handled as failed.
            string importFile = fileDef.Name;
            bool success = true;
            bool encrypted = false;

            // An exact ".e" extension, compared with case sensitivity, marks the file as
            // encrypted, and that flag is passed twice to the ProtocolStream constructor.
            if (System.IO.Path.GetExtension(importFile) == ".e")
            {
                encrypted = true;
            }

            // Use the entity list mapped to this file and derive the name of the
            // entity.  It is assumed that we will only create a single entity from 
            // the xml file we are parsing.  The actual entity that gets created comes
            // from the dto-entity-map.
            ImportEntities entities = _importDef.GetImportEntitiesByName(fileDef.EntityListName);
            // Exactly one entity must be listed; a null list, an empty list or more than one
            // entity is rejected before the file is opened.
            if (entities.EntityList == null || entities.EntityList.Length != 1)
            {
                string msg = String.Format("File {0} has an invalid entity list name {1}.",
                    fileDef.Name, fileDef.EntityListName);
                throw new VSFApplicationException(msg);
            }
            string entityName = entities.EntityList[0].Name;
            Logger.LogTrace(LogCategory.Import, "ImportXml", "Importing entity {0}.", entityName);

            DTOEntityMap dtoMap = DTOEntityMap.FindDTOMapByName(entityName);
            if (dtoMap == null)
            {
                string msg = String.Format("Entity {0} not available for import in file {1}",
                    entityName, importFile);
                throw new VSFApplicationException(msg);
            }

            Logger.LogTrace(LogCategory.Import, "ImportXml", "Creating DTO for {0}.", dtoMap.DtoType);
            DTO dto =  DTO.Factory(dtoMap.DtoType, DTOPurpose.Payload);
            int createdCount = 0;
            int updatedCount = 0;

            Logger.LogTrace(LogCategory.Import, "ImportXml", "Importing file {0}.", fileDef.Name);
            using (System.IO.Stream streamIn = new IO.ProtocolStream(
                IO.ProtocolStreamDirection.Read, fileDef.Name, false, encrypted, encrypted))
            {
                dto.BeginDeserialization(streamIn, TimeSpan.Zero);
                Entity readEntity;
                while (true)
                {
                    bool loadedEntity = false;
                    readEntity = (Entity)dto.DeserializeNextObject();
                    // A null object marks the end of the stream.
                    if (readEntity == null)
                    {
                        break;
                    }
                    Entity localEntity;
                    // The static LoadEntity(Entity) overload tries only the first id that is set
                    // on the read entity. When a local entity is found, DataSyncCopyTo runs from
                    // it onto the read entity before the read entity is saved, and the item counts
                    // as updated.
                    localEntity = LoadEntity(readEntity);
                    if (localEntity != null)
                    {
                        localEntity.DataSyncCopyTo(readEntity);
                        loadedEntity = true;
                    }
                    readEntity.EntityMapper.Save(readEntity);
                    if (loadedEntity)
                    {
                        updatedCount += 1;
                    }
                    else
                    {
                        createdCount += 1;
                    }

                    // RowCompleted is only reported with true here, because any failure ends the
                    // loop with an exception.
                    RowCompleted(true);
                }
                dto.EndDeserialization();
                created = createdCount;
                updated = updatedCount;
            }

            return success;
        }
        #region Import Processing

        /// <summary>
        /// Compares the current row's value for the constraint's import column with the
        /// constraint's own resolved value. Equals and NotEquals use object.Equals, so types must
        /// match: the string "5" does not equal the int 5. StartsWith and StartsWithout apply only
        /// to string column values; for any other type StartsWith is false and StartsWithout is
        /// true. An operator not listed leaves the result false.
        /// </summary>
        protected bool ConstraintMatched(ImportConstraint constraint)
        {
            object propData = GetImportPropertyValue(constraint.Property);
            object value = GetPropertyValue(constraint);
            bool matched = false;

            switch (constraint.ConstraintOp)
            {
                case ConstraintOp.Equals:
                    matched = propData.Equals(value);
                    break;
                case ConstraintOp.NotEquals:
                    matched = !propData.Equals(value);
                    break;
                case ConstraintOp.StartsWith:
                    if (propData.GetType() == typeof(String))
                    {
                        matched = propData.ToString().StartsWith(value.ToString());
                    }
                    else
                    {
                        matched = false;
                    }
                    break;
                case ConstraintOp.StartsWithout:
                    if (propData.GetType() == typeof(String))
                    {
                        matched = !(propData.ToString().StartsWith(value.ToString()));
                    }
                    else
                    {
                        matched = true;
                    }
                    break;
            }

            return matched;
        }
        /// <summary>
        /// Returns true as soon as any constraint matches, and ImportRow then skips the entity for
        /// this row; a null or empty list never filters.
        /// </summary>
        protected bool FilterEntity(List<ImportConstraint> constraints)
        {
            bool filtered = false;
            if (constraints != null)
            {
                foreach (ImportConstraint constraint in constraints)
                {
                    if (ConstraintMatched(constraint))
                    {
                        filtered = true;
                        break;
                    }
                }
            }
            return filtered;
        }

        /// <summary>
        /// Uses the same any-match rule as FilterEntity over an array; a true result makes
        /// ImportRow skip a single property map.
        /// </summary>
        protected bool ConstrainProperty(ImportConstraint[] constraints)
        {
            bool constrained = false;
            if (constraints != null)
            {
                foreach (ImportConstraint constraint in constraints)
                {
                    if (ConstraintMatched(constraint))
                    {
                        constrained = true;
                        break;
                    }
                }
            }
            return constrained;
        }

        /// <summary>
        /// Processes one text row against every entity in the file's entity list, in list order, so
        /// later entities can read earlier ones through PropSource.Entity. Each entity is either
        /// skipped (filtered, cache hit or not found) or loaded or created, then mapped and saved
        /// when allowed. created and updated count only this row's entities.
        /// </summary>
        protected void ImportRow(ImportFile importFile, ArrayList rgFields, out int created, out int updated)
        {
            created = 0;
            updated = 0;
            Entity entity;

            // For each field save it by name for later reference.
            _propList.ProcessRow(rgFields);

            foreach (ImportEntity importEntity in 
                _importDef.GetImportEntitiesByName(importFile.EntityListName).EntityList)
            {

                // Check if this entity is filtered
                if (FilterEntity(importEntity.ImportConstraints))
                {
                    continue;
                }

                // A leftover entity under this name comes from an earlier row. With Cache set and
                // the row's keys still matching, it is reused as it is: nothing is reloaded,
                // mapped, saved or counted for this entity.
                entity = GetLoadedEntity(importEntity.Name);
                if (entity != null)
                {
                    if (importEntity.Cache && CompareLoadedEntity(importEntity, entity))
                    {
                        // Return the cached instance
                        continue;
                    }
                    // Finishes the status hold-back from a previous row: if that row downgraded
                    // this order, the held status is restored and the order is saved again before
                    // it is dropped from the loaded list. This only happens when a later row
                    // reaches the same entity name, and the held status is cleared once restored.
                    if (entity.GetType() == typeof(SalesOrder))
                    {
                        SalesOrder so = entity as SalesOrder;
                        if (_savedOrderStatus.HasValue && _savedOrderStatus.Value != so.PaymentStatus)
                        {
                            so.PaymentStatus = _savedOrderStatus.Value;
                            _savedOrderStatus = null;
                            so.LoadAssociations();
                            so.EntityMapper.Save(so);
                        }
                    }
                    // Removing before loading keeps one entry per name, because LoadEntity adds a
                    // new one.
                    RemoveLoadedEntity(importEntity.Name);
                }

                bool newEntity;
                entity = LoadEntity(importEntity, out newEntity);
                // Null means either the factory does not know the type, or no key found a match
                // and NotFound is not Insert.
                if (entity == null)
                {
                    if (importEntity.ImportLookupKeys.NotFound == NotFoundAction.Fail)
                    {
                        string msg = string.Format("Unable to load entity {0}.", importEntity.Name);
                        throw new VSFApplicationException(msg);
                    }
                    else
                    {
                        continue;
                    }
                }

                // Existing entities are changed only when UpdateAllowed is set; otherwise they are
                // loaded and registered but left unchanged and unsaved.
                if (newEntity || importEntity.UpdateAllowed)
                {
                    // Resolve Property Maps
                    foreach (PropertyMap propertyMap in importEntity.PropertyMaps)
                    {
                        // The two tests together pick maps by state: a new entity uses only maps
                        // with OnNew, and an existing one uses only maps with OnUpdate.
                        if (!newEntity || propertyMap.OnNew)
                        {
                            if (newEntity || propertyMap.OnUpdate)
                            {
                                // Check Filter Function
                                if (!String.IsNullOrEmpty(propertyMap.FilterFunction)
                                    && (bool)GetFunctionValue(propertyMap.FilterFunction))
                                {
                                    // The filter function's result is cast to bool, so it must
                                    // return one; true skips this map.
                                    continue;
                                }

                                // Any matching constraint skips the map and leaves the property
                                // unchanged.
                                if (!ConstrainProperty(propertyMap.Constraints))
                                {
                                    if (propertyMap.NestedProperty != null)
                                    {
                                        // Nested maps write into a sub-entity held in Property:
                                        // the resolved value goes into NestedProperty and the
                                        // sub-entity is assigned back to the parent.
                                        Entity nested = (Entity)entity.GetPropertyValue(propertyMap.Property);
                                        if (nested == null)
                                        {
                                            // creation of nested entities is considered bad form because
                                            // to successfully save the data, you need to follow the special
                                            // save pattern for the sub entity.
                                            nested = BusinessRegistry.Factory.CreateEntity(entity.GetPropertyType(propertyMap.Property));
                                            if (nested == null)
                                            {
                                                string msg = string.Format("Unable to create entity property.  '{0}' entity type note found", propertyMap.Property);
                                                throw new VSFApplicationException(msg);
                                            }
                                        }
                                        nested.SetPropertyValue(propertyMap.NestedProperty, GetPropertyValue(propertyMap));
                                        entity.SetPropertyValue(propertyMap.Property, nested);
                                    }
                                    else
                                    {
                                        object propValue = GetPropertyValue(propertyMap);

                                        // Apply operation
                                        switch (propertyMap.Operation)
                                        {
                                            // Increment adds the imported value to the current one
                                            // and Decrement subtracts it; for example, current 10
                                            // with imported 3 gives 13 or 7. A null current value
                                            // counts as 0 under Convert.ToDecimal, and the result
                                            // is converted back to the property's type. Any other
                                            // Operation text assigns the imported value directly.
                                            case "Increment":
                                                {
                                                    decimal tmpValue = Convert.ToDecimal(propValue);
                                                    tmpValue = tmpValue + Convert.ToDecimal(entity.GetPropertyValue(propertyMap.Property));
                                                    propValue = ConvertType(tmpValue, entity.GetPropertyType(propertyMap.Property));
                                                    break;
                                                }

                                            case "Decrement":
                                                {
                                                    decimal tmpValue = Convert.ToDecimal(entity.GetPropertyValue(propertyMap.Property));
                                                    tmpValue = tmpValue - Convert.ToDecimal(propValue);
                                                    propValue = ConvertType(tmpValue, entity.GetPropertyType(propertyMap.Property));
                                                    break;
                                                }
                                        }
                                        entity.SetPropertyValue(propertyMap.Property, propValue);
                                    }
                                }

                            }
                        }
                    }

                    // ListOps
                    foreach (ImportListOp listOp in importEntity.ListOps)
                    {
                        // Each list operation replaces the list's contents: the list is cleared
                        // and then filled with the entities found by each AddEntity's lookup keys.
                        // These list entities are not registered in the loaded list.
                        IList listProperty = entity.GetPropertyValue(listOp.Property) as IList;
                        // Call Clear to remove default items that are added in constructor
                        // This may be specific to SalesOrder Entity
                        listProperty.Clear();
                        foreach (ImportAddEntity addListEntity in listOp.AddEntities)
                        {
                            bool newItem = false;
                            Entity listEntity = LoadEntity(addListEntity.DisplayName, addListEntity.Type,
                                addListEntity.ImportLookupKeys, out newItem);
                            // We do not expect new list items to be created ..
                            if (listEntity != null)
                            {
                                listProperty.Add(listEntity);
                            }
                            else if (addListEntity.ImportLookupKeys.NotFound == NotFoundAction.Fail)
                            {
                                throw new VSFApplicationException(string.Format("Unable to find AddEntity {0} target.", addListEntity.DisplayName));
                            }
                        }
                    }

                    // HACK:  disable a complete order prior to saving the price flow data, then resave the order, but
                    // save the completed value to the end.
                    if (entity.GetType() == typeof(SalesOrder))
                    {
                        // A Delivery or Closed order is saved as Approved for now, and its real
                        // status is kept in _savedOrderStatus until a later row reaching this
                        // order name restores and resaves it. Only one held status exists at a
                        // time, so holding back a second order overwrites the first.
                        SalesOrder so = entity as SalesOrder;
                        if (so.PaymentStatus == PaymentStatus.Delivery ||
                            so.PaymentStatus == PaymentStatus.Closed)
                        {
                            _savedOrderStatus = so.PaymentStatus;
                            so.PaymentStatus = PaymentStatus.Approved;
                        }
                    }

                    // SAVE Entity
                    if (String.IsNullOrEmpty(importEntity.SaveFunction))
                    {
                        entity.EntityMapper.Save(entity);
                    }
                    else
                    {
                        ExecuteSaveFunction(importEntity.SaveFunction, entity);
                    }
                }

                // Counting does not depend on what was written: a new entity counts as created, an
                // existing one counts as updated only when UpdateAllowed is set, and an existing
                // entity without UpdateAllowed is not counted.
                if (newEntity)
                {
                    created += 1;
                }
                else if (importEntity.UpdateAllowed)
                {
                    updated += 1;
                }
            }
        }

        /// <summary>
        /// Invokes the first save function with a matching name as a static method, with the entity
        /// as its only argument; an unknown name throws.
        /// </summary>
        private void ExecuteSaveFunction(string functionName, Entity entity)
        {
            foreach (ImportSaveFunction fd in  _importDef.ImportSaveFunctions)
            {
                if (functionName == fd.Name)
                {
                    Object[] args = new Object[] { entity };
                    fd.Method.Invoke(null, args);
                    return;
                }
            }
            throw new VSFApplicationException(string.Format("Save Function <{0}> not found", functionName));
        }

        /// <summary>
        /// Registers a found or newly created entity under importEntity.Name, the key that
        /// PropSource.Entity and the cache check use; DisplayName is only passed on for messages.
        /// </summary>
        protected Entity LoadEntity(ImportEntity importEntity, out bool newEntity)
        {
            Entity entity =  LoadEntity(importEntity.DisplayName, importEntity.Type, importEntity.ImportLookupKeys, out newEntity);
            if (entity != null)
            {
                AddLoadedEntity(importEntity.Name, entity);
            }
            return entity;
        }

        /// <summary>
        /// Tries each configured key in a fixed order (primary, global, domain, remote, external,
        /// then key set); the first key that loads an entity wins, and a key that fails falls
        /// through to the next. If none succeeds, NotFound decides between a fresh unsaved entity
        /// with newEntity true and null. name is only used in an error message.
        /// </summary>
        protected Entity LoadEntity(string name, string entityType, 
            LookupKeys keys, out bool newEntity)
        {
            newEntity = false;

            // This instance is the target of the direct loads; for the key set it only supplies
            // the mapper used to search.
            Entity entity = BusinessRegistry.Factory.CreateEntity(entityType);
            if (entity == null)
            {
                return null;
            }

            // -Search order for locating an entity.
            //	Primary Key
            if (keys.PrimaryKey != null)
            {
                // The primary key value must be convertible to Int32.
                int keyValue = Convert.ToInt32(GetPropertyValue(keys.PrimaryKey));
                if (entity.EntityMapper.Load(entity, keyValue))
                {
                    return entity;
                }
            }
            // Global (Legacy)
            if (keys.GlobalKey != null)
            {
                BusinessString globalId = new BusinessString(Convert.ToString(GetPropertyValue(keys.GlobalKey)));
                if (entity.LoadByGlobalId(globalId))
                {
                    return entity;
                }
            }
            // Domain Key
            if (keys.DomainKey != null)
            {
                if (entity.EntityMapper.LoadByDomainId(entity, GetPropertyValue(keys.DomainKey)))
                {
                    return entity;
                }
            }
            // Remote Id
            if (keys.RemoteKey != null)
            {
                // A remote key value that is not a BusinessId becomes null through the as cast
                // before LoadByGarlavexId is called.
                BusinessId remoteId = GetPropertyValue(keys.RemoteKey) as BusinessId;
                if (entity.LoadByGarlavexId(remoteId))
                {
                    return entity;
                }
            }
            // External
            if (keys.ExternalKey != null)
            {
                if (entity.EntityMapper.LoadByExternalId(entity, keys.ExternalKey.Property,
                    GetPropertyValue(keys.ExternalKey).ToString()))
                {
                    return entity;
                }
            }
            // KeySet
            if (keys.KeySet != null && keys.KeySet.ImportKeys.Length > 0)
            {
                // The first key narrows by a mapper search, and each further key removes items
                // whose property is not Equal to that key's value. The loop runs backward so
                // RemoveAt does not shift items not yet checked. Example: keys StoreId 4 and Sku
                // "A1", with three items found for StoreId 4 and one of them having Sku "A1",
                // leave that single item, which is returned.
                object val = GetPropertyValue(keys.KeySet.ImportKeys[0]);
                ArrayList found = entity.EntityMapper.Search(keys.KeySet.ImportKeys[0].Property, val);
                for (int x = 1; x < keys.KeySet.ImportKeys.Length; x++)
                {
                    if (found.Count == 0)
                    {
                        break;
                    }
                    object keyVal = GetPropertyValue(keys.KeySet.ImportKeys[x]);
                    for (int y = found.Count - 1; y >= 0; y--)
                    {
                        Entity item = (Entity)found[y];
                        object itemVal = item.GetPropertyValue(keys.KeySet.ImportKeys[x].Property);
                        if (!itemVal.Equals(keyVal))
                        {
                            found.RemoveAt(y);
                        }
                    }
                }
                // Zero matches fall through to the NotFound handling; more than one match returns
                // the first only under UseFirst and throws otherwise.
                if (found.Count == 1)
                {
                    entity = (Entity)found[0];
                    return entity;
                }
                else if (found.Count > 1)
                {
                    if (keys.MultipleRows == MultipleRowAction.UseFirst)
                    {
                        entity = (Entity)found[0];
                        return entity;
                    }
                    else
                    {
                        string msg = string.Format("Keyset did not resolve entity {0} to a single item", name);
                        throw new VSFApplicationException(msg);
                    }
                }
            }

            // A new instance is created from the factory instead of returning the one the lookups
            // ran against.
            if (keys.NotFound == NotFoundAction.Insert)
            {
                newEntity = true;
                entity = BusinessRegistry.Factory.CreateEntity(entityType);
                return entity;
            }

            return null;
        }
        /// <summary>
        /// Checks whether a cached entity matches the current row, using only the first configured
        /// key among global, domain, remote, external and key set. The primary key is not
        /// considered, and with no usable key the result is false, so such entities are never
        /// reused from the cache. For a key set every key must be Equal.
        /// </summary>
        protected bool CompareLoadedEntity(ImportEntity importEntity, Entity entity)
        {
            if (importEntity.ImportLookupKeys.GlobalKey != null)
            {
                BusinessString searchGlobalId = new BusinessString(Convert.ToString(GetPropertyValue(importEntity.ImportLookupKeys.GlobalKey)));
                return (entity.GlobalId == searchGlobalId);
            }
            // Domain Key
            if (importEntity.ImportLookupKeys.DomainKey != null)
            {
                BusinessString searchKey = new BusinessString(GetPropertyValue(importEntity.ImportLookupKeys.DomainKey).ToString());
                return entity.DomainId.Equals(searchKey);
            }
            // Remote Id
            if (importEntity.ImportLookupKeys.RemoteKey != null)
            {
                BusinessId remoteId = GetPropertyValue(importEntity.ImportLookupKeys.RemoteKey) as BusinessId;
                return entity.GarlavexId == remoteId;
            }
            // External
            if (importEntity.ImportLookupKeys.ExternalKey != null)
            {
                // The external key compares the entity's property value with the row value turned
                // into a string, using Equals.
                string value = GetPropertyValue(importEntity.ImportLookupKeys.ExternalKey).ToString();
                return entity.GetPropertyValue(
                    importEntity.ImportLookupKeys.ExternalKey.Property).Equals(value);
            }
            // KeySet
            if (importEntity.ImportLookupKeys.KeySet != null && 
                importEntity.ImportLookupKeys.KeySet.ImportKeys.Length > 0)
            {
                for (int x = 0; x < importEntity.ImportLookupKeys.KeySet.ImportKeys.Length; x++)
                {
                    object itemVal = entity.GetPropertyValue(
                        importEntity.ImportLookupKeys.KeySet.ImportKeys[x].Property);
                    object keyVal = GetPropertyValue(
                        importEntity.ImportLookupKeys.KeySet.ImportKeys[x]);
                    if (!keyVal.Equals(itemVal))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;

        }
        #endregion


        #region Read Next Field Set
        /// <summary>
        /// Returns the next non-empty line split into trimmed fields, or null at end of file. A
        /// field that opens with a double quote may hold delimiters, doubled quotes and line
        /// breaks, and may run over several physical lines read from the same reader. Example with
        /// commas: a, "b,""c""" ,d gives a, then b,"c", then d; text between the delimiter and the
        /// opening quote, and between the closing quote and the next delimiter, is dropped.
        /// </summary>
        protected static ArrayList ReadNextFieldSet(Delimiter delimiter, 
            System.IO.StreamReader reader, ref int lineNumber)
        {
            string line;                                   // one line of text from the file
            ArrayList fields = new ArrayList();    // list of words in one line of text

            // Read next non-empty line
            while ((line = reader.ReadLine()) != null)
            {
                lineNumber += 1;
                // Only zero-length lines are skipped; a line of spaces comes back as a set with
                // one empty field after trimming.
                if (line.Length > 0)
                {
                    break;
                }
            }
            if (line == null)
            {
                return null;
            }

            // declare local variables
            char deliterChr = ',';
            int ichLeft = 0;
            char chr;
            string word;
            int iLength;
            int ich2;
            string quoted;
            int iLength2;
            string last;

            // Delimiter values other than Comma and Tab keep the comma default.
            switch (delimiter)
            {
                case Delimiter.Comma:
                    deliterChr = ',';
                    break;
                case Delimiter.Tab:
                    deliterChr = (char)0x9;
                    break;
            }


            // Process fields in line (including split quoted strings)
            for (int i = 0; i < line.Length; i += 1)
            {
                chr = line[i];
                // Delimiter
                if (chr == deliterChr)
                {
                    word = null;
                    // Consecutive delimiters give iLength 0, so an empty field is added; for
                    // example, x,,y gives x, an empty field and y.
                    iLength = i - ichLeft;
                    if (iLength > 0)
                    {
                        word = line.Substring(ichLeft, iLength);
                    }
                    AddSingleField(fields, word);
                    ichLeft = i + 1;
                    continue;
                }
                // Quoted string (multi lines, commas, double quotes)
                if (chr == '"')
                {
                    // ParseQuotedString may replace line with a later physical line; ich2 then
                    // indexes into that line, and the search for the next delimiter continues
                    // there.
                    ParseQuotedString(reader, i, ref line, ref lineNumber, out ich2, out quoted);
                    AddSingleField(fields, quoted);
                    for (; ich2 < line.Length; ich2++)
                    {
                        if (line[ich2] == deliterChr)
                        {
                            break;
                        }
                    }
                    // After the loop's increment, scanning resumes just past the delimiter; if no
                    // delimiter was found, i is at the end of the line and the loop stops.
                    i = ich2;
                    ichLeft = i + 1;
                    continue;
                }
            }
            // The text after the last delimiter is always added, so a trailing delimiter gives a
            // final empty field and every returned set has at least one field.
            last = null;
            iLength2 = line.Length - ichLeft;
            if (iLength2 > 0)
            {
                last = line.Substring(ichLeft, iLength2);
            }
            AddSingleField(fields, last);

            return fields;
        }

        /// <summary>
        /// Collects a quoted value that starts at the opening quote at ich. A doubled quote stays
        /// doubled during the scan and is collapsed to one at the end, while a single quote, or a
        /// quote that is the last character of the line, closes the value. On return ich2 is one
        /// past the closing quote in the current line.
        /// </summary>
        private static void ParseQuotedString(System.IO.StreamReader reader, int ich, 
            ref string line, ref int lineNumber, out int ich2, out string quoted)
        {
            bool quotedEnd = false;
            StringBuilder sb = new StringBuilder();

            // skip left quote
            ich2 = 0;
            ich += 1;
            while (!quotedEnd && (line != null))
            {
                for (ich2 = ich; ich2 < line.Length; ich2++)
                {
                    char chr = line[ich2];
                    if (chr == '"')
                    {
                        // reach end of line or double quote?
                        if (ich2 == (line.Length - 1))
                        {
                            quotedEnd = true;
                            break;
                        }
                        // Stepping over the second quote of a pair keeps it from being taken as
                        // the closing quote.
                        if (line[ich2 + 1] == '"')
                        {
                            ich2 += 1;
                        }
                        else
                        {
                            quotedEnd = true;
                            break;
                        }
                    }
                }
                // Appends the scanned part, which is the rest of the line when the value is still
                // open.
                sb.Append(line.Substring(ich, ich2 - ich));
                if (!quotedEnd)
                {
                    // keep the line break inside the quoted value
                    sb.AppendLine();
                    // read next line and process string
                    line = reader.ReadLine();
                    lineNumber += 1;
                    ich = 0;
                }
            }
            // Reaching end of file with the value still open throws. The read happens outside the
            // per-row catch in ImportText, so this fails the whole file.
            if (!quotedEnd)
            {
                Logger.LogWarning(LogCategory.Import, "DataImport.ParseQuotedString",
                    "Quoted string did not end on line {0}", lineNumber);
                throw new VSFApplicationException("Close quote not found in import file");
            }

            // fix up the string and clean up double quotes
            quoted = sb.ToString();
            if (quoted != null)
            {
                // replace two consecutive double quotes with one double quote
                quoted = quoted.Replace("\"\"", "\"");
            }

            // advance past right quote
            ich2 += 1;
        }

        /// <summary>
        /// Null becomes an empty string and every field is trimmed, so quoted values also lose
        /// leading and trailing spaces.
        /// </summary>
        protected static void AddSingleField(ArrayList fields, string field)
        {
            string fld;

            fld = (field == null) ? "" : field;

            fields.Add(fld.Trim());
        }

        /// <summary>
        /// Matches an incoming deserialized entity to a local one by the first id that is set, in
        /// the order Garlavex id, domain id, global id. If that id loads nothing, the other ids are
        /// not tried and null is returned. A fresh factory instance of the same runtime type is the
        /// load target.
        /// </summary>
        private static Entity LoadEntity(Entity srcEntity)
        {
            // The incoming entity needs to get loaded or a new one created
            Entity entity = null;
            entity = BusinessRegistry.Factory.CreateEntity(srcEntity.GetType());
            if (srcEntity.GarlavexId != null)
            {
                if (entity.LoadByGarlavexId(srcEntity.GarlavexId))
                {
                    return entity;
                }
            }
            else if (srcEntity.DomainId != null)
            {
                if (entity.EntityMapper.LoadByDomainId(entity, srcEntity.DomainId))
                {
                    return entity;
                }
            }
            else if (srcEntity.GlobalId != null)
            {
                if (entity.LoadByGlobalId(srcEntity.GlobalId))
                {
                    return entity;
                }
            }
            return null;
        }
        #endregion 

        /// <summary>
        /// Converts a value to a target type. A BusinessType input is first unwrapped to its Value.
        /// A BusinessType target gets a new instance from its parameterless constructor, with Value
        /// set to the input converted to Value's type; enum targets parse the input, and other
        /// targets use Convert.ChangeType. A null input becomes 0 for decimal- or int-compatible
        /// value types and stays null otherwise. Example: "12" to Int32 gives 12, and null to
        /// Decimal gives 0.
        /// </summary>
        internal static object ConvertType(object input, Type targetType)
        {
            // Convert any business types to their underlying types
            if (input is BusinessType)
            {
                input = ((BusinessType)input).GetPropertyValue("Value");
            }
            // Convert to business type?
            if (targetType.IsSubclassOf(typeof(BusinessType)))
            {
                Type[] argTypes = new Type[0];
                ConstructorInfo ci = targetType.GetConstructor(argTypes);
                Object[] ctorArgs = new Object[0];
                BusinessType businessType = (BusinessType)ci.Invoke(ctorArgs);
                object convertedData = null;

                if (input != null)
                {
                    convertedData = Convert.ChangeType(input, businessType.GetPropertyType("Value"));
                }
                else
                {
                    // The decimal check comes first, so a Value type that accepts decimal gets
                    // 0.0M, and the int 0 is only tried when it does not.
                    if (businessType.GetPropertyType("Value").IsValueType &&
                        businessType.GetPropertyType("Value").IsAssignableFrom(typeof(System.Decimal)))
                    {
                        convertedData = Convert.ChangeType(0.0M, businessType.GetPropertyType("Value"));
                    }
                     else if (businessType.GetPropertyType("Value").IsValueType &&
                        businessType.GetPropertyType("Value").IsAssignableFrom(typeof(System.Int32)))
                    {
                        convertedData = Convert.ChangeType(0, businessType.GetPropertyType("Value"));
                    }
                }
                businessType.SetPropertyValue("Value", convertedData);

                return businessType;
            }
            else if (targetType.IsSubclassOf(typeof (Enum)))
            {
                // The input is cast to string, so it must be one, and Enum.Parse throws for text
                // it cannot parse.
                return Enum.Parse(targetType, (string)input);
            }
            else
            {
                object convertedData = null;
                if (input != null)
                {
                    convertedData = Convert.ChangeType(input, targetType);
                }
                else
                {
                    if (targetType.IsValueType &&
                       targetType.IsAssignableFrom(typeof(System.Decimal)))
                    {
                        convertedData = Convert.ChangeType(0.0M, targetType);
                    }
                    else if (targetType.IsValueType &&
                        targetType.IsAssignableFrom(typeof(System.Int32)))
                    {
                        convertedData = Convert.ChangeType(0, targetType);
                    }
                }
                return convertedData;
            }
        }
    }
}
