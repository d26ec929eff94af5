namespace GARLAVEX.RetailFramework.Serialization
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    /// <summary>
    /// Functions for Serialization of Object to File or Stream
    /// </summary>
    public class Serialize
    {
        public const string XmlNamespace = "http://www.vendor.example/2005/1/Data";
        /// <summary>
        /// Written as an XML comment at the head of every document produced by CreateXMLStream.
        /// </summary>
        public const string Copyright = "Copyright (c) 2007-2010 Sample Vendor Co.  All Rights Reserved.";

        #region Nested Class Definition
        public delegate void StreamCallback(System.IO.Stream stream);
        #endregion

        #region Constructor
        public Serialize()
        { }
        #endregion

        #region Private Methods
        /// <summary>
        /// Get XML Writer Settings
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private static System.Xml.XmlWriter GetXmlWriter(System.IO.Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // Indentation only changes layout. ReadFile parses indented and unindented output the
            // same way.
            settings.Indent = true;
            settings.Encoding = System.Text.Encoding.UTF8;
            return System.Xml.XmlWriter.Create(stream, settings);
        }

        /// <summary>
        /// Create a type-specific XmlSerializer
        /// </summary>
        /// <param name="p_type">Specified object type</param>
        /// <returns></returns>
        public static System.Xml.Serialization.XmlSerializer CreateXmlSerializer(Type p_type)
        {
            XmlSerializer ser = null;
            
            try
            {
                // The constructor throws for types it cannot map, for example a type with no
                // parameterless constructor. The original exception survives only as text in the
                // new message, not as InnerException.
                ser = new System.Xml.Serialization.XmlSerializer(p_type);
            }
            catch (Exception ex)
            {
                string excmsg = string.Format("Serialize.CreateXmlSerializer() - Creating Serializer of Type {0} caused Exception {1}",
                    p_type.ToString(), ex.ToString());
                throw new Exception(excmsg);
            }
 
            if (ser == null)
            {
                string excmsg = string.Format("Serialize.CreateXmlSerializer() - Creating Serializer of Type {0} Failed!", p_type.ToString());
                throw new Exception(excmsg);
            }

            return ser;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Static method to create app.config file
        /// </summary>
        /// <param name="p_strPath">path of app.config</param>
        public static void CreateFile(string p_strPath, object p_rgObjects, Type p_type)
        {
            try
            {
                // FileMode.Create empties an existing file before writing. If serialization fails
                // partway, the old content is already gone.
                using (FileStream fileStream = new FileStream(p_strPath, FileMode.Create, FileAccess.ReadWrite))
                {
                    Serialize.CreateXMLStream(fileStream, p_rgObjects, p_type);
                }
            }
            catch (Exception ex)
            {
                    // Every failure is wrapped, including the ArgumentNullExceptions and wrapped
                    // exceptions from CreateXMLStream. The final message holds the whole chain as
                    // text.
                    string excmsg = string.Format("Serialize.CreateFile() - File {0} of Type {1} caused Exception {2}",
                        p_strPath, p_type.ToString(), ex.ToString());
                    throw new Exception(excmsg);
            }
        }


        /// <summary>
        /// Static method to save info in XML format to a stream
        /// </summary>
        /// <param name="stream">Stream for XmlSerializer to write to</param>
        /// <param name="p_rgObjects">Object(s) to Serialize to file</param>
        /// <param name="type">Type of object to serialize</param>
        /// <returns>True if successful</returns>
        public static bool CreateXMLStream(System.IO.Stream stream, object p_rgObjects, System.Type type)
        {
            // These checks run before the try, so a direct caller receives the
            // ArgumentNullException itself rather than a wrapped Exception.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            bool success = false;
            try
            {
                System.Xml.Serialization.XmlSerializer ser = CreateXmlSerializer(type);
                UTF8Encoding encoding = new UTF8Encoding();
                XmlWriter writer = GetXmlWriter(stream);
                try
                {
                    try
                    {
                        // The comment comes before the root element. XmlSerializer passes over
                        // comments on deserialize, so ReadFile still reads the file.
                        writer.WriteComment(Copyright);
                        ser.Serialize(writer, p_rgObjects);
                        // A call that returns always returns true, because every failure path
                        // throws.
                        success = true;
                    }
                    catch (Exception inner)
                    {
                        string message = "Caught Inner Exception!";
                        // This wrapper keeps the serializer error as InnerException. The outer
                        // catch then turns it into message text.
                        throw new Exception(message, inner);
                    }
                }
                finally
                {
                    if (writer != null)
                    {
                        // Close flushes the buffered XML into the stream.
                        // XmlWriterSettings.CloseOutput defaults to false, so the caller's stream
                        // stays open; CreateFile's using block disposes it.
                        writer.Close();
                        writer = null;
                    }
                }
            }
            catch (Exception ex)
            {
                string exmessage = string.Format("Serialize.CreateXMLStream() - Type {0} caused Exception {1}", type.ToString(), ex.ToString());
                throw new Exception(exmessage);
            }

            return success;
        }

        /// <summary>
        /// Static Method to read info from a .config file
        /// </summary>
        /// <param name="fileName">FileName of the source file</param>
        /// <param name="p_rgObjects">Returned Object Array</param>
        /// <param name="type">type of objects in the array</param>
        /// <returns></returns>
        public static void ReadFile(string fileName, out object p_rgObjects, System.Type type)
        {
             p_rgObjects = null;
            System.Xml.Serialization.XmlSerializer ser = CreateXmlSerializer(type);
            // A missing file throws FileNotFoundException, which is not wrapped here;
            // SolutionManifest.Load catches it and returns a new manifest. FileShare.Read allows
            // other readers but blocks writers while the file is open.
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The result is typed as object. Callers cast it: Load uses "as", so a root of
                // another type would yield null.
                p_rgObjects = ser.Deserialize(fileStream);
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            ser = null;
        }
        #endregion
    }
}
