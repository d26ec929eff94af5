using System;

namespace GARLAVEX.RetailFramework.DataTransferObjects
{
    /// <summary>
    /// Provides information about the assosiated field resposible for serialization/deserialization.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class DataTransferAttribute : Attribute
    {
        private string _elementName;
        private bool _serialize;
        private bool _deserialize;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DataTransferAttribute()
        {
            _serialize = true;
            _deserialize = true;
        }

        /// <summary>
        /// Initializes the instance of the DataTransferAttribute class with element name.
        /// </summary>
        /// <param name="elementName">The element name.</param>
        public DataTransferAttribute(string elementName):this()
        {
            _elementName = elementName;
        }

        /// <summary>
        /// Gets the element name.
        /// </summary>
        public string ElementName
        {
            get { return _elementName; }
        }

        /// <summary>
        /// Get or sets the value that specifies if the field should be serialized.
        /// </summary>
        public bool Serialize
        {
            get{return _serialize;}
            set{_serialize = value;}
        }

        /// <summary>
        /// Get or sets the value that specifies if the field should be deserialized.
        /// </summary>
        public bool Deserialize
        {
            get{return _deserialize;}
            set{_deserialize = value;}
        }
    }



}
