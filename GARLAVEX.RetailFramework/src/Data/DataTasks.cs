using System;
using System.IO;
using System.Xml;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Data
{
    /// <summary>
    /// This class provides operations upon the data stream
    /// </summary>
    public static class DataTasks
    {
        #region Xml DTO Stream

        /// <summary>
        /// Converts an Xml (Data Transfer Object) stream into an EntityCollection
        /// </summary>
        /// <param name="reader">An Xml (Data Transfer Object) stream</param>
        /// <param name="dto">A DTO to use to deserialize the data</param>
        /// <returns>An EntityCollection containing the deserialized entities</returns>
        public static EntityCollection ReadEntitiesFromStream(XmlTextReader reader, ref DTO dto)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (dto == null)
            {
                throw new ArgumentNullException("dto");
            }
            EntityCollection entities = null;
            Entity entity = null;

            try
            {
                dto.BeginDeserialization(reader, TimeSpan.Zero);
                while ((entity = (Entity)dto.DeserializeNextObject()) != null)
                {
                    if (entities == null)
                    {
                        entities = new EntityCollection();
                    }
                    entities.Add(entity);
                }
                dto.EndDeserialization();
            }
            catch (Exception e)
            {
                entities = null;
                entity = null;
                Logger.LogError(LogCategory.Process, "DataTasks.ReadStreamEntities", e.Message);
                throw;
            }

            return entities;
        }

        /// <summary>
        /// Converts entities into an Xml (Data Transfer Object) stream
        /// </summary>
        /// <param name="stream">A Stream to write the serialized data to</param>
        /// <param name="objData">
        /// An business entity or collection of business entities to 
        /// pass on to the Data Synchronization MSMQ (Entity or EntityCollection accepted)
        /// </param>
        /// <param name="dto">A DTO to use to deserialize the data</param>
        /// <returns>
        /// True - if conversion was successful; otherwise false.
        /// </returns>
        public static bool WriteEntitiesToStream(object objData, Stream stream, ref DTO dto)
        {
            if (objData == null)
            {
                throw new ArgumentNullException("objData");
            }
            if (dto == null)
            {
                throw new ArgumentNullException("dto");
            }
            bool isSuccess = false;

            try
            {
                dto.BeginSerialization(stream, TimeSpan.Zero, null);
                if (objData != null)
                {
                    if (objData is EntityCollection)
                    {
                        EntityCollection briefcase = objData as EntityCollection;
                        if (briefcase != null)
                        {
                            dto.SerializeCollection(briefcase);
                        }
                    }
                    else if (objData is BusinessObject)
                    {
                        BusinessObject businessObject = objData as BusinessObject;
                        if (businessObject != null)
                        {
                            dto.SerializeObject(businessObject);
                        }
                    }
                }
                dto.EndSerialization();

                isSuccess = true;
            }
            catch (Exception e)
            {
                Logger.LogError(LogCategory.Data, "DataTasks.WriteStreamEntities", e.Message);
            }

            return isSuccess;
        }
        #endregion
    }
}
