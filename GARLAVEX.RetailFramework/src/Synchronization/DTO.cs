/*
 * Converts business objects to XML and back using mapping attributes found on the concrete DTO
 * subclass. DTOXmlElementAttribute entries describe the element tree: the container, the object
 * elements and the child or collection properties. DTOPropertyMap entries map single properties,
 * ids and custom methods to elements, filtered by purpose and direction. Writing runs
 * BeginSerialization, then SerializeObject or SerializeCollection, then EndSerialization, all
 * sharing m_xmlWriter. Reading runs BeginDeserialization, then DeserializeNextObject until it
 * returns null, then EndDeserialization, sharing m_xmlReader and the _containerElement stack. Ids
 * are converted between local and remote values, TimeSync dates are shifted by _timeDifference,
 * and dependency failures are recorded on entities with SetSyncResult.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Logging;

#pragma warning disable 1591
#pragma warning disable 1570

namespace GARLAVEX.RetailFramework.Synchronization
{
    /// <summary>
    /// Base class for data transfer object (DTO) serialization.
    /// </summary>
    public partial class DTO : EntityMapper
    {
        protected string m_filename;
        /// <summary>
        /// Created by a BeginSerialization overload and closed by EndSerialization; every serialize
        /// call writes through it, so those calls must come between the two.
        /// </summary>
        protected XmlWriter m_xmlWriter;
        /// <summary>
        /// Assigned by BeginDeserialization, advanced by DeserializeNextObject and
        /// DeserializeObject, then closed and set to null by EndDeserialization.
        /// </summary>
        protected XmlTextReader m_xmlReader;

        /// <summary>
        /// Offset between this side's clock and the remote side's clock, used for TimeSync
        /// properties; TimeSpan.Zero turns every date adjustment off.
        /// </summary>
        protected TimeSpan _timeDifference;

        /// <summary>
        /// Element mappings of the concrete DTO type; the lookups below scan this array in order
        /// and take the first match.
        /// </summary>
        private DTOXmlElementAttribute[] _xmlElements;
        /// <summary>
        /// Property mappings of the concrete DTO type, filtered at use by purpose, by direction and
        /// by exact object type.
        /// </summary>
        private DTOPropertyMap[] m_xmlMap;
        /// <summary>
        /// Set when BeginSerialization opens a container element, so that EndSerialization knows it
        /// has one extra element to close.
        /// </summary>
        private Boolean _hasContainerElement;

        /// <summary>
        /// Stack of the element names open during deserialization, innermost first (AddFirst
        /// pushes, RemoveFirst pops); VerifyLineage matches mappings against it.
        /// </summary>
        private LinkedList<string> _containerElement;
        /// <summary>
        /// Flag value that decides which maps and elements take part in this instance's
        /// serialization and deserialization.
        /// </summary>
        private DTOPurpose _purpose;

        public event EventHandler<CheckProfileEventArgs> CheckProfileEvents;
        /// <summary>
        /// Handlers look up an entity by name and remote id and store it in the args' Entity;
        /// RequestEntity returns whatever value they leave there.
        /// </summary>
        public event EventHandler<RequestEntityEventArgs> RequestEnityEvents;

        public DTO(DTOPurpose purpose)
            : base(null)
        {
            // Uses the runtime type, so the mapping attributes come from the concrete subclass;
            // passing true also asks for attributes inherited from base classes.
            MemberInfo dtoInfo = this.GetType();

            _timeDifference = TimeSpan.Zero;
            _hasContainerElement = false;

            // Get XML data transfer object (DTO) mappings based on purpose
            object[] attributes = dtoInfo.GetCustomAttributes(typeof(DTOXmlElementAttribute), true);
            _xmlElements = attributes as DTOXmlElementAttribute[];

            attributes = dtoInfo.GetCustomAttributes(typeof(DTOPropertyMap), true);
            m_xmlMap = attributes as DTOPropertyMap[];

            // Starts empty, so CurrentContainerElement is null until BeginDeserialization or
            // DeserializeObject pushes a name.
            _containerElement = new LinkedList<string>();

            _purpose = purpose;
        }

        private bool CheckProfile(string entityName, SyncDirectionFlags flags)
        {
            // Copying the delegate to a local keeps the null check and the invocation on the same
            // set of subscribers.
            EventHandler<CheckProfileEventArgs> handler = CheckProfileEvents;
            CheckProfileEventArgs args = new CheckProfileEventArgs(entityName, flags);
            if (handler != null)
            {
                handler(this, args);
            }

            // Returns whatever Passed holds after the handlers run; with no subscriber, that is
            // the value the args were constructed with.
            return args.Passed;
        }

        /// <summary>
        /// Asks subscribers for an entity that already exists, by entity name and remote id;
        /// returns null when no handler is attached or none supplies one.
        /// </summary>
        protected Entity RequestEntity(string entityName, BusinessId garlavexId)
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.RequestEntity", "Requesting {0} - {1}", entityName, garlavexId);

            EventHandler<RequestEntityEventArgs> handler = RequestEnityEvents;
            RequestEntityEventArgs args = new RequestEntityEventArgs(entityName, garlavexId);
            if (handler != null)
            {
                handler(this, args);
            }

            if (args.Entity != null)
            {
                Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.RequestEntity", "Entity {0} found - Id ({1}), GarlavexId ({2}), GlobalId ({3})",
                    entityName, args.Entity.Id, args.Entity.GarlavexId, args.Entity.GlobalId);
            }
            else
            {
                Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.RequestEntity", "Entity {0} - GarlavexId ({1}) not found", entityName, garlavexId);
            }

            return args.Entity;
        }

        public override void PerformSelfTest(TextWriter writer)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override Entity EntityFactory()
        {
            return null;
        }

        /// <summary>
        /// Builds a DTO subclass through reflection, invoking a public or non-public constructor
        /// that takes a DTOPurpose; the constructor must be declared on dtoType itself.
        /// </summary>
        public static DTO Factory(Type dtoType, DTOPurpose purpose)
        {
            object[] args = { purpose };
            object obj = dtoType.InvokeMember(
                null,
                BindingFlags.CreateInstance |
                BindingFlags.Instance |
                BindingFlags.Public |
                BindingFlags.NonPublic |
                BindingFlags.DeclaredOnly,
                null, null, args);

            // A type that is not a DTO still gets constructed, but the caller receives null.
            return obj as DTO;
        }

        /// <summary>
        /// Common tail of both public overloads, run after m_xmlWriter exists: stores the time
        /// offset, writes the comments, then opens the container element.
        /// </summary>
        private void BeginSerialization(TimeSpan timeDifference, string[] comments)
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.BeginSerialization", "Entering");

            _timeDifference = timeDifference;

            // The comments are written before any element, so they come ahead of the container in
            // the output.
            if (comments != null)
            {
                // Write comments to output
                foreach (string comment in comments)
                {
                    m_xmlWriter.WriteComment(comment);
                }
            }

            // Write top-level XML element
            for (int i = 0; i < _xmlElements.Length; i++)
            {
                // The container is the first element mapping with neither a parent element nor a
                // child type; when there is none, objects are written at the top level and no
                // wrapper is closed later.
                if (_xmlElements[i].ParentElement == null && _xmlElements[i].ChildType == null)
                {
                    _hasContainerElement = true;
                    m_xmlWriter.WriteStartElement(_xmlElements[i].ElementName);
                    // Returns after the first match, so at most one container element is opened.
                    return;
                }
            }
        }

        /// <summary>
        /// Entry point for text output; the call order is BeginSerialization, any number of
        /// SerializeObject or SerializeCollection calls, then EndSerialization.
        /// </summary>
        public virtual void BeginSerialization(TextWriter writer, TimeSpan timeDifference, string[] comments)
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.BeginSerialization", "Entering - creating xml writer for text writer");
            XmlWriterSettings settings = CreateXMLSerializationSettings();
            m_xmlWriter = XmlWriter.Create(writer, settings);

            BeginSerialization(timeDifference, comments);
        }

        /// <summary>
        /// Same as the TextWriter overload but writes to a stream; both share the settings built
        /// below.
        /// </summary>
        public virtual void BeginSerialization(Stream writerStream, TimeSpan timeDifference, string[] comments)
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.BeginSerialization", "Entering - creating xml writer for stream");
            XmlWriterSettings settings = CreateXMLSerializationSettings();
            m_xmlWriter = XmlWriter.Create(writerStream, settings);

            BeginSerialization(timeDifference, comments);
        }

        /// <summary>
        /// Output is compact: no indentation, UTF-8 encoding and no XML declaration at the start.
        /// </summary>
        private static XmlWriterSettings CreateXMLSerializationSettings()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = false;
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = true;
            return settings;
        }

        /// <summary>
        /// A null collection writes nothing, and null items are skipped; each remaining entity is
        /// written as a sibling element.
        /// </summary>
        public virtual void SerializeCollection(EntityCollection collection)
        {
            if (collection != null)
            {
                Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.SerializeCollection", "Entering for {0} items", collection.Count);
                foreach (Entity entity in collection)
                {
                    if (entity != null)
                    {
                        Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.SerializeCollection", "Serialize Object {0} - Id ({1}), GarlavexId ({2}), GlobalId ({3})",
                            entity.EntityName, entity.Id, entity.GarlavexId, entity.GlobalId);
                        SerializeObject(entity);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one object as an element named by the element mapping whose ChildType equals the
        /// object's runtime type. The mapped property elements come first, then the child elements,
        /// each child through a recursive call.
        /// </summary>
        public virtual void SerializeObject(BusinessObject obj)
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.SerializeObject", "Entering {0}", obj.GetType().Name);

            if (obj is Entity)
            {
                Entity entity = (Entity)obj;
                Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.SerializeObject", "Serialize {0} - Id ({1}), GarlavexId ({2}), GlobalId ({3})",
                    entity.EntityName, entity.Id, entity.GarlavexId, entity.GlobalId);
            }

            // The object's start element is written lazily, on the first map or element that
            // passes the filters; an object that matches nothing produces no output at all.
            bool isEmptyObject = true;

            try
            {
                if (obj == null)
                {
                    throw new ArgumentNullException("obj");
                }

                object prop = null;
                Type objType = obj.GetType();
                // Exact type match only: a subclass of a mapped type does not find its parent's
                // mapping.
                DTOXmlElementAttribute parentElement = GetDTOElementMap(objType);

                // Verify XML mapping categories based on purpose
                foreach (DTOPropertyMap map in m_xmlMap)
                {
                    // Property maps need only one purpose bit in common: with _purpose holding
                    // bits A and B, a map marked only A still takes part.
                    if ((_purpose & map.Purpose) != 0)
                    {
                        // Skip any maps that are marked for deserialize only
                        DTOXmlMapAttribute dtoMap = map as DTOXmlMapAttribute;
                        // Maps that are not DTOXmlMapAttribute carry no direction and are always
                        // written; DTOXmlMapAttribute maps need the Serialize bit.
                        if (dtoMap == null || (dtoMap.Direction & DTODirection.Serialize) != 0)
                        {
                            // Opens the wrapper on the first map that passes, even when that map
                            // belongs to another object type.
                            if (isEmptyObject == true)
                            {
                                m_xmlWriter.WriteStartElement(parentElement.ElementName);
                                isEmptyObject = false;
                            }

                            // Every map of every type is scanned, but only maps declared for this
                            // exact runtime type produce elements.
                            if (objType == map.ObjectType)
                            {
                                if (map is PropertyIdMap)
                                {
                                    // The property specified is an Id property.  Map to a GlobalId
                                    PropertyIdMap idMap = (PropertyIdMap)map;
                                    prop = obj.GetPropertyValue(idMap.PropertyName);
                                    if (prop != null)
                                    {
                                        // The property must hold a boxed int; it is wrapped as a
                                        // local BusinessId and converted to the remote id, and the
                                        // text of that id is written.
                                        prop = idMap.ConvertToRemoteId(new BusinessId((int)prop));
                                        m_xmlWriter.WriteElementString(idMap.ElementName, prop.ToString());
                                    }
                                    else
                                    {
                                        // A null id property still emits its element, with empty
                                        // content.
                                        m_xmlWriter.WriteElementString(idMap.ElementName, "");
                                    }
                                }
                                else
                                {
                                    DTOXmlMapAttribute xmlMap = (DTOXmlMapAttribute)map;
                                    // A serialize method takes precedence over PropertyName; it is
                                    // called on this DTO with the object and the element name, and
                                    // its return value becomes the element text.
                                    if (!String.IsNullOrEmpty(xmlMap.SerializeMethod))
                                    {
                                        // Call specified method for additional processing
                                        try
                                        {
                                            object[] methodArgs = { obj, xmlMap.ElementName };
                                            // The lookup runs on this DTO's runtime type, so the
                                            // method can be public or non-public on the subclass.
                                            prop = GetType().InvokeMember(
                                                xmlMap.SerializeMethod,
                                                BindingFlags.InvokeMethod |
                                                BindingFlags.Instance |
                                                BindingFlags.Public |
                                                BindingFlags.NonPublic,
                                                null, this, methodArgs);
                                        }
                                        catch (TargetInvocationException ex)
                                        {
                                            // Unwraps the reflection wrapper so that the catch
                                            // below and the callers see the exception the method
                                            // actually threw.
                                            if (ex.InnerException != null)
                                                throw ex.InnerException;
                                            else
                                                throw;
                                        }
                                    }
                                    else if (xmlMap.PropertyName == null)
                                    {
                                        // A map with neither a method nor a property name still
                                        // writes its element, with no content.
                                        prop = null;
                                    }
                                    else
                                    {
                                        // Reads the value, following NestedObject when one is set,
                                        // and applies the TimeSync conversion.
                                        prop = GetPropValue(xmlMap, obj);
                                    }

                                    if (prop == null)
                                    {
                                        // Null values still produce the element, so the element
                                        // set written for a type does not depend on the data.
                                        m_xmlWriter.WriteElementString(xmlMap.ElementName, null);
                                    }
                                    else
                                    {
                                        m_xmlWriter.WriteElementString(xmlMap.ElementName, prop.ToString());
                                    }
                                }
                            }
                        }
                    }
                }

                // Call recursively for all child elements
                foreach (DTOXmlElementAttribute element in _xmlElements)
                {
                    // Unlike the property maps, element mappings need every bit of _purpose: with
                    // _purpose A|B, an element marked only A is skipped.
                    if ((element.Purpose & _purpose) == _purpose)
                    {
                        // Opens the wrapper here as well, so an object with no property maps still
                        // gets an element when any element mapping qualifies.
                        if (isEmptyObject == true)
                        {
                            m_xmlWriter.WriteStartElement(parentElement.ElementName);
                            isEmptyObject = false;
                        }
                        // Only the mappings whose parent is this object's element describe its
                        // children; the value is read from the property named by PropName.
                        if (element.ParentElement == parentElement.ElementName)
                        {
                            prop = obj.GetPropertyValue(element.PropName);
                            if (prop != null)
                            {
                                Type propType = prop.GetType();
                                // List-valued properties are written inside an element named by
                                // the mapping, with each non-null item serialized recursively
                                // under it.
                                IEnumerable propList = EntitySupport.GetEntitiesList(prop);
                                if (propList != null)
                                {
                                    m_xmlWriter.WriteStartElement(element.ElementName);
                                    foreach (BusinessObject propObj in propList)
                                    {
                                        if (propObj != null)
                                            SerializeObject(propObj);
                                    }
                                    m_xmlWriter.WriteEndElement();
                                }
                                else if (propType == typeof(ObjectCollection))
                                {
                                    // An exact ObjectCollection gets the same wrapper treatment,
                                    // iterating its Objects.
                                    m_xmlWriter.WriteStartElement(element.ElementName);
                                    foreach (BusinessObject propObj in ((ObjectCollection)prop).Objects)
                                    {
                                        if (propObj != null)
                                            SerializeObject(propObj);
                                    }
                                    m_xmlWriter.WriteEndElement();
                                }
                                else
                                {
                                    // Any other non-null value must be a BusinessObject; it is
                                    // written directly, with no extra wrapper element.
                                    SerializeObject((BusinessObject)prop);
                                }
                            }
                        }
                    }
                }

                // Closes the object's element only when something opened it, keeping the start and
                // end elements balanced.
                if (isEmptyObject == false)
                {
                    m_xmlWriter.WriteEndElement();
                }
            }
            catch (System.Exception ex)
            {
                // Every recursive level has its own catch, so an error deep in the tree is logged
                // once per level, each time with that level's entity name.
                string serializing = "Serializing unknown entity";
                if (obj != null)
                {
                    Entity entity = obj as Entity;
                    if (entity != null && entity.EntityName != null)
                    {
                        serializing = String.Format("Serializing entity {0}", entity.EntityName);
                    }
                }
                Logger.LogException(LogCategory.DTO, ex, serializing);

                // Rethrows with the original stack, so a failure aborts the whole serialization
                // call.
                throw;
            }
        }

        /// <summary>
        /// Finishes the output: closes the container when one was opened, adds a trailing comment,
        /// ends the document, then flushes and closes the writer.
        /// </summary>
        public virtual void EndSerialization()
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.EndSerialization", "Entering");

            if (_hasContainerElement)
            {
                m_xmlWriter.WriteEndElement();
            }

            m_xmlWriter.WriteComment("Copyright (c) 2007-2010 Contoso Software Ltd.  All Rights Reserved.");
            // WriteEndDocument also closes any elements still open.
            m_xmlWriter.WriteEndDocument();
            m_xmlWriter.Flush();
            // Closing leaves m_xmlWriter unusable; another serialization needs a new
            // BeginSerialization. With the settings above, the caller's stream or TextWriter is
            // not closed.
            m_xmlWriter.Close();
        }

        /// <summary>
        /// A results stream finishes the same way as a normal one.
        /// </summary>
        public virtual void EndResultsSerialization()
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.EndResultsSerialization", "Entering");
            EndSerialization();
        }

        /// <summary>
        /// Wraps the stream in an XmlTextReader and stores the time offset before the shared setup.
        /// </summary>
        public virtual void BeginDeserialization(Stream readerStream, TimeSpan timeDifference)
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.BeginSerialization", "Entering - Stream");
            _timeDifference = timeDifference;
            XmlTextReader txtReader = new XmlTextReader(readerStream);
            // With no resolver, no external references in the document are fetched while reading.
            txtReader.XmlResolver = null;
            BeginDeserialization(txtReader, timeDifference);
        }

        /// <summary>
        /// Same as the stream overload, for a TextReader.
        /// </summary>
        public virtual void BeginDeserialization(TextReader textReader, TimeSpan timeDifference)
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.BeginSerialization", "Entering - TextReader");
            _timeDifference = timeDifference;
            XmlTextReader txtReader = new XmlTextReader(textReader);
            txtReader.XmlResolver = null;
            BeginDeserialization(txtReader, timeDifference);
        }

        /// <summary>
        /// Shared setup. This overload does not store timeDifference itself; the stream and
        /// TextReader overloads set it before they call it.
        /// </summary>
        public virtual void BeginDeserialization(XmlTextReader reader, TimeSpan timeDifference)
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.BeginSerialization", "Entering - XmlReader");
            
            m_xmlReader = reader;
            // Skips any declaration, comments and whitespace so the reader rests on the root
            // element.
            m_xmlReader.MoveToContent();
            // Input with no content leaves the container stack empty; the next
            // DeserializeNextObject then sees EOF and returns null.
            if (m_xmlReader.EOF)
            {
                return;
            }

            // Empty file?
            if (m_xmlReader.IsEmptyElement)
            {
                // Skip empty element
                while (m_xmlReader.Read()) ;
                // Drains an empty root such as <Root/> so that DeserializeNextObject hits EOF and
                // returns null.
                return;
            }

            // Kick off first top-level xml element
            foreach (DTOXmlElementAttribute element in _xmlElements)
            {
                // Matches the root against the element mappings by name only; the first match
                // decides how reading proceeds.
                if (element.ElementName == m_xmlReader.Name)
                {
                    // A root mapped with a ChildType is itself an object, so the reader stays on
                    // it and the first DeserializeNextObject reads it.
                    if (element.ChildType != null)
                    {
                        // Pass through; First level DTO element is a Child Type handled by DeserializeNextObject()
                        break;
                    }
                    else
                    {
                        // First level container element
                        _containerElement.AddFirst(element.ElementName);
                        // A container root is pushed onto the stack and its start tag consumed, so
                        // later reads start at its first child.
                        m_xmlReader.ReadStartElement();
                        return;
                    }
                }
            }

            // Top-level XML tag document not found, treat as empty
        }

        /// <summary>
        /// Creates the target instance for a mapped ChildType; only EntityCollection, ArrayList and
        /// BusinessObject subclasses are accepted, and any other type throws.
        /// </summary>
        private object CreateObject(Type objectType)
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.CreateObject", "Entering - type {0}", objectType.Name);

            if (objectType == typeof(EntityCollection))
            {
                return new EntityCollection();
            }
            else if (objectType == typeof(ArrayList))
            {
                return new ArrayList();
            }
            else if (objectType.IsSubclassOf(typeof(BusinessObject)))
            {
                // BusinessObject subclasses are created through the EntityFactory overload that
                // takes a type.
                return EntityFactory(objectType);
            }
            else
            {
                throw new ApplicationException(String.Format("Cannot deserialize {0} entity.  '{1}' is an unsupportest object type",
                    GetType().Name, objectType.Name));
            }
        }

        /// <summary>
        /// Returns the next top-level object, or null when no more remain; unmapped elements are
        /// logged.
        /// </summary>
        public virtual object DeserializeNextObject()
        {
            return DeserializeNextObject(false);
        }

        /// <summary>
        /// Shared body for normal and results reading; fResultsOnly only suppresses the log of
        /// unmapped elements.
        /// </summary>
        private object DeserializeNextObject(bool fResultsOnly)
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.DeserializeNextObject", "Entering");

            // Skip to next element
            do
            {
            } while (m_xmlReader.NodeType != XmlNodeType.Element && m_xmlReader.Read());

            // Already examined first object in BeginDeserialization
            if (m_xmlReader.EOF || m_xmlReader.Name == CurrentContainerElement)
            {
                // Stops at the end of input, or when the next element has the same name as the
                // innermost open container.
                return null;
            }


            // Hook for subclasses, called once per candidate top-level object before it is read.
            OnBeforeDeserializeObject();

            // The starting depth is kept so that the catch below can realign the stack and the
            // reader after a failure.
            int currentNodeDepth = m_xmlReader.Depth;
            string next = m_xmlReader.Name;
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Debug, "DTO.DeserializeNextObject", "Next name {0} - depth {1}", next, currentNodeDepth);

            // Deserialize object now
            try
            {
                // A parent of null marks this as a top-level object, which is not attached to
                // anything.
                Object obj = DeserializeObject(CurrentContainerElement, null, fResultsOnly);
            
                // Moves past the object's end tag so the next call starts on what follows it.
                m_xmlReader.Read();


                if (obj != null)
                {
                    try
                    {
                        // A VSFApplicationException from the hook does not discard the object; it
                        // is returned with a Failure result and the exception message.
                        OnAfterDeserializeObject(obj);
                    }
                    catch (VSFApplicationException e)
                    {
                        ((Entity)obj).SetSyncResult(DataSyncResult.Failure, e.Message);
                    }
                }

                return obj;
            }
            catch (VSFApplicationException)
            {
                // Only a single object is being deserialized here.
                // When exceptions occur below the top most element in the DTO tree
                // they need to be adjusted so that the next normal call to DeserializeObject works correctly.  

                // Cleanup partial changes in container element list to match xml reader
                for (int i = 0; i < m_xmlReader.Depth - currentNodeDepth; i++)
                {
                    // An exception skips the pops in DeserializeObject, leaving one extra name per
                    // level the reader has descended. For example, an object starting at depth 1
                    // that fails with the reader at depth 3 pops 2 names.
                    _containerElement.RemoveFirst();
                }

                // Skip to the end of this single object 'branch'
                // If the current depth is lowered then this signals the start of a new object
                while (!m_xmlReader.EOF && m_xmlReader.Depth > currentNodeDepth)
                {
                    // Reads until the depth drops back to the object's own depth, so the next call
                    // resumes after the failed object. Only VSFApplicationException gets this
                    // realignment; other exceptions leave the stack and reader where they were.
                    m_xmlReader.Read();
                }
                
                throw;
            }
        }

        /// <summary>
        /// Innermost open element name, or null when nothing is open, for example when the root is
        /// itself an object.
        /// </summary>
        private string CurrentContainerElement
        {
            [DebuggerStepThrough]
            get 
            {
                if (_containerElement.Count == 0)
                {
                    return null;
                }
                return _containerElement.First.Value;
            }
        }

        /// <summary>
        /// Pass in the container element 
        /// </summary>
        /// <returns></returns>
        protected virtual Object DeserializeObject(string containerElement, object parent, bool fResultsOnly)
        {
            // Reads the element under the reader, creates its object from the element mapping and
            // attaches it to the parent. It then consumes the element's content up to its end tag:
            // mapped child elements through recursion, leaf text through the property maps. The
            // return is null for empty or unmapped elements.
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Verbose, "DTO.DeserializeObject", "Entering for {0}", containerElement);

            try
            {
                // An empty element such as <Item/> creates no object and pushes nothing.
                if (m_xmlReader.EOF || m_xmlReader.IsEmptyElement)
                {
                    return null;
                }

                // The lookup uses the current container and the full lineage, so the same element
                // name can map differently under different parents.
                DTOXmlElementAttribute map = GetDTOElementMap(CurrentContainerElement, m_xmlReader.Name);

                object obj = null;
                if (map != null && map.ChildType != null)
                {
                    // Create the object
                    obj = CreateObject(map.ChildType);

                    // Parent is known, assign property
                    if (parent is IList)
                    {
                        ((IList)parent).Add(obj);
                    }
                    else if (parent is EntityCollection)
                    {
                        // An EntityCollection parent accepts only Entity children; anything else
                        // throws.
                        if (!(obj is Entity))
                        {
                            throw new ApplicationException("Cannot add property to collection.  Property is not an entity");
                        }
                        ((EntityCollection)parent).Add(obj);
                    }
                    else if (parent is BusinessObject)
                    {
                        // For an object parent, the new child is stored in the property named by
                        // the mapping, with the TimeSync flag on.
                        SetPropValue((BusinessObject)parent, map.PropName, null, map.ElementName, obj, true);
                    }
                    else
                    {
                        // Top-level object, nothing to hook up
                    }
                }
                else
                {
                    // skip until end of object
                    string currentContainerElement = m_xmlReader.Name;
                    // Unmapped elements, and mapped elements without a ChildType, are skipped up
                    // to their matching end tag and return null, so the caller's loop continues
                    // with the next sibling.
                    while (m_xmlReader.Read())
                    {
                        // Pick up reader when bound for current object has been found
                        if (m_xmlReader.Name == currentContainerElement && m_xmlReader.NodeType == XmlNodeType.EndElement)
                        {
                            return null;
                        }
                    }
                }


                // Pushes this element while its children are read, so the child lookups and
                // VerifyLineage see it as the innermost container.
                _containerElement.AddFirst(m_xmlReader.Name);
                while (m_xmlReader.Read())
                {
                    // Children are consumed fully by recursion or ReadString, so the first end tag
                    // reached here is this element's own.
                    if (m_xmlReader.NodeType == XmlNodeType.EndElement)
                    {
                        break;
                    }

                    // Skip nested empty element
                    if (m_xmlReader.NodeType == XmlNodeType.Element
                        && !m_xmlReader.IsEmptyElement)
                    {
                        // A non-empty child element with an element mapping is a nested object or
                        // collection; anything else is treated as a leaf value.
                        DTOXmlElementAttribute nextMap = GetDTOElementMap(CurrentContainerElement,m_xmlReader.Name);
                        if (nextMap != null)
                        {
                            // Recursive call to deserialize child node
                            object nextObj = DeserializeObject(CurrentContainerElement,obj,fResultsOnly);

                            // Fail Child Object with Null ForeignKeyId
                            if (obj is Entity && nextObj != null)
                            {
                                if (nextObj is Entity)
                                {
                                    Entity chEntity = (Entity)nextObj;
                                    Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Debug, "DTO.DeserializeNextObject", "Found {0} at {1} - Id ({2}), GarlavexId ({3}), GlobalId ({4})",
                                        chEntity.EntityName, CurrentContainerElement, chEntity.Id, chEntity.GarlavexId, chEntity.GlobalId);
                                    // Any result other than None on a child counts as failed; only
                                    // children of strong associations pass that failure to the
                                    // parent.
                                    if (chEntity.SyncResult != DataSyncResult.None)
                                    {
                                        // The child element came back with a fail status
                                        if (nextMap.StrongAssociation)
                                        {
                                            // The message names the child entity and, when known,
                                            // its local id, and it becomes the parent's failure
                                            // reason.
                                            StringBuilder sb = new StringBuilder("Dependent entity not found: ");
                                            sb.Append(chEntity.EntityName);
                                            if (!BusinessType.IsNull(chEntity.GarlavexId))
                                            {
                                                sb.AppendFormat(" (GarlavexId = {0}", chEntity.GarlavexId);
                                            }

                                            // Fail the object containing the child
                                            ((Entity)obj).SetSyncResult(DataSyncResult.Failure, sb.ToString());
                                        }
                                        // else ignore failed results
                                    }
                                }
                                else if (nextObj is IEnumerable)
                                {
                                    // This currently flags containers that have any failed results and marks the 
                                    // parent object with failed sync
                                    Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Debug, "DTO.DeserializeNextObject", "Found {0} at {1}",
                                        nextObj.GetType().Name, CurrentContainerElement);

                                    // Groups do not take over failed results of their members
                                    if (((Entity)obj).GetType().BaseType.Name != "Group")
                                    {
                                        // For a collection, the first member with a non-None
                                        // result copies its result and reason to the parent.
                                        // Parents whose base type is named "Group" never take over
                                        // a member's result.
                                        foreach (Entity chEntity in (IEnumerable)nextObj)
                                        {
                                            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Debug, "DTO.DeserializeNextObject", "Found child {0} - Id ({1}), GarlavexId ({2}), GlobalId ({3})",
                                                chEntity.EntityName, chEntity.Id, chEntity.GarlavexId, chEntity.GlobalId);
                                            DataSyncResult syncResult;
                                            string syncReason;
                                            // CheckSyncResult also looks into nested enumerables,
                                            // so a failure deeper inside a member can be found.
                                            if (CheckSyncResult(chEntity, out syncResult, out syncReason))
                                            {
                                                ((Entity)obj).SetSyncResult(syncResult, syncReason);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Read and Deserialize the string value
                            string content = m_xmlReader.ReadString();

                            // Object has already been created at this point, so get Type explicitly
                            Type type = obj.GetType();
                            // For a text-only element, ReadString leaves the reader on its end
                            // tag, so Name still gives this element's name for the map lookup.
                            DTOPropertyMap xmlPropertyMap = GetDTOMapEntry(type, m_xmlReader.Name, DTODirection.Deserialize);
                            if (xmlPropertyMap is PropertyIdMap)
                            {
                                // Empty content leaves the id property unchanged.
                                if (!String.IsNullOrEmpty(content))
                                {
                                    // Convert global id to garlavex id
                                    BusinessId garlavexId = new BusinessId(0);
                                    PropertyIdMap id = (PropertyIdMap)xmlPropertyMap;
                                    // The content must parse as an int; other text throws a
                                    // FormatException, which propagates.
                                    int globalId = int.Parse(content);
                                    // 0 and -1 stand for no reference and skip conversion, so the
                                    // id stays BusinessId(0).
                                    if (globalId != 0 && globalId != -1)
                                    {
                                        garlavexId = id.ConvertToLocalId(new BusinessId(globalId));
                                        Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Debug, "DTO.DeserializeNextObject", "Convert to local id ({0}) -> ({1})", globalId, BusinessType.IsNull(garlavexId) ? "<null>" : garlavexId.ToString());
                                    }

                                    if (obj is Entity)
                                    {
                                        // When conversion finds no local id, asks RequestEntity
                                        // for an entity of the target type that has already been
                                        // deserialized, and uses its Id.
                                        if (BusinessType.IsNull(garlavexId) && globalId != 0 && globalId != -1)
                                        {
                                            // Check for already deserialized object of target entity type
                                            Entity deserializedObject = RequestEntity(id.ParentType.Name, new BusinessId(globalId));
                                            if (deserializedObject != null)
                                            {
                                                garlavexId = deserializedObject.Id;
                                            }
                                        }

                                        // A required reference that is still unresolved fails the
                                        // entity without setting the property; for example,
                                        // content 57 with no local match gives "Dependent entity
                                        // not found: <type> (<element>=57)". A non-Entity object
                                        // gets no id assigned at all.
                                        if (id.Required && BusinessType.IsNull(garlavexId) && globalId != 0)
                                        {
                                            ((Entity)obj).SetSyncResult(DataSyncResult.Failure,
                                                "Dependent entity not found: " + id.ObjectType.Name + " (" + id.ElementName + "=" + globalId + ")");
                                        }
                                        else
                                        {
                                            ((Entity)obj).SetPropertyValue(id.PropertyName, garlavexId);
                                        }
                                    }
                                }
                            }
                            else if (xmlPropertyMap is DTOXmlMapAttribute)
                            {
                                DTOXmlMapAttribute dtoMap = (DTOXmlMapAttribute)xmlPropertyMap;
                                if ((dtoMap.Direction & DTODirection.Deserialize) == DTODirection.Deserialize)
                                {
                                    if (!String.IsNullOrEmpty(dtoMap.DeserializeMethod))
                                    {
                                        try
                                        {
                                            // Call deserialize method
                                            object[] methodArgs = { obj, dtoMap, content };
                                            // The deserialize method is called with the object,
                                            // the map and the raw text; only public instance
                                            // methods are found here, while serialize methods may
                                            // also be non-public.
                                            GetType().InvokeMember(
                                                dtoMap.DeserializeMethod,
                                                BindingFlags.InvokeMethod |
                                                BindingFlags.Instance |
                                                BindingFlags.Public,
                                                null, this, methodArgs);
                                        }
                                        catch (TargetInvocationException ex)
                                        {
                                            if (ex.InnerException != null)
                                                throw ex.InnerException;
                                            else
                                                throw;
                                        }
                                    }
                                    else if (dtoMap.PropertyName != null && type == dtoMap.ObjectType)
                                    {
                                        // With no method, the raw string goes to the property,
                                        // optionally on a nested object, only when the map's
                                        // ObjectType equals the object's exact type.
                                        string propName = dtoMap.PropertyName;
                                        string nestedObj = dtoMap.NestedObject;

                                        // Object was already created.  Assign to target object
                                        SetPropValue((BusinessObject)obj, propName, nestedObj, dtoMap.ElementName, content, dtoMap.TimeSync);
                                    }
                                }
                            }
                            else if (!fResultsOnly)
                            {
                                // Elements with no map are logged with their name, the DTO type
                                // and the container, except when reading results.
                                string mapKey = (m_xmlReader.Name == null ? "{NullName}" : m_xmlReader.Name);
                                string containerKey = (CurrentContainerElement == null ? "[Top Level]" : CurrentContainerElement);
                                Logger.LogTrace(LogCategory.DTO, "DTO.DeserializeNextObject", "Element {0} not found in DTO map {1} at container level {2}!",
                                                mapKey,
                                                GetType().Name,
                                                containerKey);
                            }
                        }
                    }
                }

                // End Of Object, Remove From Source Element Stack
                _containerElement.RemoveFirst();

                // The pop above runs only on normal exit, which is why DeserializeNextObject
                // realigns the stack after an exception.
                return obj;
            }
            catch (Exception ex)
            {
                // Logs at every recursion level, then rethrows unchanged.
                Logger.LogException(LogCategory.DTO, ex, "Deserialize ({0})", (EntityType == null ? "Unknown" : EntityType.ToString()));
                throw;
            }
        }

        /// <summary>
        /// Searches depth-first for the first Entity whose SyncResult is not None and reports its
        /// result and reason. The outputs are reset on each call, so a false return leaves None and
        /// an empty reason.
        /// </summary>
        private bool CheckSyncResult(object checkObject, out DataSyncResult syncResult, out string syncReason)
        {
            syncResult = DataSyncResult.None;
            syncReason = "";
            if (checkObject is IEnumerable)
            {
                // Enumerables are searched item by item, including nested enumerables; the first
                // hit ends the search.
                foreach (object child in (IEnumerable)checkObject)
                {
                    if (CheckSyncResult(child, out syncResult, out syncReason))
                    {
                        return true;
                    }
                }
            }
            else if (checkObject is Entity)
            {
                syncResult = ((Entity)checkObject).SyncResult;
                syncReason = ((Entity)checkObject).SyncReason;
                if (syncResult != DataSyncResult.None)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Closes and drops the reader; because of the null check, a second call or a call without
        /// BeginDeserialization does nothing.
        /// </summary>
        public virtual void EndDeserialization()
        {
            Logger.LogTrace(LogCategory.DTO, LogTraceLevel.Debug, "DTO.EndDeserialization", "Entering");
            if (m_xmlReader != null)
            {
                m_xmlReader.Close();
                m_xmlReader = null;
            }
        }

        /// <summary>
        /// Empty by default; subclasses can prepare per-object state here.
        /// </summary>
        protected virtual void OnBeforeDeserializeObject()
        {
        }

        /// <summary>
        /// Empty by default; called only for non-null top-level objects after their whole subtree
        /// has been read.
        /// </summary>
        protected virtual void OnAfterDeserializeObject(object obj)
        {
        }

        /// <summary>
        /// Assigns a deserialized value, going through an optional nested object property, then
        /// shifts date properties to local time when timeSync is set and an offset exists.
        /// </summary>
        protected virtual void SetPropValue(BusinessObject obj, string propName, string nestedProp, string elementName, object propValue, bool timeSync)
        {
            try
            {
                Type objType = obj.GetType();
                BusinessObject nestedObj = obj;
                // With a nested property, the value goes onto that property's object instead of
                // obj.
                if (nestedProp != null)
                {
                    nestedObj = (BusinessObject)obj.GetPropertyValue(nestedProp);
                    if (nestedObj == null)
                    {
                        // Create the child if it doesn't already exist
                        Type nestedType = obj.GetPropertyType(nestedProp);
                        if (nestedType != null)
                        {
                            // Create nested property if it doesn't exist
                            Type[] types = new Type[0];
                            // A missing nested object is built with its parameterless constructor,
                            // given the value, and then assigned to obj, so the value is set
                            // before the object is attached.
                            ConstructorInfo constructor = nestedType.GetConstructor(types);
                            object[] emptyParams = new object[0];
                            nestedObj = (BusinessObject)constructor.Invoke(emptyParams);
                            nestedObj.SetPropertyValue(propName, propValue);
                            obj.SetPropertyValue(nestedProp, nestedObj);
                        }
                    }
                    else
                    {
                        nestedObj.SetPropertyValue(propName, propValue);
                    }
                }
                else if (nestedObj != null)
                {
                    // Without a nested property, the value is set on obj itself.
                    nestedObj.SetPropertyValue(propName, propValue);
                }

                // Runs after the assignment and reads the value back, so the shift applies to the
                // value as stored on the property.
                if (timeSync && nestedObj != null && _timeDifference != TimeSpan.Zero)
                {
                    objType = nestedObj.GetPropertyType(propName);
                    if (objType == typeof(BusinessDateTime) || objType == typeof(DateTime))
                    {
                        propValue = nestedObj.GetPropertyValue(propName);
                        if (propValue != null)
                        {
                            // The reverse of the central-time conversion in GetPropValue; a value
                            // read back as null is left alone.
                            propValue = Timeline.AdjustToLocalTime((DateTime)propValue, _timeDifference);
                            nestedObj.SetPropertyValue(propName, propValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the property name and object type, then rethrows so that
                // DeserializeObject's handler also sees the failure.
                Logger.LogError(LogCategory.ServiceBroker, "DTO.SetPropValue", "Error setting property {0} on object of type {1}.  Exception={2}", 
                    propName, obj.GetType().Name, ex.Message);

                throw;
            }
        }

        /// <summary>
        /// Reads the value for one map, optionally through a nested object, and shifts TimeSync
        /// dates to central time when an offset exists.
        /// </summary>
        protected virtual object GetPropValue(DTOXmlMapAttribute mapEntry, BusinessObject obj)
        {
            object prop = null;
            try
            {
                Type objType = obj.GetType();
                // The nested object is cast to Entity; when it is null, the value is null and the
                // element is written empty.
                if (mapEntry.NestedObject != null)
                {
                    Entity nestedObj = (Entity)obj.GetPropertyValue(mapEntry.NestedObject);
                    if (nestedObj == null)
                    {
                        // Nested object property is null - Log for now
                        string mapEntryPropName = (mapEntry.PropertyName == null ? "{NullPropName}" : mapEntry.PropertyName);
                        Logger.LogTrace(LogCategory.DTO, "DTO.SerializeObject", "Nested Object '{0}' for Map Entry PropName='{1}' Type='{2}' is NULL!",
                                        mapEntry.NestedObject,
                                        mapEntryPropName,
                                        objType.Name);
                        prop = null;
                    }
                    else
                    {
                        prop = nestedObj.GetPropertyValue(mapEntry.PropertyName);
                    }
                }
                else
                {
                    prop = obj.GetPropertyValue(mapEntry.PropertyName);
                }

                // Only values whose runtime type is exactly DateTime are shifted here.
                if (prop != null
                    && prop.GetType() == typeof(DateTime)
                    && _timeDifference != TimeSpan.Zero
                    && mapEntry.TimeSync)
                {
                    prop = Timeline.AdjustToCentralTime((DateTime)prop, _timeDifference);
                }
            }
            catch (System.Exception e)
            {
                string prop2 = "";
                string elem = "";
                if (mapEntry != null)
                {
                    if (mapEntry.PropertyName != null)
                        prop2 = mapEntry.PropertyName;

                    if (mapEntry.ElementName != null)
                       elem = mapEntry.ElementName;
                }                    
                Logger.LogException(LogCategory.DTO, e, "GetProperty for DTOXmlMapAttribute (Property='{0}', Element='{1}')", prop2, elem);
                throw;
            }
            return prop;
        }

        /// <summary>
        /// Finds the parent mapping of an element: by ParentUniqueId when set, otherwise by
        /// ParentElement name, taking the first match.
        /// </summary>
        private DTOXmlElementAttribute GetDTOParentElement(DTOXmlElementAttribute child)
        {
            foreach (DTOXmlElementAttribute element in _xmlElements)
            {
                // UniqueId lets elements with the same name be told apart as parents.
                if (child.ParentUniqueId != null)
                {
                    if (element.UniqueId == child.ParentUniqueId)
                    {
                        return element;
                    }
                }
                else
                {
                    if (element.ElementName == child.ParentElement)
                    {
                        return element;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the element's parent chain alongside the container stack from innermost to
        /// outermost, requiring each parent name to equal its container. Example: stack [Lines,
        /// Order] matches an element whose parent is Lines and whose grandparent is Order.
        /// </summary>
        private bool VerifyLineage(DTOXmlElementAttribute element)
        {
            foreach (string container in _containerElement)
            {
                element = GetDTOParentElement(element);
                // A chain shorter than the stack fails; a longer one is accepted once the stack
                // runs out, and an empty stack always passes.
                if (element == null || element.ElementName != container)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// First element mapping with the given parent name and element name whose full lineage
        /// matches the container stack.
        /// </summary>
        private DTOXmlElementAttribute GetDTOElementMap(string parent, string xmlElementName)
        {
            for (int i = 0; i < _xmlElements.Length; i++)
            {
                if (_xmlElements[i].ParentElement == parent
                    && _xmlElements[i].ElementName == xmlElementName
                    && VerifyLineage(_xmlElements[i]))
                {
                    return _xmlElements[i];
                }
            }
            return null;
        }

        /// <summary>
        /// First element mapping whose ChildType is exactly childType, or null when there is none.
        /// </summary>
        private DTOXmlElementAttribute GetDTOElementMap(Type childType)
        {
            for (int i = 0; i < _xmlElements.Length; i++)
            {
                if (_xmlElements[i].ChildType == childType)
                {
                    return _xmlElements[i];
                }
            }

            return null;
        }

        /// <summary>
        /// First property map with an overlapping purpose, the same element name and the exact
        /// object type; DTOXmlMapAttribute maps must also share a bit with the requested direction.
        /// </summary>
        private DTOPropertyMap GetDTOMapEntry(Type objType, string xmlElementName, DTODirection direction)
        {
            for (int i = 0; i < m_xmlMap.Length; i++)
            {
                if ((_purpose & m_xmlMap[i].Purpose) != 0 && m_xmlMap[i].ElementName == xmlElementName
                    && objType == m_xmlMap[i].ObjectType)
                {
                    DTOXmlMapAttribute dtoMap = m_xmlMap[i] as DTOXmlMapAttribute;
                    if (dtoMap == null || (dtoMap.Direction & direction) != 0)
                    {
                        return m_xmlMap[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes four result elements (local id, remote id, status and reason) into the currently
        /// open element, only for entities whose SyncResult is not None.
        /// </summary>
        private void WriteResultsFileObject(BusinessObject obj)
        {
            try
            {
                Entity entity = obj as Entity;
                if (entity != null && entity.SyncResult != DataSyncResult.None)
                {
                    m_xmlWriter.WriteElementString("Id", entity.GarlavexId.ToString());
                    m_xmlWriter.WriteElementString("RemoteId", entity.GlobalId.ToString());
                    m_xmlWriter.WriteElementString("Status", entity.SyncResult.ToString());
                    m_xmlWriter.WriteElementString("Reason", entity.SyncReason);
                }
            }
            catch (System.Exception e)
            {
                Logger.LogException(LogCategory.DTO, e, "Exception writing results file");
                throw;
            }
        }

        /// <summary>
        /// Same as DeserializeNextObject, except that unmapped elements are not logged.
        /// </summary>
        public virtual object DeserializeNextResultsObject()
        {
            return DeserializeNextObject(true);
        }

        /// <summary>
        /// Parses text such as "A | B" by OR-ing the named members onto the value of the enum's
        /// None member. The enum needs a member named None and an int underlying type.
        /// </summary>
        protected static int ParseEnumFlagString(string input, Type enumType)
        {
            int flag = (int)Enum.Parse(enumType, "None");
            // Empty input yields one empty name, which Enum.Parse rejects with an
            // ArgumentException.
            string[] names = input.Split('|');
            foreach (string name in names)
            {
                // Names are trimmed, so spaces around the separators are allowed; an unknown name
                // throws.
                flag |= (int)Enum.Parse(enumType, name.Trim());
            }
            return flag;
        }

        /// <summary>
        /// Builds the text form of a flags value: every member except None whose bits are all set,
        /// joined with '|'.
        /// </summary>
        protected static string BuildEnumFlagString(Enum enumValue)
        {
            int flag = System.Convert.ToInt32(enumValue);
            string[] names = Enum.GetNames(enumValue.GetType());
            StringBuilder sb = new StringBuilder();
            foreach (string name in names)
            {
                if (name == "None")
                    continue;

                int enumInt = System.Convert.ToInt32(Enum.Parse(enumValue.GetType(), name));
                // Composite members are listed too: with A=1, B=2 and AB=3, the value 3 gives
                // "A|B|AB", while 0 gives an empty string.
                if ((flag & enumInt) == enumInt)
                {
                    sb.AppendFormat("{0}|", name);
                }
            }

            // Drops the trailing separator added after the last name.
            if (sb.Length > 0)
                sb.Length -= 1;

            return sb.ToString();
        }
    }
}
