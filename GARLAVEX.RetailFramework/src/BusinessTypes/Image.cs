using System.Data.SqlClient;

namespace GARLAVEX.RetailFramework.BusinessTypes
{
	/// <summary>
	/// Class that holds an image.
	/// </summary>
	public class Image : Entity
	{
		
		private string _path=null; // full resource path

		/// <summary>
		/// Constructor
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public Image()
		{
		}

		/// <summary>
		/// Path to image on the data store resource.
		/// </summary>
		public string Path
		{
			set{ _path=value; }
			get{ return _path; }
		}


	}
}
