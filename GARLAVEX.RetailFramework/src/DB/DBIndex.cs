/*
 * Holds an index read from configuration as a name, a uniqueness flag and an ordered list of
 * column names. It also decides when two indexes count as the same, so that duplicate definitions
 * can be rejected.
 */
using System;
using System.Collections.Generic;

namespace GARLAVEX.RetailFramework.DB
{
	public class DBIndex
	{
		private string name;
		private List<string> fields;
		private bool isUnique;

		internal DBIndex(IndexDefinition index)
		{
			name = index.Name;
			isUnique = index.Unique;

			fields = new List<string>();
			foreach (FieldReference field in index.Fields)
			{
				fields.Add(field.Name);
			}
		}

		public bool IsUnique
		{
			get { return isUnique; }
		}

		public string Name
		{
			get { return name; }
		}

		public List<string> Fields
		{
			get { return fields; }
		}

		/// <summary>
		/// The names must match, ignoring case. Then every column here must appear, with case
		/// counted, in the other index's list; extra columns in the other list are not checked.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			DBIndex toCompare = obj as DBIndex;
			if (toCompare == null)
			{
				return false;
			}

			if (String.Compare(Name, toCompare.Name, StringComparison.OrdinalIgnoreCase) != 0)
			{
				return false;
			}

			foreach(string fieldName in Fields)
			{
				if (toCompare.Fields.Contains(fieldName) == false)
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
		}
	}
}
