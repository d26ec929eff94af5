using System;

namespace GARLAVEX.RetailFramework.DB
{
	public enum ExecuteDirectives
	{
		Always,
		Never,
		Import,
		Export,
		Search
	}

    public enum FieldType
	{
		Unknown,
		// GARLAVEX
		Boolean,
		String,
		Text,
		Int,
		Byte,
		Short,
		Long,
		Key,
		Float,
		Double,
		Money,
		Date,
		Time,
		Guid,
		Image,
		Decimal,
		// Csv
		FixedString,
		AnsiString
	}

	public enum FieldDirections
	{
		Both,
		ToField,
		ToProperty,
		FieldParameter,
		Calculated
	}

	public enum DeleteAction
    {
        None,
        Cascade
    }

 	public enum ParameterTypes
	{
		Null,
		Constant,
		Field,
		Property
	}

    public enum ComponentDirections
	{
        Both,
		Load,
		Save
    }

	public enum EntitySaveType
	{
		Full,
		GARLAVEXOnly
	}

	public enum DbTransactionScope {

		///<summary>
		/// behave as if transaction exists if transaction has been set for this DBContext
		///</summary>
		Ambient,

		///<summary>
		///behave as if transaction exists if transaction has been set for this DBContext
		/// else create a temporary one 
		///</summary>
		Required,

		///<summary>
		/// create a new connecation and transaction 
		///</summary>
		RequiresNew,

		///<summary>
		/// don't use transaction even if one has been set for this DBContext
		///</summary>
		Supress

	}

	public enum TableType {
		Unknown = 0, External = 1, GARLAVEX = 2
	}

	public enum StoredParmDirection {
		In = 0, Out = 1
	}

	public delegate DBEntityMapper CreateMapperCallback();

}
