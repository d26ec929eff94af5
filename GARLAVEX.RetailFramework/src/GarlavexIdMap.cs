/*
 * Maps an external id or a reference number, per type name, to an internal BusinessId stored in
 * the garlavex_GarlavexIdMap table, and creates the row on first use. Each lookup-or-insert runs
 * inside one DataAccess, and Complete is reached only when both statements return without
 * throwing.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.RetailFramework
{
	public class GarlavexIdMap
	{
		/// <summary>
		/// Chooses the key: a non-null mapId wins. For example, a null mapId with reference number
		/// "R1" is looked up by "R1".
		/// </summary>
		public static BusinessId GarlavexId(Type mapType, BusinessId mapId, BusinessString referenceNumber)
		{
			if (!BusinessType.IsNull(mapId))
			{
				return GarlavexId(mapType, mapId);
			}
			else
			{
				return GarlavexId(mapType, referenceNumber);
			}
		}

		public static BusinessId GarlavexId(Type mapType, BusinessId mapId)
		{
			BusinessId returnId;

			using (DataAccess da = new DataAccess())
			{
				string command = string.Format("SELECT GarlavexId FROM garlavex_GarlavexIdMap WHERE MappedGarlavexId={0} AND MapObject='{1}'", mapId, mapType.Name);
				// When no row matches, the lookup yields null, so a new row is inserted and
				// @@IDENTITY from the same batch becomes the id; later calls with the same mapId
				// and type return that row.
				object id = da.ExecuteScalar(command);
				
				if (id == null)
				{
					string insertCommand = string.Format("INSERT garlavex_GarlavexIdMap (MappedGarlavexId, MapObject) VALUES({0}, '{1}') SELECT @@IDENTITY", mapId, mapType.Name);
					id = da.ExecuteScalar(insertCommand);
				}

				returnId = Convert.ToInt32(id);
				da.Complete();
			}

			if (returnId == null)
			{
				throw new VSFException(VSFLayer.Platform, string.Format("Unable to create Transaction GarlavexId for {0} (MapId = {1})", mapType.Name, (Int32)mapId));
			}

			return returnId;
		}

		public static BusinessId GarlavexId(Type mapType, BusinessString referenceNumber)
		{
			BusinessId returnId;

			using (DataAccess da = new DataAccess())
			{
				// Single quotes are doubled for the SQL literal, so A'B is matched as 'A''B'.
				string escapedReferenceNumber = Convert.ToString(referenceNumber).Replace("'", "''");
				string command = string.Format("SELECT GarlavexId FROM garlavex_GarlavexIdMap WHERE ReferenceNumber='{0}' AND MapObject='{1}'", escapedReferenceNumber, mapType.Name);
				object id = da.ExecuteScalar(command);
				
				if (id == null)
				{
					string insertCommand = string.Format("INSERT garlavex_GarlavexIdMap (ReferenceNumber, MapObject) VALUES('{0}', '{1}') SELECT @@IDENTITY", escapedReferenceNumber, mapType.Name);
					id = da.ExecuteScalar(insertCommand);
				}

				returnId = Convert.ToInt32(id);
				da.Complete();
			}

			if (returnId == null)
			{
				throw new VSFException(VSFLayer.Platform, string.Format("Unable to create Transaction GarlavexId for {0} (ReferenceNumber = {1})", mapType.Name, referenceNumber));
			}

			return returnId;
		}
	}
}
