/*
 * Reads database connection settings from an XML file. It steps forward through the configuration,
 * production and database elements in that order, then picks up the databaseName, instanceName and
 * serverName text values until the database end tag. It reports success only when a database and a
 * server name were both found.
 */
using System;
using System.Xml;

namespace GARLAVEX.RetailFramework
{
	/// <summary>
	/// Summary description for RMSSecuredConfig.
	/// </summary>
	public class RMSSecuredConfig
	{
		#region Private members - Class Members

		private String  _database;
		private String  _server;
		private String	_instance;

		#endregion

		#region Public properties
		public String Database
		{
			get{ return _database; }
			set{ _database = value; }
		}

		public String Server
		{
			get{ return _server; }
			set{ _server = value; }
		}

		public String Instance
		{
			get{ return _instance; }
			set{ _instance = value; }
		}

		#endregion

		#region Constructors
		public RMSSecuredConfig()
		{
		}

		#endregion;

		#region Public methods
		public bool Read(String fileName)
		{
			// The fields are cleared first, so a failed or partial read never leaves values from
			// an earlier call.
			_database = "";
			_server = "";
			_instance = "";
			
			XmlTextReader reader = null;
			try
			{
				reader = new XmlTextReader(fileName);
				if (reader == null) 
				{ 
					return false;
				}
				// With no resolver, the reader does not load external resources such as DTDs that
				// the file refers to.
				reader.XmlResolver = null;
				reader.WhitespaceHandling = WhitespaceHandling.Significant;
				// Advance to the root element.
				reader.Read();
				// Skips sibling nodes until the wanted element is found; if the element is absent,
				// the reader runs to EOF and the later loops do nothing.
				while (!reader.EOF)
				{
					if (reader.NodeType == XmlNodeType.Element &&
						reader.Name == "configuration")
					{
						break;
					}
					reader.Skip();
				}

				// Advance to the production element.
				reader.Read();
				while (!reader.EOF)
				{
					if (reader.NodeType == XmlNodeType.Element && 
						reader.Name == "production")
					{
						break;
					}
					reader.Skip();
				}

				// Advance to the database element.
				reader.Read();
				while (!reader.EOF)
				{
					if (reader.NodeType == XmlNodeType.Element &&
						reader.Name == "database")
					{
						break;
					}
					reader.Skip();
				}

				// Starting here we're parsing the database settings.
				reader.Read();
				while (!reader.EOF)
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						switch(reader.Name) 
						{
							case "databaseName":
								// Moves into the element's content, and takes the value only when
								// that content is text; an empty element leaves the field empty.
								reader.Read();
								if (reader.NodeType == XmlNodeType.Text)
									_database = reader.Value;
								reader.Skip();
								// Skip has already moved past this element, so the loop continues
								// without the Skip at its end.
								continue;
							case "instanceName":
								reader.Read();
								if (reader.NodeType == XmlNodeType.Text)
									_instance = reader.Value;
								reader.Skip();
								continue;
							case "serverName":
								reader.Read();
								if (reader.NodeType == XmlNodeType.Text)
									_server = reader.Value;
								reader.Skip();
								continue;
						}
					}
					if (reader.NodeType == XmlNodeType.EndElement &&
						reader.Name == "database")
					{
						break;
					}
					reader.Skip();
				}
			}
			catch(Exception)
			{
				// Any parse or file error is reported as false, and the fields may then hold only
				// part of the settings.
				return false;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
		
	
			// The instance name is optional; the database and server names are required.
			return _database.Length > 0 && _server.Length > 0;
		}
		#endregion

	}
}
