/*
 * Builds export requests for a broker and derives local file names. CreateExportRequest checks a
 * file store token and a path, then appends an ExportFileOperation to the BrokerEngine's shared
 * ExportOps list, creating that list on first use. RemoveCentralOperationNumber drops the last
 * underscore-separated part of a file's base name and keeps the extension.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GARLAVEX.RetailFramework;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector
{
    public class FileExportProcessing
    {
        const string Backslash = "\\";
        const string AllFilesMask = "*.*";
        const string ManifestPrefix = "Manifest_";
        const string ManifestSuffix = ".xml";

        /// <summary>
        /// The broker given to the constructor. It may be null, in which case CreateExportRequest
        /// logs an error and returns false instead of queuing.
        /// </summary>
        BrokerEngine _sb;

        /// <summary>
        /// Queues a request on the broker to export the given path from the given file store.
        /// </summary>
        private bool CreateExportRequest(CentralTokens.FileStore fileStoreToken, string path)
        {
            // Validate input parameters and give some feedback on failure.
            if (path == null)
            {
                throw new ArgumentNullException("file");
            }
            // A path of only whitespace is rejected like an empty one. Path problems throw, while
            // the token and broker checks below return false.
            if (path.Trim().Length == 0)
            {
                throw new ArgumentException("path parameter is empty or blank.");
            }

            if (fileStoreToken == CentralTokens.FileStore.NullToken)
            {
                Logger.LogError(LogCategory.Debug, "ExportProcessing.CreateExportRequest", "NULL File Store Token!");
                return false;
            }

            if (_sb == null)
            {
                Logger.LogError(LogCategory.Debug, "ExportProcessing.HandleExportFileStore", "Service Broker is NULL!");
                return false;
            }

            if (_sb.ExportOps == null)
            {
                _sb.ExportOps = new List<ExportFileOperation>();
            }

            var op = new ExportFileOperation(fileStoreToken, path);
            _sb.ExportOps.Add(op);

            return true;
        }

        private string RemoveCentralOperationNumber(string localFile)
        {
            string result = null;

            if (localFile != null && localFile.Length > 0)
            {
                // Splits at the first dot, so "a_1.tar.gz" keeps ".tar.gz" as its extension. A
                // name that starts with a dot or has no dot gives null.
                int len = localFile.IndexOf(".");
                if (len > 0)
                {
                    string nameInQuestions = localFile.Substring(0, len);
                    string extension = localFile.Substring(len, localFile.Length - len);

                    String[] split;
                    split = nameInQuestions.Split('_');
                    if (split != null)
                    {
                        String name = null;
                        // Stops before the last part and skips empty parts. "Sales_Order_123.xml"
                        // gives "Sales_Order.xml" and "A__B_7.txt" gives "A_B.txt". "Report.xml"
                        // has no underscore, so name stays null and the method returns null.
                        for (int i = 0; i < split.Length - 1; i++)
                        {
                            string token = split[i];
                            if (token != null && token.Length > 0)
                            {
                                if (name == null)
                                {
                                    name = "";
                                }
                                else
                                {
                                    name += "_";
                                }
                                name += token;
                            }
                        }
                        if (name != null)
                        {
                            result = name + extension;
                        }
                    }
                }
            }

            return result;
        }

        public FileExportProcessing(BrokerEngine sb)
        {
            _sb = sb;
        }

    }
}
