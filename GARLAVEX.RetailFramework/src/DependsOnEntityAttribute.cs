using System;

namespace GARLAVEX.RetailFramework
{
	/// <summary>
	/// Indicates that the class with this attribute represents
	/// an information contained in a child table to the specified ParentType.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=true)]
	public class DependsOnEntityAttribute: Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DependsOnEntityAttribute"/> class.
		/// </summary>		
		/// <param name="parentType">Type of parent object</param>
		/// <param name="propertyName">Name of property used in the ParentType mapper to create collection</param>
		public DependsOnEntityAttribute(Type parentType, string propertyName)
		{
			this.parentType = parentType;
			this.propertyName = propertyName;
		}

		/// <summary>
		/// Property holder
		/// </summary>
		private Type parentType;
		
		/// <summary>
		/// Property holder
		/// </summary>
		private string propertyName;

		/// <summary>
		/// Parent type for dependency
		/// </summary>
		public Type ParentType
		{
			get { return parentType; }
			set { parentType = value; }
		}

		/// <summary>
		/// Name of property used in the ParentType mapper
		/// </summary>
		public string PropertyName
		{
			get { return propertyName; }
			set { propertyName = value; }
		}
	}
}
