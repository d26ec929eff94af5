namespace GARLAVEX.RetailFramework.DB
{
	using System;
	using System.Xml.Serialization;

	/// <summary>
	/// MapConfiguration as read from a map definition file.
	/// </summary>
	[XmlType("MapConfig")]
	[XmlRoot("MapConfig", Namespace = "http://www.evtsolutions.com/2005/1/EntityMap")]
	public class MapConfiguration
	{
		public const string XmlNamespace = "http://www.evtsolutions.com/2005/1/EntityMap";

		/// <summary>
		/// Array of EntityMapDefinition that comprises this definition
		/// </summary>
		[XmlArray("EntityMaps"), XmlArrayItem("EntityMap")]
		public EntityMapDefinition[] EntityMaps;

		/// <summary>
		/// Read a MapConfiguration from the specified path.
		/// </summary>
		/// <param name="path">Path to the definition file to read</param>
		/// <returns>A populated MapConfiguration from the specified path.</returns>
		public static MapConfiguration ReadMapConfiguration(string path)
		{
			if (path == null)
                throw new ArgumentNullException("path");
            
            if (path.Trim().Length == 0)
				throw new ArgumentException("Invalid path parameter");

			try
			{
				object deserializedObject = null;
				Serialization.Serialize.ReadFile(path, out deserializedObject, typeof(MapConfiguration));

				return deserializedObject as MapConfiguration;
			}
			catch (Exception ex)
			{
				Logging.Logger.LogError(Logging.LogCategory.DB, "MapConfiguration.ReadTableConfiguration", ex.Message);
				throw;
			}
		}
	}
}
