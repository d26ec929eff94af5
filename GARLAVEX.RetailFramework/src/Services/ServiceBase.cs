/*
 * Provides the shared plumbing that service classes use to talk to the central web service. It
 * converts between business objects and XML strings through a DTO, and builds site operations
 * stamped with the current broker credentials. It also runs three synchronous exchanges: export an
 * entity, delete one, or download one by its Enterprise id. Exports and deletes check both the
 * operation state and the Status element inside the returned payload, and raise a
 * VSFApplicationException on failure. Downloads hand back the operation id, which ProcessResults
 * later uses to report how the entity was applied.
 */
using System;
using System.IO;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;
using System.Xml;
using GARLAVEX.RetailFramework.Synchronization;
using System.Xml.XPath;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using GARLAVEX.RetailFramework.CentralWebService;
using System.Text.RegularExpressions;

namespace GARLAVEX.RetailFramework.Services
{
    /// <summary>
    /// Class containing base properties for service classes.
    /// </summary>
    public class ServiceBase
    {
        /// <summary>
        /// Credentials of the running site, loaded lazily on first use by CreateSiteOperation or
        /// ProcessResults and then reused for the life of this instance.
        /// </summary>
        protected VSFStatus _vsfStatus;

        /// <summary>
        /// Serialize business object into a string of XML.
        /// </summary>
        /// <param name="dto">DTO</param>
        /// <param name="obj">Business Object</param>
        /// <returns>XML as a string</returns>
        protected string SerializeObject(DTO dto, BusinessObject obj)
        {
            // The writer appends into this builder, so its content can still be read after the
            // using block disposes the writer.
            StringBuilder outXml = new StringBuilder();

            using (StringWriter sw = new StringWriter(outXml))
            {
                // Begin, serialize and end must run in this order on the same DTO, and
                // EndSerialization runs before ToString so all output of the end call is in the
                // returned string.
                dto.BeginSerialization(sw, TimeSpan.Zero, null);

                dto.SerializeObject(obj);

                dto.EndSerialization();
            }

            return outXml.ToString();
        }

        /// <summary>
        /// Serialize a collection of business objects to a string of XML.
        /// </summary>
        /// <param name="dto">DTO</param>
        /// <param name="list">List of Business Objects</param>
        /// <returns>XML as a string</returns>
        protected string SerializeList(DTO dto, ArrayList list)
        {
            StringBuilder outXml = new StringBuilder();

            using (StringWriter sw = new StringWriter(outXml))
            {
                dto.BeginSerialization(sw, TimeSpan.Zero, null);

                // Each item is cast to BusinessObject by the foreach, so any other element type
                // throws InvalidCastException. All objects are written between a single begin and
                // end call.
                foreach (BusinessObject obj in list)
                {
                    dto.SerializeObject(obj);
                }

                dto.EndSerialization();
            }

            return outXml.ToString();
        }

        /// <summary>
        /// Deserialize an XML string into a collection of business objects.
        /// </summary>
        /// <param name="dto">DTO</param>
        /// <param name="xml">XML as a string</param>
        /// <returns>List of Business Objects</returns>
        protected ArrayList DeserializeList(DTO dto, string xml)
        {
            ArrayList outList = new ArrayList(); 

            using (StringReader sr = new StringReader(xml))
            {
                dto.BeginDeserialization(sr, TimeSpan.Zero);

                // Objects are read until the DTO returns null, so the list keeps document order
                // and never holds a null entry.
                while (true)
                {
                    object o = dto.DeserializeNextObject();
                    if (o == null)
                        break;

                    outList.Add(o);
                }

                dto.EndDeserialization();
            }

            return outList;
        }   // end method

        /// <summary>
        /// Deserialize an XML string into a single Business Object.
        /// </summary>
        /// <param name="dto">DTO</param>
        /// <param name="xml">XML as a string</param>
        /// <returns>Business Object</returns>
        protected object DeserializeObject(DTO dto, string xml)
        {
            object outObj = null;

            using (StringReader sr = new StringReader(xml))
            {
                dto.BeginDeserialization(sr, TimeSpan.Zero);
                // Only the first object is read, and anything after it in the XML is ignored. Null
                // comes back when the DTO finds none.
                outObj = dto.DeserializeNextObject();
                dto.EndDeserialization();
            }

            return outObj;
        }   // end method

        /// <summary>
        /// Create a new operation to place on the Location Job Queue.
        /// </summary>
        /// <param name="operation">Operation name</param>
        /// <returns>New CSiteOpIn instance</returns>
        protected GARLAVEX.RetailFramework.CentralWebService.CSiteOpIn CreateSiteOperation(string operation)
        {
            if (_vsfStatus == null)
            {
                _vsfStatus = VSFStatus.GetCurrent();
            }

            // The operation carries the site's access key, broker id and broker key plus the
            // operation name. Callers fill Params and Payload afterwards.
            return new GARLAVEX.RetailFramework.CentralWebService.CSiteOpIn()
            {
                AccessKey = _vsfStatus.AccessKey,
                BrokerID = _vsfStatus.BrokerId,
                BrokerKey = _vsfStatus.BrokerKey,
                Operation = operation
            };
        }

        /// <summary>
        /// Sends a delete for one entity, serialized with a DeletedEntityDTO. Example: entityName
        /// "Customer" gives Params "/Entity:Customer /Format:DeletedIds /Action:Delete". It throws
        /// VSFApplicationException when Central returns null, when the operation state is not
        /// OperationPassed, or when the payload's Status text reports failure.
        /// </summary>
        protected void ExportDeletedEntity(Entity entity, string entityName)
        {
            // Create DTO (assume configuration is correct!)
            DTO dto = new DeletedEntityDTO(DTOPurpose.Payload);

            // Create a site operation with the "Import_Entity" operation
            GARLAVEX.RetailFramework.CentralWebService.CSiteOpIn _siteOp = CreateSiteOperation("Import_Entity");
            // The DTO writes DeletedEntity objects: any other entity goes as its ids.
            _siteOp.Payload = SerializeObject(dto, entity as DeletedEntity ?? DeletedEntity.CreateFromEntity(entity));

            _siteOp.Params = string.Format("/Entity:{0} /Format:DeletedIds /Action:Delete", entityName);

            // Process the Operation Synchronously
            Central _central = GlobalRegistry.GetCentralWebService();
            GARLAVEX.RetailFramework.CentralWebService.CSiteOpOut res = _central.ProcessOp(_siteOp);

            if (res == null)
            {
                throw new VSFApplicationException(
                    string.Format("Error processing synchronous operation (Operation={0}, Params={1}).  Central returned NULL",
                    _siteOp.Operation, _siteOp.Params));
            }

            if (res.m_Status == CTRLOpState.OperationPassed.ToString())
            {
                // An operation can pass while its payload still reports failure, so the first
                // Status element is pulled out by regex. When no Status element is present, the
                // default "General Failure" makes the call fail.
                Match failureMatch = System.Text.RegularExpressions.Regex.Match(res.Payload, "<Status>(?'Status'[^<]*)</Status>");
                string resultStatus = "General Failure";

                if (failureMatch.Success)
                {
                    resultStatus = failureMatch.Groups["Status"].Value;
                }

                // Only these three texts count as failure. Any other Status text, including an
                // empty element, is treated as success.
                if (resultStatus == "Failed" || resultStatus == "Rejected" || resultStatus == "General Failure")
                {
                    throw new VSFApplicationException(
                        string.Format("Error exporting entity {0}.  Status = {1}",
                        entity.GetType().Name, resultStatus));
                }
            }
            else
            {
                throw new VSFApplicationException(
                    string.Format("Error exporting entity {0}.  Operation failed with status {1}.",
                        entity.GetType().Name, res.m_Status));
            }
        }

        /// <summary>
        /// Export an Entity to Enterprise
        /// </summary>
        /// <param name="entity">The business entity to export to Enterprise</param>
        /// <param name="dto">A DTO to use to serialize the entity for the payload</param>
        /// <param name="entityName">The name of the entity as known by Enterprise</param>
        /// <param name="entityFormat">The format name as known by Enterprise to use in the DTO</param>
        /// <returns>The Enterprise Id returned from the export operation</returns>
        protected virtual BusinessId ExportEntity(Entity entity, DTO dto, string entityName, string entityFormat)
        {
            // Starts as BusinessId.Null and stays so when the reply carries no Id element.
            BusinessId returnGarlavexId = BusinessId.Null;

            // An entity never marked as updated is stamped with the current time before
            // serializing, so the serialized entity always has an Updated value.
            if (BusinessType.IsNull(entity.Updated))
                entity.Updated = BusinessDateTime.Now;

            string entityPayload = SerializeObject(dto, entity);

            // Create a site operation with the "Import_Entity" operation
            GARLAVEX.RetailFramework.CentralWebService.CSiteOpIn _siteOp = CreateSiteOperation("Import_Entity");
            _siteOp.Payload = entityPayload;

            _siteOp.Params = string.Format("/Entity:{0} /Format:{1} /Action:Update", entityName, entityFormat);

            // An entity without a GlobalId gets the AddRemoteID option appended, e.g.
            // "/Entity:Customer /Format:Customer /Action:Update /Options:AddRemoteID". One that
            // already has a GlobalId is sent without it.
            if (BusinessString.IsNullOrEmpty(entity.GlobalId))
                _siteOp.Params += " /Options:AddRemoteID";
                

            // The access and broker keys are written as literal asterisks. Only the broker id,
            // remote key, operation and params reach the trace log.
            Logger.LogTrace(LogCategory.Sync, "ExportEntity", "Request: Broker {0} ({1}, {2}, {3}), Operation = {4}, Params = {5}",
                _siteOp.BrokerID, "****", "****", _siteOp.RemoteKey, _siteOp.Operation, _siteOp.Params);

            Logger.LogTrace(LogCategory.Sync, "ExportEntity", "Request Payload: {0}", _siteOp.Payload);

            // Process the Operation Synchronously
            Central _central = GlobalRegistry.GetCentralWebService();
            GARLAVEX.RetailFramework.CentralWebService.CSiteOpOut res = _central.ProcessOp(_siteOp);

            if (res == null)
            {
                throw new VSFApplicationException(
                    string.Format("Error processing synchronous operation (Operation={0}, Params={1}).  Central returned NULL",
                    _siteOp.Operation, _siteOp.Params));
            }

            Logger.LogTrace(LogCategory.Sync, "ExportEntity", "Response: OpId {0} ({1}), Status = {2}, ResultCode = {3}, Params = {4}",
                res.OperationID, res.Operation, res.m_Status, res.ResultCode, res.Params);

            Logger.LogTrace(LogCategory.Sync, "ExportEntity", "Response Payload: {0}", res.Payload);

            if (res.m_Status == CTRLOpState.OperationPassed.ToString())
            {
                Match failureMatch = System.Text.RegularExpressions.Regex.Match(res.Payload, "<Status>(?'Status'[^<]*)</Status>");
                string resultStatus = "General Failure";

                if (failureMatch.Success)
                {
                    resultStatus = failureMatch.Groups["Status"].Value;
                }

                // Same failure rule as ExportDeletedEntity. Here the first Reason element is added
                // to the exception message, defaulting to "Unknown Failure" when absent.
                if (resultStatus == "Failed" || resultStatus == "Rejected" || resultStatus == "General Failure")
                {
                    string reasonStatus = "Unknown Failure";

                    Match reasonMatch = System.Text.RegularExpressions.Regex.Match(res.Payload, "<Reason>(?'Reason'[^<]*)</Reason>");

                    if (reasonMatch.Success)
                    {
                        reasonStatus = reasonMatch.Groups["Reason"].Value;
                    }

                    throw new VSFApplicationException(
                        string.Format("Error exporting entity {0}.  Status={1}, Reason={2}",
                        entity.GetType().Name, resultStatus, reasonStatus));
                }

                // The first Id element becomes the returned id, so a payload containing
                // <Id>42</Id> yields BusinessId 42, while non-numeric text makes int.Parse throw
                // FormatException. When no Id element is found, the entity's GarlavexId is still
                // overwritten, with BusinessId.Null.
                Match idMatch = System.Text.RegularExpressions.Regex.Match(res.Payload, "<Id>(?'Id'[^<]*)</Id>");

                if (idMatch.Success)
                {
                    returnGarlavexId = new BusinessId(int.Parse(idMatch.Groups["Id"].Value));
                }

                // Assign the GARLAVEX Id to the entity
                entity.GarlavexId = returnGarlavexId;
            }
            else
            {
                throw new VSFApplicationException(
                    string.Format("Error exporting entity {0}.  Operation failed with status: {1}.",
                        entity.GetType().Name, res.m_Status));
            }

            Logger.LogTrace(LogCategory.Sync, "ExportEntity", "Entity: {0}, Operation {1} completed successfully for garlavexId {2}",
                entity.GetType().Name, res.m_OperationID, returnGarlavexId);

            return returnGarlavexId;
        }

        /// <summary>
        /// Download an Entity from Enterprise
        /// </summary>
        /// <param name="garlavexId">The Enterprise Id of the entity to download</param>
        /// <param name="dto">A DTO to use to deserialize the entity for the payload</param>
        /// <param name="entityName">The name of the entity as known by Enterprise</param>
        /// <param name="entityFormat">The format name as known by Enterprise to use in the DTO</param>
        /// <returns>The unchanged entity from Enterprise or null</returns>
        protected virtual Entity RequestEntity(BusinessId garlavexId, DTO dto, string entityName, string entityFormat, out int operationId)
        {
            // Create a site operation with the "Export_Entity" operation
            GARLAVEX.RetailFramework.CentralWebService.CSiteOpIn _siteOp = CreateSiteOperation("Export_Entity");
            // Asks Central to look up one entity by key: the entity name and format, action
            // Lookup, and /KeyID: followed by garlavexId as text.
            _siteOp.Params = string.Format("/Entity:{0} /Format:{1} /Action:Lookup /KeyID:{2}",
                                          entityName, entityFormat, garlavexId);

            // Process the Operation Synchronously
            Central _central = GlobalRegistry.GetCentralWebService();
            GARLAVEX.RetailFramework.CentralWebService.CSiteOpOut res = _central.ProcessOp(_siteOp);

            if (res == null)
            {
                throw new VSFApplicationException(
                    string.Format("Error processing synchronous operation (Operation={0}, Params={1}).  Central returned NULL",
                    _siteOp.Operation, _siteOp.Params));
            }

            // The operation id is handed back before the status is checked, so the caller can
            // report results for this operation through ProcessResults. When Central returns null
            // the method throws before it is set.
            operationId = res.OperationID;

            if (res.m_Status == CTRLOpState.OperationPassed.ToString())
            {
                // The payload is re-encoded as UTF-8 bytes and read through an XmlTextReader,
                // unlike DeserializeObject, which reads from a StringReader.
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(res.m_Payload);

                using (MemoryStream reader = new MemoryStream(bytes))
                {
                    XmlTextReader sr = new XmlTextReader(reader);
                    // With no resolver, the reader does not fetch external resources referenced
                    // from the payload.
                    sr.XmlResolver = null;

                    dto.BeginDeserialization(sr, TimeSpan.Zero);

                    object o = dto.DeserializeNextObject();

                    dto.EndDeserialization();

                    // Only the first object is read. A result that is not an Entity comes back as
                    // null rather than throwing.
                    return o as Entity;
                }
            }
            else
            {
                throw new VSFApplicationException(
                    string.Format("Error importing entity {0} (GarlavexId = {2}).  Operation failed with status: {1}.",
                        entityName, res.m_Status, garlavexId));
            }
        }

        /// <summary>
        /// Send the results of an operation performed asynchronously to Enterprise
        /// </summary>
        /// <param name="operationId">The ID of the operation that Results are applicable</param>
        /// <param name="entity">The business entity to export</param>
        /// <param name="resultsDTO">A DTO to use to serialize the entity for the payload</param>
        /// <returns>The result code from the operation</returns>
        protected virtual CTRLResult ProcessResults(int operationId, Entity entity, DTO resultsDTO)
        {
            if (_vsfStatus == null)
            {
                _vsfStatus = VSFStatus.GetCurrent();
            }

            // Create a CResultInfo structure
            CResultInfo ri = new CResultInfo();
            // Reports how this site handled the entity for the given operation. The entity is
            // serialized with resultsDTO, and its SyncResult name and SyncReason go into the
            // result and comment fields.
            ri.OperationID = operationId;
            ri.BrokerID = _vsfStatus.BrokerId;
            ri.BrokerKey = _vsfStatus.BrokerKey;
            ri.AccessKey = _vsfStatus.AccessKey;
            ri.Payload = SerializeObject(resultsDTO, entity);
            ri.Result = entity.SyncResult.ToString();
            ri.Comment = entity.SyncReason;

            // Call Central.ProcessResults
            Central _central = GlobalRegistry.GetCentralWebService();
            CTRLResult res = _central.ProcessResults(ri);

            // A non-success code is only logged, never thrown, so the caller has to inspect the
            // returned CTRLResult.
            if (res != CTRLResult.Success)
            {
                string errorInfo = string.Format("Error processing synchronous operation results." +
                    "  Operation={0}, Entity={1}, Entity Id={2}, FormatRev={3}).  Central returned {4}",
                    ri.OperationID, entity.GetType().Name, entity.GarlavexId, GlobalRegistry.CentralProtocolVersion, res.ToString());

                Logger.LogError(LogCategory.Export, "ServiceBase.ProcessResults", errorInfo);
            }

            return res;
        }

        /// <summary>
        /// Get the string value of a specific xpath node.
        /// </summary>
        /// <param name="nav">XPathNavigator</param>
        /// <param name="xPath">XPath</param>
        /// <returns>The value of the given node.</returns>
        protected string GetNodeSingleValue(XPathNavigator nav, string xPath)
        {
            // Returns the string value of the first node the XPath selects, evaluated relative to
            // nav.
            XPathNodeIterator i = nav.Select(xPath);
            if (!i.MoveNext())
                return null;
            return i.Current.Value;
        }   // end method

    }   // end class
}   // end namespace
