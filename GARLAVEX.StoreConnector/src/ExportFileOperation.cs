/*
 * Pairs a file store token with a name, both public fields set by the constructor and left
 * writable.
 */
namespace GARLAVEX.StoreConnector
{
    public class ExportFileOperation
    {
        public CentralTokens.FileStore FileStoreToken;
        public string Name;
        public ExportFileOperation(CentralTokens.FileStore fileStoreToken, string name)
        {
            FileStoreToken = fileStoreToken;
            Name = name;
        }
    }
}
