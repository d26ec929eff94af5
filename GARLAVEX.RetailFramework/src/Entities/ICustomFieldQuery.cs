/*
 * Custom field lookup by entity kind, with an overload that also filters by value type.
 */
using System.Collections.Generic;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities {
	public interface ICustomFieldQuery {
		List<CustomField> GetFields(CustomFieldEntity entity);
		List<CustomField> GetFields(CustomFieldEntity entity, CustomFieldType type);
	}
}
