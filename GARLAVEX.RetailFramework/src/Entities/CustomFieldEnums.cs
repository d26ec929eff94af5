/*
 * Two enums of three members each: entity kinds and value kinds.
 */
using System;

namespace GARLAVEX.RetailFramework.Entities
{
	public enum CustomFieldEntity {
		Customer,
		Supplier,
		Product
	}

	public enum CustomFieldType {
		String,
		Numeric,
		Date
	}
}
