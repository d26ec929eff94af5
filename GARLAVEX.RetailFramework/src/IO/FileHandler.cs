/*
 * Packs and unpacks files. Packing writes a header tag and then the file content XORed with a
 * CryptoRC4 keystream under a fixed key. Unpacking detects the tag, skips it and applies the same
 * transform to the remaining bytes. A file already in the requested state is copied to the target
 * unchanged.
 */
using System;
using System.IO;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework.IO
{
    public class FileHandler
    {
        #region Class constants

        /// <summary>
        /// Written and read one char at a time through BinaryWriter and BinaryReader. Since every
        /// character is ASCII, each takes one byte.
        /// </summary>
        const string HeadTag = "(!GarlavexPackage!)";

        #endregion

        #region Public methods

        public static void FilePack(string Source, string Target)
        {
            DoFilePack(ref Source, ref Target, false);
        }

        public static void FileUnpack(string Source, string Target)
        {
            DoFilePack(ref Source, ref Target, true);
        }
        #endregion

        #region Private methods

        private static void DoPackOp(BinaryReader sourceReader, BinaryWriter targetWriter, bool Unpack)
        {
            if (!Unpack)
            {
                //als het niet gaat om een unpackop dan eerst headertag schrijven  
                for (int i = 0; i < HeadTag.Length; i++)
                {
                    targetWriter.Write(HeadTag[i]);
                }
            }

            // Each Encrypt call restarts the keystream, so each 10000-byte chunk is transformed
            // separately. Pack and unpack must read in the same chunk size for the keystreams to
            // line up.
            CryptoRC4 crypto = new CryptoRC4("PACKAGE_KEY_PLACEHOLDER");
            int charnum;
            byte[] buf = new byte[10000];
            while ((charnum = sourceReader.Read(buf, 0, buf.Length)) > 0)
            {
                byte[] bufcrypt = crypto.Encrypt(buf, charnum);
                targetWriter.Write(bufcrypt, 0, bufcrypt.Length);
            }
        }

        private static void DoFilePack(ref string Source, ref string Target, bool Unpack)
        {
            try
            {
                // FileShare.None keeps other processes from opening the source while it is
                // processed.
                using (FileStream sourcestream = new FileStream(Source, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    BinaryReader sourceReader = new BinaryReader(sourcestream);

                    //bron lezen, eerst controleren op bron of bron geencrypt is  
                    bool SourceIsPackedFile = false; //nog onbekend  

                    char[] chars = sourceReader.ReadChars(HeadTag.Length);
                    // A mismatch, including a file shorter than the tag, rewinds so the whole file
                    // is transformed. A match leaves the reader just past the tag, so unpacking
                    // skips it.
                    if (HeadTag != new string(chars))
                    {
                        sourceReader.BaseStream.Seek(0, SeekOrigin.Begin);
                    }
                    else
                    {
                        //vlag header_tag = geencrypt  
                        SourceIsPackedFile = true;
                    }

                    //doelbestand en -verzameling. 
                    if ((SourceIsPackedFile && !Unpack) || (!SourceIsPackedFile && Unpack != false))
                    {
                        sourcestream.Close();
                        File.Copy(Source, Target, true);
                        return;
                    }
                    // FileMode.Create truncates an existing target.
                    using (FileStream targetstream = new FileStream(Target, FileMode.Create))
                    {
                        BinaryWriter targetWriter = new BinaryWriter(targetstream);

                        //doe de crypto operatie  
                        DoPackOp(sourceReader, targetWriter, Unpack);
                        targetWriter.Close();
                        targetstream.Close();
                    }

                    sourceReader.Close();
                    sourcestream.Close();
                }
            }
            catch (Exception e)
            {
                
                // The failure is logged with the source path and rethrown with throw, which keeps
                // the original stack trace.
                Logger.LogError(LogCategory.IO, "FileHandler.DoFilePack", "Error packing file ' {0}'.  Exception={1}", Source, e.Message);
                throw;
            }
        }

        #endregion
    }
}
