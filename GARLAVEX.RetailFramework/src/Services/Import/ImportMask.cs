/*
 * Holds the XML-serialized settings for one group of import files matched by a search pattern: how
 * to read them, which entity list they feed and where they are moved afterwards. Validate takes
 * the owning ImportDefinition and throws VSFApplicationException for a mask with no pattern, file
 * type or entity list. It then resolves and creates the folders the import needs. After Validate,
 * ImportDirectory, MoveSuccess and MoveFailure hold resolved paths rather than the text read from
 * the XML.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace GARLAVEX.RetailFramework.Services.Import
{
    /// <summary>
    /// Import mask model
    /// </summary>
    [XmlType("Mask")]
	public class ImportMask : ImportBase
	{
        private string _pattern;
        private ImportFileType _fileType;
        private string _directory;
        private ImportTargetType _target;
        private string _entityListName;
        private bool _useHeaderRow;
        private bool _headerRowExists;
	    private string _moveSuccess;
	    private string _moveFailure;
		private Delimiter _delimiter;

        /// <summary>
        /// Constructor
        /// </summary>
		public ImportMask() : base("Mask") { }

        protected override string XmlName
        {
            get
            {
                // Renders the pattern as attribute text, so a pattern of *.csv gives
                // Pattern="*.csv".
                return string.Format("Pattern=\"{0}\"", Pattern);
            }
        }

        /// <summary>
        /// File search pattern
        /// </summary>
        [XmlAttribute("Pattern")]
        public string Pattern
        {
            get
            {
                return _pattern;
            }
            set
            {
                _pattern = value;
            }
        }

        /// <summary>
        /// Have to define file type (will not automatically determine what type it is)
        /// </summary>
        [XmlAttribute("FileType")]
        public ImportFileType FileType
        {
            get
            {
                return _fileType;
            }
            set
            {
                _fileType = value;
            }
        }

        /// <summary>
        /// When this attribute is absent from the XML, Validate fills it in with the import
        /// definition file's folder.
        /// </summary>
        [XmlAttribute("Directory")]
        public string ImportDirectory
        {
            get
            {
                return _directory;
            }
            set
            {
                _directory = value;
            }
        }

        /// <summary>
        /// Type of entity we are mapping the column to.  Can be a domain entity or a 
        /// scratchpad entity.
        /// </summary>
        [XmlAttribute("Target")]
        public ImportTargetType Target
        {
            get
            {
                return _target;
            }
            set
            {
                _target = value;
            }
        }

        /// <summary>
        /// Name of the entity list to create.
        /// </summary>
        [XmlAttribute("EntityList")]
        public string EntityListName
        {
            get
            {
                return _entityListName;
            }
            set
            {
                _entityListName = value;
            }
        }

        /// <summary>
        /// Indicates whether the file contains a header row.
        /// </summary>
        [XmlAttribute("HeaderRowExists")]
        public bool HeaderRowExists
        {
            get
            {
                return _headerRowExists;
            }
            set
            {
                _headerRowExists = value;
            }
        }

        /// <summary>
        /// Indicates whether the header row is used.
        /// </summary>
        [XmlAttribute("UseHeaderRow")]
        public bool UseHeaderRow
        {
            get
            {
                return _useHeaderRow;
            }
            set
            {
                _useHeaderRow = value;
            }
        }

	    /// <summary>
	    /// Location to move this file to after success of whole import.
	    /// </summary>
	    [XmlAttribute("MoveSuccess")]
	    public string MoveSuccess
	    {
	        get
	        {
	            return _moveSuccess;
	        }
	        set
	        {
                _moveSuccess = value;
	        }
	    }

        /// <summary>
        /// Location to move a file to after any error in the import
        /// </summary>
	    [XmlAttribute("MoveFailure")]
	    public string MoveFailure
	    {
	        get
	        {
	            return _moveFailure;
	        }
	        set
	        {
                _moveFailure = value;
	        }
	    }

        [XmlAttribute("Delimiter")]
        public Delimiter Delimiter
        {
            get
            {
                return _delimiter;
            }
            set
            {
                _delimiter = value;
            }
        }

        /// <summary>
        /// The steps run in a fixed order: the three required settings are checked before any
        /// folder is created, and _directory is resolved before the move targets because relative
        /// move targets are combined with it.
        /// </summary>
        internal override void Validate(ImportDefinition importDefinition)
        {
            // Only null is rejected here, so an empty pattern passes this check.
            if (_pattern == null)
            {
                string message = string.Format("{0} must have a pattern defined.", DisplayName);
                throw new VSFApplicationException(message);
            }

            if (_fileType == ImportFileType.Null)
            {
                string message = string.Format("{0} must have a file type defined.", DisplayName);
                throw new VSFApplicationException(message);
            }

            if (_entityListName == null)
            {
                string message = string.Format("{0} must have an entity list defined.", DisplayName);
                throw new VSFApplicationException(message);
            }
            
            if (_directory == null)
            {
                // GetFullPath is applied first, so a definition file name given relative to the
                // current directory still yields an absolute folder. For example, imports\def.xml
                // run from C:\app gives C:\app\imports.
                _directory = Path.GetDirectoryName(Path.GetFullPath(importDefinition.FileName));
            }

            if (!Directory.Exists(_directory))
            {
                Directory.CreateDirectory(_directory);
            }

            // "Delete" and "." are special values rather than folders, so they are left unchanged.
            // Any other value is treated as a folder: with directory C:\in, a MoveFailure of
            // "Failed" becomes C:\in\Failed and is created now.
            if (_moveFailure != null && _moveFailure != "Delete" && _moveFailure != ".")
            {
                if (!Path.IsPathRooted(_moveFailure))
                {
                    _moveFailure = Path.Combine(_directory, _moveFailure);
                }
                if (!Directory.Exists(_moveFailure))
                {
                    Directory.CreateDirectory(_moveFailure);
                }
            }

            // The success target follows the same rules, and a rooted path such as D:\done is kept
            // as given.
            if (_moveSuccess != null && _moveSuccess != "Delete" && _moveSuccess != ".")
            {
                if (!Path.IsPathRooted(_moveSuccess))
                {
                    _moveSuccess = Path.Combine(_directory, _moveSuccess);
                }
                if (!Directory.Exists(_moveSuccess))
                {
                    Directory.CreateDirectory(_moveSuccess);
                }
            }
        }
    }
}
