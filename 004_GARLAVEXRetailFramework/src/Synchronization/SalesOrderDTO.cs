using System;
using System.Collections;

using GARLAVEX.RetailFramework.Entities;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Synchronization
{
	/// <summary>
	/// Data Transfer Object for <see cref="SalesOrder"/>
	/// </summary>
	public class SalesOrderDTO : DTO
	{
		public SalesOrderDTO(DTOPurpose purpose) : base (purpose) { }
	}
}
