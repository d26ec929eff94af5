/*
 * Turns strings into encrypted Base64 text through DataProtector with the machine store, and back
 * again, using a fixed 32-byte array built in code as the extra input to both Encrypt and Decrypt.
 * The string overloads convert through UTF-8, catch and log any exception, and return null on
 * empty input or on failure. The byte-array overloads do the protection work and let exceptions
 * propagate. The class also compares two Base64 keys byte by byte and creates random 32-byte keys
 * as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework
{
    public class EncryptDecrypt
    {
        /// <summary>
        /// Length in bytes of both the cipher-code array and the keys made by GenerateRandomKey.
        /// </summary>
        const int iPublicKeyLength = 32;

        public EncryptDecrypt()
        {
        }

        /// <summary>
        /// Produces the same values on every call, so EncryptData and DecryptData always pass
        /// identical codes to DataProtector.
        /// </summary>
        private byte[] GetCipherCodes()
        {
            byte[] cipherCodes = new byte[iPublicKeyLength];
            for (int i = 0; i < iPublicKeyLength; i++)
            {
                if (i < 16)
                {
                    cipherCodes[i] = (byte)(133 + i);
                }
                else
                {
                    cipherCodes[i] = (byte)(103 - i);
                }
            }
            return cipherCodes;
        }



        public byte[] KeyToBytes(string key)
        {
            byte[] rgb = System.Convert.FromBase64String(key);
            return rgb;
        }



        public string BytesToKey(byte[] rgb)
        {
            string key = System.Convert.ToBase64String(rgb);
            return key;
        }



        /// <summary>
        /// Null or empty input returns null rather than an encrypted empty string, and exceptions
        /// are logged and also give null, so callers can't tell a failure from empty input.
        /// </summary>
        public string EncryptData(string strDecrypted)
        {
            string strEncrypted = null;

            try
            {
                if (strDecrypted != null)
                {
                    byte[] rgbOriginal = Encoding.UTF8.GetBytes(strDecrypted);
                    if ((rgbOriginal != null) && (rgbOriginal.Length > 0))
                    {
                        strEncrypted = this.EncryptData(rgbOriginal);
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.LogError(LogCategory.Data, "EncryptDecrypt.EncryptData", "Data Encryption Failed with exception: {0}", exc.Message);
                strEncrypted = null;
            }

            return strEncrypted;
        }


        /// <summary>
        /// Not wrapped in a try, so DataProtector errors reach the caller; the string overload is
        /// the one that catches them.
        /// </summary>
        public string EncryptData(byte[] rgbOriginal)
        {
            if (rgbOriginal == null)
            {
                return null;
            }

            DataProtector dataProtector = new DataProtector(DataProtector.Store.USE_MACHINE_STORE);
            byte[] cipherCodes = GetCipherCodes();
            byte[] rgbEncrypted = dataProtector.Encrypt(rgbOriginal, cipherCodes);

            // Base64 lets the ciphertext be stored as a text value.
            string encryptedKey = this.BytesToKey(rgbEncrypted);
            return encryptedKey;
        }


        /// <summary>
        /// A string that isn't valid Base64 throws inside the try, is logged and returns null; an
        /// empty string decodes to zero bytes and also returns null.
        /// </summary>
        public string DecryptData(string strEncrypted)
        {
            string strDecrypted = null;

            try
            {
                if (strEncrypted != null)
                {
                    byte[] rgbEncrypted = this.KeyToBytes(strEncrypted);
                    if ((rgbEncrypted != null) && (rgbEncrypted.Length > 0))
                    {
                        byte[] rgbOriginal = this.DecryptData(rgbEncrypted);
                        // An empty decrypted result gives null, not an empty string.
                        if ((rgbOriginal != null) && (rgbOriginal.Length > 0))
                        {
                            strDecrypted = Encoding.UTF8.GetString(rgbOriginal);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.LogError(LogCategory.Data, "EncryptDecrypt.DecryptData", "Data Decryption Failed with exception: {0}", exc.Message);
                strDecrypted = null;
            }

            return strDecrypted;
        }


        public byte[] DecryptData(byte[] rgbEncrypted)
        {
            if (rgbEncrypted == null)
            {
                return null;
            }

            DataProtector dataProtector = new DataProtector(DataProtector.Store.USE_MACHINE_STORE);
            byte[] cipherCodes = GetCipherCodes();
            byte[] rgbOriginal = dataProtector.Decrypt(rgbEncrypted, cipherCodes);
            return rgbOriginal;
        }


        /// <summary>
        /// Compares the decoded bytes rather than the text and returns false for null or empty
        /// keys; invalid Base64 throws FormatException, which this method does not catch.
        /// </summary>
        public bool CompareKeys(string keyA, string keyB)
        {
            //Checking for nulls...
            if ((keyA == null) || (keyB == null))
            {
                return false;
            }

            //Check the lengths
            byte[] rgbA = this.KeyToBytes(keyA);
            if ((rgbA == null) || (rgbA.Length < 1))
            {
                return false;
            }

            byte[] rgbB = this.KeyToBytes(keyB);
            if ((rgbB == null) || (rgbB.Length < 1))
            {
                return false;
            }

            if (rgbA.Length != rgbB.Length)
            {
                return false;
            }

            //check the contents
            for (int n = 0; n < rgbA.Length; n++)
            {
                if (rgbA[n] != rgbB[n])
                {
                    return false;
                }
            }

            //if it made it this far
            return true;
        }


        public bool CompareEncryption(string publicKey, string privateKey)
        {
            if ((publicKey == null) || (privateKey == null))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// The generator is a static shared by all instances and is created on the first call.
        /// Thirty-two random bytes encode to a 44-character Base64 string: 11 groups of up to three
        /// bytes, each written as four characters, with the last group padded.
        /// </summary>
        public string GenerateRandomKey()
        {
            if (randomGenerator == null)
            {
                randomGenerator = new RNGCryptoServiceProvider();
            }

            if (randomGenerator == null)
            {
                return null;
            }

            byte[] rgb = new byte[EncryptDecrypt.iPublicKeyLength];
            randomGenerator.GetBytes(rgb);

            string key = this.BytesToKey(rgb);
            return key;
        }


        private static RandomNumberGenerator randomGenerator;

    }
}
