using System;

namespace GARLAVEX.RetailFramework.BusinessTypes
{
	/// <summary>
	/// Phone Number
	/// </summary>
	public class Phone : BusinessString
	{
		/// <summary>
		/// Default Constructor
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public Phone()
		{
			
		}

		/// <summary>
		/// Constructor with value
		/// </summary>
		/// <param name="value"></param>
		[System.Diagnostics.DebuggerStepThrough]
		public Phone(string value) : base(value)
		{
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="value"></param>
		[System.Diagnostics.DebuggerStepThrough]
		public Phone(BusinessString value) : base (value)
		{
		}


		public void Split(out string phone1, out string phone2, out string phone3)
		{
			phone1 = "";
			phone2 = "";
			phone3 = "";
			string val = Value;
			if (val != null && val.Length > 0)
			{
				string[] arr = val.Split('-');
				if (arr.Length > 0)
				{
					phone1 = arr[0];
				}
				if (arr.Length > 1)
				{
					phone2 = arr[1];
				}
				if (arr.Length > 2)
				{
					phone3 = arr[2];
				}

			}
		}
	}
}
