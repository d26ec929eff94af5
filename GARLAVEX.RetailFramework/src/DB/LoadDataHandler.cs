/*
 * Supplies column values from a data reader by field name, so callers receive plain null instead
 * of DBNull.
 */
namespace GARLAVEX.RetailFramework.DB
{
	using System;
	using System.Data.Common;

	/// <summary>
	/// Description of LoadDataHandler.
	/// </summary>
	public class LoadDataHandler
	{
		private DbDataReader sqlReader;
		
		public LoadDataHandler(DbDataReader sqlReader)
		{
			this.sqlReader = sqlReader;
		}
		
		public virtual object LoadDataFieldCallback(DBField dbField)
		{
			object dbValue = null;
			// Returns null when either the field or the reader is null; otherwise it reads the
			// current row's column named by dbField.Name.
			if(dbField != null && sqlReader != null)
			{
				dbValue = sqlReader[dbField.Name];
				if(dbValue == System.DBNull.Value)
				{
					dbValue = null;
				}
			}
			return dbValue;
		}

	}
}
