/*
 * Writes a component's results back into an entity's mapped fields. Both save methods resolve a
 * field name through the mapper and assign that field's FieldStorage, and IsParameterSavable
 * decides which parameters are passed to SaveParameterValue.
 */
using System;

using GARLAVEX.RetailFramework.Logging;
using GARLAVEX.RetailFramework.DB;

namespace GARLAVEX.RetailFramework
{
	public class ComponentSaveHandler : ComponentHandler
	{
		public ComponentSaveHandler (ComponentFactory cf, ComponentPropertyMap cpm, Entity entity, DBEntityMapper mapper) : base(cf, cpm, entity, mapper)
		{
		}

		public override bool IsLoad ()
		{
			return false;
		}

		/// <summary>
		/// Gives the field's current stored value, or null when no field is passed.
		/// </summary>
		public override object GetFieldParameter (DBField dbField)
		{
			object obj = null;
			
			if(dbField != null)
				obj = dbField.FieldStorage;
			
			return obj;
		}
		
		/// <summary>
		/// Does nothing without a non-empty mapped field name and a mapper.
		/// </summary>
		public override void SaveReturnValue (object objReturn)
		{
			if(_cpm != null && _cpm.Field != null && _cpm.Field.Length > 0 &&
					_mapper != null)
			{
				string fieldName = _cpm.Field;
				DBPropertyMap dbpm = _mapper.FindNamespacePropertyMap(fieldName);
				if(dbpm == null)
					Logger.LogWarning(LogCategory.Component, "ComponentFactory.ExecuteFieldComponent", "Component Map Field not found in Property Map for Field {0} and Entity {1}!", FieldName, EntityName);
				
				if(dbpm != null && dbpm.Field != null)
				{
					// Only types whose direct base is Enum are converted.
					if(objReturn != null && objReturn.GetType().BaseType == typeof(System.Enum))
						objReturn = (int)objReturn;
					dbpm.Field.FieldStorage = objReturn;
				}
			}
		}
		
		/// <summary>
		/// A null parameter is never savable.
		/// </summary>
		public override bool IsParameterSavable (ComponentParameter parm)
		{
			bool saveValue = false;
			if(parm != null)
				saveValue = parm.IsFieldParameter() && parm.Field != null && parm.Field.Length > 0;
			
			return saveValue;
		}
		
		public override void SaveParameterValue(ComponentParameter parm, object objValue)
		{
			// Unlike the return value, an unresolved field is skipped with no warning.
			if(parm != null && parm.Field != null && parm.Field.Length > 0
					&& _mapper != null)
			{
				string fieldName = parm.Field;
				DBPropertyMap dbpm = _mapper.FindNamespacePropertyMap(fieldName);
				if(dbpm != null && dbpm.Field != null)
				{
					if(objValue != null && objValue.GetType().BaseType == typeof(System.Enum))
						objValue = (int)objValue;
					dbpm.Field.FieldStorage = objValue;
				}
			}
		}
	}
}
