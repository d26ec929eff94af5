/*
 * Builds the exceptions used by the database schema code but does not throw them; callers do. Each
 * one comes from a fixed message template filled with table, column or type details. Some are a
 * plain Exception and others a VSFApplicationException.
 */
using System;


namespace GARLAVEX.RetailFramework.DB
{
	internal static class DBExceptionBuilder
	{
		private const string FieldTypeNotFoundMsg = "Compatible Field Type not found for field [{0}].   Type={1}, SqlType={2}, IsIdentity={3}.";
		private const string UpdateFieldExceptionMsg = "Error updating field [{0}].[{1}].  Message={2}";
		private const string FieldDefaultMismatchMsg = "Field default values mismatch.  Field=[{0}] : Src={1}, Dst={2}";
		private const string InvalidTableTypeMsg = "Table [{0}] is not an GARLAVEX table and cannot be modified.";
		private const string TableNotFoundMsg = "Table [{0}] was not found in database.";

		public static Exception InvalidTableType(string tableName)
		{
			return new Exception(string.Format(InvalidTableTypeMsg,tableName));
		}
		
		public static Exception TableNotFound(string tableName)
		{
			return new Exception(string.Format(TableNotFoundMsg, tableName));
		}

		/// <summary>
		/// fieldType must not be null, because its Name is read for the message; sqlType and
		/// isIdentity are written as given.
		/// </summary>
		public static Exception FieldTypeNotFound(string fieldName, Type fieldType, string sqlType, bool isIdentity)
		{
			return new VSFApplicationException(string.Format(FieldTypeNotFoundMsg, fieldName, fieldType.Name, sqlType, isIdentity));
		}

		public static Exception FieldDefaultMismatch(string fieldName, string srcDefault, string dstDefault)
		{
			return new VSFApplicationException(string.Format(FieldDefaultMismatchMsg, fieldName, srcDefault, dstDefault));
		}

		/// <summary>
		/// The message puts the table and column in brackets and msg last; for example, Error
		/// updating field [Orders].[Qty].  Message=... .
		/// </summary>
		public static Exception UpdateFieldException(string tableName, string columnName, string msg)
		{
			return new Exception(string.Format(UpdateFieldExceptionMsg, tableName, columnName, msg));
		}

	}
}
