/*
 * An attribute, allowed once per class, that ties a class to a DTO type, an entity name and an
 * entity format. The constructor refuses null for each of the three, so the read-only getters
 * never return null.
 */
namespace GARLAVEX.RetailFramework.Synchronization
{
	using System;

	/// <summary>
	/// Summary description for DTO Attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class DTOAttribute : System.Attribute
	{
		private Type dtoType;
		private string entityName;
		private string entityFormat;

		public DTOAttribute(Type dtoType, string entityName, string entityFormat)
		{
            // Empty strings are still accepted, because only null is checked.
            if (dtoType == null)
                throw new ArgumentNullException("dtoType");
            if (entityName == null)
                throw new ArgumentNullException("entityName");
            if (entityFormat == null)
                throw new ArgumentNullException("entityFormat");

			this.dtoType = dtoType;
			this.entityName = entityName;
			this.entityFormat = entityFormat;
		}

		public Type Type
		{
			get {return dtoType;}
		}

		public string EntityName
		{
			get {return entityName;}
		}

		public string EntityFormat
		{
			get {return entityFormat;}
		}

	}
}
