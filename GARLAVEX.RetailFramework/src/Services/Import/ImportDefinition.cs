/*
 * Loads and checks an import definition file. ReadImportDefinition deserializes the XML into this
 * tree, records the file path, validates every section and then expands each Mask into concrete
 * File entries. Validate walks columns, constants, functions, regular expressions, entity lists,
 * files and masks in that order, handing the root definition to each child so it can look up
 * columns or the definition's path. FileName must be set before Validate runs, because
 * ImportFile.Validate derives its default directory from it. GetImportEntitiesByName resolves an
 * entity list by its Name.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using GARLAVEX.RetailFramework.Serialization;

namespace GARLAVEX.RetailFramework.Services.Import
{
    /// <summary>
    /// The root element must be in the XmlNamespace namespace for an XmlSerializer to map the
    /// document to this type.
    /// </summary>
    [XmlType("ImportDefinition"), XmlRoot("ImportDefinition", Namespace = XmlNamespace)]
    public class ImportDefinition : ImportBase
    {
        #region Fields
        [XmlIgnore]
        public const string XmlNamespace = "http://schemas.retailframework.example/2005/1/ImportDefinition";

        // Private only attribute to track the filename.
        private string _fileName;

        private ImportColumn[] _importColumns;
        private ImportEntities[] _importEntitiesList;
        private ImportFile[] _importFiles;
        private ImportMask[] _importMasks;
        private ImportRegEx[] _importRegEx;
        private ImportFunction[] _importFunctions;
        private ImportSaveFunction[] _importSaveFunctions;
        private ImportConstant[] _importConstants;
        #endregion Fields

        #region Constructor
        public ImportDefinition()
            : base("ImportDefinition")
        {
            // Each collection starts empty, so the Validate loops and ProcessMasks can iterate
            // without null checks when the XML leaves a section untouched.
            this._importColumns = new ImportColumn[0];
            this._importEntitiesList = new ImportEntities[0];
            this._importFiles = new ImportFile[0];
            this._importMasks = new ImportMask[0];
            this._importRegEx = new ImportRegEx[0];
            this._importFunctions = new ImportFunction[0];
            this._importSaveFunctions = new ImportSaveFunction[0];
            this._importConstants = new ImportConstant[0];
        }
        #endregion Constructor

        #region Methods
        protected override string XmlName
        {
            get
            {
                // Yields a fragment such as FileName="C:\imports\def.xml" that identifies the
                // definition.
                return string.Format("FileName=\"{0}\"", this.FileName);
            }
        }

        [XmlIgnore]
        public string FileName
        {
            get
            {
                return this._fileName;
            }
            set
            {
                this._fileName = value;
            }
        }

        [XmlArray("ColumnMap"), XmlArrayItem("Column")]
        public ImportColumn[] ImportColumns
        {
            get
            {
                return this._importColumns;
            }
            set
            {
                this._importColumns = value;
            }
        }

        [XmlArray("ConstantMap"), XmlArrayItem("Constant")]
        public ImportConstant[] ImportConstants
        {
            get
            {
                return this._importConstants;
            }
            set
            {
                this._importConstants = value;
            }
        }

        [XmlArray("FunctionMap"), XmlArrayItem("Function")]
        public ImportFunction[] ImportFunctions
        {
            get
            {
                return this._importFunctions;
            }
            set
            {
                this._importFunctions = value;
            }
        }

        [XmlArray("SaveFunctionMap"), XmlArrayItem("SaveFunction")]
        public ImportSaveFunction[] ImportSaveFunctions
        {
            get
            {
                return this._importSaveFunctions;
            }
            set
            {
                this._importSaveFunctions = value;
            }
        }

        [XmlArray("RegExList"), XmlArrayItem("RegEx")]
        public ImportRegEx[] ImportRegEx
        {
            get
            {
                return this._importRegEx;
            }
            set
            {
                this._importRegEx = value;
            }
        }

        /// <summary>
        /// Unlike the other sections, entity lists are repeated EntityList elements placed directly
        /// under the root, not items inside a wrapper element.
        /// </summary>
        [XmlElement("EntityList")]
        public ImportEntities[] ImportEntitiesList
        {
            get
            {
                return this._importEntitiesList;
            }
            set
            {
                this._importEntitiesList = value;
            }
        }

        [XmlArray("Files"), XmlArrayItem("File")]
        public ImportFile[] ImportFiles
        {
            get
            {
                return this._importFiles;
            }
            set
            {
                this._importFiles = value;
            }
        }

        [XmlArray("Masks"), XmlArrayItem("Mask")]
        public ImportMask[] ImportMasks
        {
            get
            {
                return this._importMasks;
            }
            set
            {
                this._importMasks = value;
            }
        }

        // Static method used to read our import definition files.
        public static ImportDefinition ReadImportDefinition(string filename)
        {
            ImportDefinition importDef = null;
            object obj = null;

            try
            {
                // The deserialized object comes back through the out parameter and is cast. A null
                // result is turned into an exception just below.
                Serialize.ReadFile(filename, out obj, typeof(ImportDefinition));
                importDef = (ImportDefinition)obj;

                if (importDef == null)
                {
                    string message = string.Format("Failed to load the ImportDefinition file. {0}", filename);
                    throw new VSFApplicationException(message);
                }

                importDef.FileName = filename;

                // The argument is null because this object's Validate ignores it and passes itself
                // to every child.
                importDef.Validate(null);

                // Masks are expanded only after validation, so the ImportFile objects they create
                // are not passed through ImportFile.Validate in this method.
                importDef.ProcessMasks();

                return importDef;
            }
            catch (Exception e)
            {
                // Every failure surfaces as this one exception, with the original kept as the
                // inner exception. That covers the null-result exception above, validation errors,
                // and errors from Directory.GetFiles.
                throw new VSFApplicationException("Invalid import definition.", e);
            }
        }

        // Get the import ebtities by name
        public ImportEntities GetImportEntitiesByName(string name)
        {
            // Returns the first entity list whose Name matches exactly, or null when none does.
            // When names are duplicated, the one earlier in the file wins.
            foreach (ImportEntities entity in this.ImportEntitiesList)
            {
                if (name == entity.Name)
                {
                    return entity;
                }
            }
            return null;
        }
        #endregion Methods

        /// <summary>
        /// This method will process all masks defined in the import definition file.
        /// Each mask will be converted into a list of usable file names that match
        /// the specified masks, and any options and overrides will be copied into the
        /// import file definitons, thus ensuring a unique set of files to process.
        /// </summary>
        private void ProcessMasks()
        {
            // Create Collection to hold a list of all the ImporFiles we will need to process
            ArrayList list = new ArrayList(ImportFiles);

            // Loop through the import masks
            foreach (ImportMask maskData in this.ImportMasks)
            {
                // Add the matching ImportFile instances as defined the the ImportMask
                string[] entityFiles = Directory.GetFiles(maskData.ImportDirectory, maskData.Pattern);
                // Directory.GetFiles returns paths that start with the mask's ImportDirectory. For
                // example, directory "C:\in" with pattern "*.csv" holding a.csv and b.csv adds
                // File entries named "C:\in\a.csv" and "C:\in\b.csv", each carrying the mask's
                // options. A missing directory throws, and ReadImportDefinition wraps that
                // exception.
                foreach (string file in entityFiles)
                {
                    // Create a real import file instance from the mask.
                    ImportFile importFileData = new ImportFile(file, maskData);
                    // Files listed explicitly stay first, followed by mask matches in mask order.
                    // Nothing removes duplicates, so a file both listed and matched by a mask
                    // appears twice.
                    list.Add(importFileData);
                }
            }

            // Change the import file list to the new larger list
            this.ImportFiles = (ImportFile[])list.ToArray(typeof(ImportFile));
        }

        /// <summary>
        /// Ignores its argument and validates every section against this definition. The first
        /// child that fails throws and stops the walk. Child validation can also change state, for
        /// example ImportColumn filling in Header or ImportFile resolving its directories.
        /// </summary>
        internal override void Validate(ImportDefinition importDefinition)
        {
            // Validate our importColumns
            foreach (ImportColumn columnMapData in this.ImportColumns)
            {
                columnMapData.Validate(this);
            }

            // Validate importConstants
            foreach (ImportConstant constantMapData in this.ImportConstants)
            {
                constantMapData.Validate(this);
            }

            // Validate our import functions
            foreach (ImportFunction functionMapData in this.ImportFunctions)
            {
                functionMapData.Validate(this);
            }

            // Validate RegEx.
            foreach (ImportRegEx regExData in this.ImportRegEx)
            {
                regExData.Validate(this);
            }

            // Validate our entity lists
            foreach (ImportEntities importEntitiesData in this.ImportEntitiesList)
            {
                importEntitiesData.Validate(this);
            }

            // Validate our import files
            foreach (ImportFile importFileData in this.ImportFiles)
            {
                // ImportFile.Validate reads this definition's FileName here and may create
                // directories on disk.
                importFileData.Validate(this);
            }
            
            // Validate our masks
            foreach (ImportMask importMaskdata in this.ImportMasks)
            {
                importMaskdata.Validate(this);
            }
       }
    }
}
