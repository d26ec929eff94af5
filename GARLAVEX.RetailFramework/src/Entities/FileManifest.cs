 
/*
 * Stores a file's name and its size as plain properties on the Entity base, with no validation;
 * the long size defaults to 0.
 */
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Summary description for FileManifest.
	/// </summary>
    public class FileManifest : Entity
    {
        private BusinessString name;
        private long size;

        public FileManifest()
		{
        }

        public BusinessString Name
        {
            set { name = value; }
            get { return name; }
        }

        public long Size
        {
            set { size = value; }
            get { return size; }
        }
	}
}
