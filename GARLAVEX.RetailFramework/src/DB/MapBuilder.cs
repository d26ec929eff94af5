namespace GARLAVEX.RetailFramework.DB
{
	using System;
	using System.Collections;

	/// <summary>
	/// Helper object used with SOR to build EntityMapDefinition objects.
	/// </summary>
	public class MapBuilder
	{
		/// <summary>
		/// Private Constructor for Helper Class.
		/// </summary>
		private MapBuilder()
		{
		}
		
		/// <summary>
		/// Helper method that finds an EntityMapDefinition
		/// in the passed ArrayList.
		/// </summary>
		/// <param name="dbMaps">ArrayList of EntityMapDefinition</param>
		/// <param name="mapName">Name of map to return</param>
		/// <returns>EntityMapDefinition or null if not found</returns>
		public static EntityMapDefinition FindMap(ArrayList dbMaps, string mapName)
		{
			EntityMapDefinition foundEMD = null;
			if(dbMaps != null && dbMaps.Count > 0)
			{
				foreach(EntityMapDefinition map in dbMaps)
				{
					if(map != null && map.Name == mapName)
					{
						foundEMD = map;
						break;
					}
				}
			}

			return foundEMD;
		}		

		/// <summary>
		/// Helper method that finds a FieldPropertyMap in passed EntityMapDefinition
		/// </summary>
		/// <param name="emd">EntityMapDefinition to search</param>
		/// <param name="property">Property or Field name to return</param>
		/// <returns>FieldPropertyMap or null if not found.</returns>
        public static FieldPropertyMap FindFieldPropertyMap(EntityMapDefinition emd, string property)
        {
            if (emd == null)
                throw new ArgumentNullException("emd");
            if (String.IsNullOrEmpty(property))
                throw new ArgumentNullException("property");

            FieldPropertyMap foundFPM = null;
            foreach(FieldPropertyMap fpm in emd.Properties)
            {
                if (fpm.Property == property)
                {
                    foundFPM = fpm;
                    break;
                }
            }

            return foundFPM;
        }

		/// <summary>
		/// Builds new ArrayList of EntityMapDefinition based off passed
		/// parameters.
		/// </summary>
		/// <param name="dbMaps">Referenced ArrayList to return</param>
		/// <param name="mapConfiguration">MapConfiguration read from file</param>
		public static void BuildMaps(ref ArrayList dbMaps, MapConfiguration mapConfiguration)
		{
			BuildMaps(ref dbMaps, mapConfiguration, false);
		}
		
		/// <summary>
		/// Builds new ArrayList of EntityMapDefinition based off passed
		/// parameters.  Optional parameter to merge maps that are passed
		/// to this method rather than initially created.
		/// </summary>
		/// <param name="dbMaps">Referenced ArrayList to return</param>
		/// <param name="mapConfiguration">MapConfiguration read from file</param>
		/// <param name="fMergeMaps">Should we merge these maps with previously read maps.</param>
		public static void BuildMaps(ref ArrayList dbMaps, MapConfiguration mapConfiguration, bool fMergeMaps)
		{
			if(!fMergeMaps)
			{
				dbMaps = null;
			}
			
			if(mapConfiguration != null && mapConfiguration.EntityMaps != null 
				&& mapConfiguration.EntityMaps.Length > 0)
			{
				if(dbMaps == null)
				{
					dbMaps = new ArrayList();
				}
				
				foreach(EntityMapDefinition map in mapConfiguration.EntityMaps)
				{
					if(map != null)
					{
						if(fMergeMaps)
						{
							if(FindMap(dbMaps, map.Name) == null)
							{
								dbMaps.Add(map);
							}
							else
							{
								Logging.Logger.LogWarning(Logging.LogCategory.DB, "MapBuilder.BuildMaps", 
									"Skipping Map Merge for Map {0}!", map.Name);
							}
						}
						else
						{
							dbMaps.Add(map);
						}
					}					
				}
			}
		}
	}
}
