using System;
using System.IO;
using System.Collections;
using System.Xml.Serialization;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.DB;
using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.Serialization;
using GARLAVEX.RetailFramework.Synchronization;


namespace GARLAVEX.RetailFramework.Services.Export
{
	/// <summary>
	/// LocalDataExport provides the functionality for the
	/// export definition data export feature.
	/// This class
	/// 1) reads the export definition file,
	/// 2) uses <see cref="DBEntityMapper"/> methods to read entity data from
	/// the database and
	/// 3) writes the data to file as delimited text or as serialized <see cref="DTO"/> xml.
	/// </summary>
	public class LocalDataExport
	{
		public LocalDataExport()
		{
		}

		//reads the export definition file to see what it is supposed to export and 
		//where it is supposed to export it to
		public void Execute(AddStatusMsg AddStatusMsg, RowCompleted RowCompleted)
		{
			string message;
			string dataFile = null;
			try
			{
				dataFile = Path.Combine(MachineConfig.Current.MachineConfigPath, MachineConfig.Current.ExportDataFile);
				
				//read the definition file
				ExportDefinition exportDef = ExportDefinition.ReadExportDefinition(dataFile);

				//foreach export map in the definition
				foreach(ExportMap exportMap in exportDef.ExportMaps)
				{
					int exportedEntityCount = 0;
					try
					{
						//build an array of types so we can use reflection to see
						//where the method with the appropriate signature
						//exists
						Type[] paramTypes = new Type[exportMap.Query.methodParams.Length];
						for(int i = 0; i < exportMap.Query.methodParams.Length; ++i)
						{
							paramTypes[i] = Type.GetType(exportMap.Query.methodParams[i].Type, true);
						}
						
						//obtain the entity mapper and the DB method call
						Entity entity = BusinessRegistry.Factory.CreateEntity(exportMap.EntityType);
						DBEntityMapper dbMapper = entity.EntityMapper;
						
						Type dbType = dbMapper.GetType();
						System.Reflection.MethodInfo mi = dbType.GetMethod(
							exportMap.Query.Method,
							paramTypes);

						//setup the params
						object[] paramValues = new object[exportMap.Query.methodParams.Length];
						for(int i = 0; i < exportMap.Query.methodParams.Length; ++i)
						{
							paramValues[i] = Convert.ChangeType(exportMap.Query.methodParams[i].Param, paramTypes[i]);
						}

						//retrieve all of the entities. The number of database types in VSF is limited and this
						//is a unique utility type activity that will not occur during regular POS operation/processing.
						object result = mi.Invoke(dbMapper, paramValues);
						ArrayList entityList = result as ArrayList;

						//loop if something was returned
						if(entityList != null && entityList.Count >0)
						{
							//generate file path if neccesary
							try
							{
								dataFile = exportMap.BaseFileName;
								if(dataFile == Path.GetFileName(dataFile))
								{
									dataFile = Path.Combine(Path.GetDirectoryName(exportDef.FileName), dataFile);
								}

								if(exportMap.UniqueFileNames)
								{
									dataFile = Path.Combine(Path.GetDirectoryName(dataFile),
										Path.GetFileNameWithoutExtension(dataFile) + DateTime.Now.ToString(".yyyy-MM-dd-HH-mm-ss-ffff")
										+ Path.GetExtension(dataFile));
								}

								if(!Directory.Exists(Path.GetDirectoryName(dataFile)))
								{
									Directory.CreateDirectory(Path.GetDirectoryName(dataFile));
								}
							}
							catch(Exception e)
							{
								message = string.Format("Unable to prepare file path.");
								throw new VSFApplicationException(message, e);
							}

							//ok, we have a list of entities, range is good, and path is good, so lets go!
							FileMode mode = exportMap.OverwriteExisting ? FileMode.Create : FileMode.CreateNew;
							using(FileStream fileStream = new FileStream(dataFile, mode, FileAccess.Write, FileShare.None))
							{
								using(StreamWriter writer = new StreamWriter(fileStream))
								{										
									switch(exportMap.FileType)
									{
										case ExportFileType.Text:
											ExportText(exportMap, entityList, writer, RowCompleted, out exportedEntityCount);
											break;

										case ExportFileType.Xml:
											ExportXml(exportMap, entityList, writer, RowCompleted, out exportedEntityCount);
											break;

										default:
											message = string.Format("Unable to export data for invalid file type {0}", exportMap.FileType);
											throw new VSFApplicationException(message);

									}
									writer.Close();
								}
								fileStream.Close();
							}
						} 

						//log the completion
						message = string.Format("Export map {0} - Exported {1} entities.", exportMap.Name, exportedEntityCount);
						AddStatusMsg(message, null);
						Logger.LogNotice(LogCategory.Export, message);
					}
					catch(Exception e)
					{
						message = string.Format("Export failed for export map {0}", exportMap.Name);
						Logger.LogException(LogCategory.Export, e, message); 
						AddStatusMsg(message, e);
					}
				}
			} 
			catch(Exception e)
			{
				message = string.Format("Unable to read definition file {0}", dataFile);
				Logger.LogException(LogCategory.Export, e, message);
				AddStatusMsg(message, e);
			} 
		}

		protected void ExportText(ExportMap exportMap, ArrayList entityList, StreamWriter writer, RowCompleted RowCompleted, out int exportedEntityCount)
		{
			exportedEntityCount = 0;
			foreach(Entity entity in entityList)
			{
				try
				{
					//write out the specified properties
					for(int i = 0; i < exportMap.ExportProperties.Length; ++i)
					{
						if(i > 0)
						{
							writer.Write(exportMap.Delimiter);
						}
						
						object exportValue = entity.GetPropertyValue(exportMap.ExportProperties[i].Name);
						if (exportValue is string && exportMap.QuotedStrings)
						{
							string s;
							s = string.Format("\"{0}\"",exportValue.ToString().Replace("\"","\"\""));
							writer.Write(s);
						}
						else
						{
							writer.Write(exportValue);
						}
					}
					writer.WriteLine();
					exportedEntityCount ++;
					RowCompleted(true); // true == success
				}
				catch(Exception e)
				{
					string message = string.Format("Unable to export entity {0} for map {1}.", exportedEntityCount, exportMap.Name);
					Logger.LogException(LogCategory.Export, e, message);
					RowCompleted(false);
				}
			}
		}

		protected void ExportXml(ExportMap exportMap, ArrayList entityList, StreamWriter writer, RowCompleted RowCompleted, out int exportedEntityCount)
		{
			exportedEntityCount = 0;

			DTOEntityMap dtoEntityMap = DTOEntityMap.FindDTOMapByName(exportMap.EntityType);
			DTO payload = DTO.Factory(dtoEntityMap.DtoType, DTOPurpose.Payload);
			try
			{
				payload.BeginSerialization(writer, TimeSpan.Zero, (string[])null);
				foreach(Entity entity in entityList)
				{
					try
					{
						payload.SerializeObject(entity);
						exportedEntityCount ++;
						RowCompleted(true); // true == success
					}
					catch(Exception e)
					{
						string message = string.Format("Unable to export entity {0} for map {1}.", exportedEntityCount, exportMap.Name);
						Logger.LogException(LogCategory.Export, e, message);
						RowCompleted(false);
					}
				}
			}
			finally
			{
				payload.EndSerialization();
			}
		}
	}
}
