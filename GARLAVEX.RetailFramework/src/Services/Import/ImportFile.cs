/*
 * Describes one input file to import, either read from a File element or built by
 * ImportDefinition.ProcessMasks from a Mask and a matched path. Validate first enforces the
 * required Name, EntityList and FileType. It then prepares directories: a missing Directory
 * becomes the folder holding the definition file, and the import directory and any MoveSuccess or
 * MoveFailure folder are created on disk if absent. The move settings leave "Delete" and "." as
 * they are and turn other values into absolute paths, so after Validate these properties hold
 * resolved paths rather than the raw XML text.
 */
using System.Xml.Serialization;
using System.IO;

namespace GARLAVEX.RetailFramework.Services.Import
{
    [XmlType("File")]
    public class ImportFile : ImportBase
    {
        #region Fields
        private string _name;
        private ImportFileType _fileType;
        private ImportTargetType _target;
        private Delimiter _delimiter;
        private bool _headerRowExists;
        private bool _useHeaderRow;
        private string _entityListName;
        private string _moveSuccess;
        private string _moveFailure;
        private string _directory;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Parameterless constructor required by XmlSerializer. All settings keep their defaults
        /// until attributes set them.
        /// </summary>
        public ImportFile()
            : base("File")
        { }
        #endregion Constructor

        protected override string XmlName
        {
            get
            {
                return string.Format("Name=\"{0}\"", this.Name);
            }
        }

        /// <summary>
        /// Name receives the path as returned by Directory.GetFiles, and every other setting is
        /// copied from the mask, so all files matched by one mask share its options.
        /// </summary>
        public ImportFile(string fileName, ImportMask maskDefinition)
            : base("File")
        {
            // Construct an import file from the provided import mask.
            this._name = fileName;

            // Get the options from the import mask
            this._fileType = maskDefinition.FileType;
            this._entityListName = maskDefinition.EntityListName;
            this._target = maskDefinition.Target;
            this._useHeaderRow = maskDefinition.UseHeaderRow;
            this._headerRowExists = maskDefinition.HeaderRowExists;

            this._moveSuccess = maskDefinition.MoveSuccess;
            this._moveFailure = maskDefinition.MoveFailure;
            this._directory = maskDefinition.ImportDirectory;
            this._delimiter = maskDefinition.Delimiter;
        }

        /// <summary>
        /// Name
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }
        /// <summary>
        /// FileType
        /// </summary>
        [XmlAttribute("FileType")]
        public ImportFileType FileType
        {
            get
            {
                return this._fileType;
            }
            set
            {
                this._fileType = value;
            }
        }
        /// <summary>
        /// HeaderRowExists
        /// </summary>
        [XmlAttribute("HeaderRowExists")]
        public bool HeaderRowExists
        {
            get
            {
                return this._headerRowExists;
            }
            set
            {
                this._headerRowExists = value;
            }
        }
        /// <summary>
        /// UseHeaderRow
        /// </summary>
        [XmlAttribute("UseHeaderRow")]
        public bool UseHeaderRow
        {
            get
            {
                return this._useHeaderRow;
            }
            set
            {
                this._useHeaderRow = value;
            }
        }
        /// <summary>
        /// EntityListName
        /// </summary>
        [XmlAttribute("EntityList")]
        public string EntityListName
        {
            get
            {
                return this._entityListName;
            }
            set
            {
                this._entityListName = value;
            }
        }
        /// <summary>
        /// Target
        /// </summary>
        [XmlAttribute("Target")]
        public ImportTargetType Target
        {
            get
            {
                return this._target;
            }
            set
            {
                this._target = value;
            }
        }
        /// <summary>
        /// Delimiter
        /// </summary>
        [XmlAttribute("Delimiter")]
        public Delimiter Delimiter
        {
            get
            {
                return this._delimiter;
            }
            set
            {
                this._delimiter = value;
            }
        }
        /// <summary>
        /// MoveSuccess
        /// </summary>
        [XmlAttribute("MoveSuccess")]
        public string MoveSuccess
        {
            get
            {
                return this._moveSuccess;
            }
            set
            {
                this._moveSuccess = value;
            }
        }
        /// <summary>
        /// MoveFailure
        /// </summary>
        [XmlAttribute("MoveFailure")]
        public string MoveFailure
        {
            get
            {
                return this._moveFailure;
            }
            set
            {
                this._moveFailure = value;
            }
        }
        /// <summary>
        /// Directory
        /// </summary>
        [XmlAttribute("Directory")]
        public string ImportDirectory
        {
            get
            {
                return this._directory;
            }
            set
            {
                this._directory = value;
            }
        }
        /// <summary>
        /// Validate
        /// </summary>
        /// <param name="importDefinition">importDefinition</param>
        internal override void Validate(ImportDefinition importDefinition)
        {
            // Validate values

            // Filename is required
            if (this._name == null)
            {
                // The checks run in order and stop at the first failure: Name, then EntityList,
                // then FileType.
                string message = string.Format("Invalid import file. {0} must have a name defined.", this.DisplayName);
                throw new VSFApplicationException(message);
            }

            // Entity list name required
            if (this._entityListName == null)
            {
                string message = string.Format("Invalid import file. {0} must have an entity list defined.", this.DisplayName);
                throw new VSFApplicationException(message);
            }

            // FileType required
            if (this._fileType == 0)
            {
                // FileType is zero when the attribute is absent, because the field keeps its
                // default.
                string message = string.Format("Invalid import file. File {0} must have a file type defined.", this.DisplayName);
                throw new VSFApplicationException(message);
            }

            if (this._directory == null)
            {
                // Directory defaults to import definition directory
                this._directory = Path.GetDirectoryName(Path.GetFullPath(importDefinition.FileName));
            }

            // Create the directory if it doesn't exist
            if (!Directory.Exists(this._directory))
            {
                // Validation has a side effect on disk: the directory is created here when absent.
                Directory.CreateDirectory(this._directory);
            }

            // move failure
            if (this._moveFailure != null)
            {
                // "Delete" and "." are matched exactly and case-sensitively, and those values are
                // neither resolved nor created.
                if (this._moveFailure != "Delete" && this._moveFailure != ".")
                {
                    // Example: with Directory "C:\imports", MoveFailure "failed" becomes
                    // "C:\imports\failed", while an absolute value such as "D:\bad" is kept. The
                    // resolved value is stored back, so a second Validate leaves it unchanged
                    // because it is already rooted.
                    if (!Path.IsPathRooted(this._moveFailure))
                    {
                        // move failure is a relative directory
                        this._moveFailure = Path.Combine(this._directory, this._moveFailure);
                    }

                    // Create the directory if it doesn't exist
                    if (!Directory.Exists(this._moveFailure))
                    {
                        Directory.CreateDirectory(this._moveFailure);
                    }
                }
            }

            // move success
            if (this._moveSuccess != null)
            {
                // Follows the same rules as MoveFailure and resolves against the same import
                // directory.
                if (this._moveSuccess != "Delete" && this._moveSuccess != ".")
                {
                    if (!Path.IsPathRooted(this._moveSuccess))
                    {
                        // move success is a relative directory
                        this._moveSuccess = Path.Combine(this._directory, this._moveSuccess);
                    }

                    // Create the directory if it doesn't exist
                    if (!Directory.Exists(this._moveSuccess))
                    {
                        Directory.CreateDirectory(this._moveSuccess);
                    }
                }
            }
        }
    }
}
