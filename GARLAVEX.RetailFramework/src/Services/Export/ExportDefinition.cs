/*
 * Loads an export definition from an XML file through the framework's serializer and checks it
 * before anyone uses it. A file that yields no object, or one with no export maps, raises an
 * application exception that names the file. The path it was read from is kept, so callers can
 * resolve relative output file names against its folder.
 */
using System.Xml.Serialization;
using GARLAVEX.RetailFramework.Serialization;

namespace GARLAVEX.RetailFramework.Services.Export
{
	/// <summary>
	/// ExportDefinition defines how data should be
	/// exported to text files.  
	/// </summary>
	[XmlRoot("ExportDefinition", Namespace = ExportDefinition.XmlNamespace)]
	[XmlType("ExportDefinition")]
	public class ExportDefinition
	{
		[XmlIgnore]
		public const string XmlNamespace = "http://www.evtsolutions.com/2005/1/ExportDefinition";
    
		private string _fileName;

		[XmlIgnore]
		public string FileName
		{
			get { return _fileName; }
		}
		
		[XmlArrayItem("ExportMap")]
		[XmlArray("ExportMaps")]
		public ExportMap[] ExportMaps;
		
		public static ExportDefinition ReadExportDefinition(string filename)
		{
			ExportDefinition exportDef = null;
			object obj = null;

			Serialize.ReadFile(filename, out obj, typeof(ExportDefinition));
			exportDef = (ExportDefinition)obj;
            
			if(exportDef == null)
			{
				string message = string.Format("Failed to load the ExportDefinition file. {0}", filename);
				throw new VSFApplicationException(message);
			}

			exportDef._fileName = filename;
            
			// A file without an ExportMaps element gives null and an empty element gives length
			// zero; both are rejected.
			if(exportDef.ExportMaps == null || exportDef.ExportMaps.Length == 0)
			{
				string message = string.Format("Export definition file {0} does not contain any export maps.", filename);
				throw new VSFApplicationException(message);
			}

			return exportDef;
		}
	}
}
