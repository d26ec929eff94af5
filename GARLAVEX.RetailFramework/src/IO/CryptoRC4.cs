/*
 * Implements an RC4-style stream cipher. The constructor mixes the key into a permutation box.
 * Encrypt runs on a copy of that box, builds a byte keystream from it and XORs it with the input.
 * Every call starts from the same initial box, so applying Encrypt twice with the same key
 * restores the original bytes.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace GARLAVEX.RetailFramework.IO
{
    public class CryptoRC4
    {
        #region Class constants

        /// <summary>
        /// The box holds the values 0 to 254, and all index arithmetic is taken modulo this length.
        /// </summary>
        static int m_BoxLen = 255; //RC4 operaties op Bytes, kan dus max 255 als waarde hebben  

        #endregion

        #region Internal data

        byte[] m_Box = new byte[m_BoxLen];
        string m_EncryptionKeyAscii = "";
        string m_EncryptionKeyUcode = "";
        Encoding m_EncDefault = Encoding.Default;

        #endregion

        #region Construction
        public CryptoRC4(string key)
        {
            m_EncryptionKeyUcode = key;

            long a = 0;
            Encoding nDE = Encoding.Unicode;
            Encoding nEN = Encoding.ASCII;

            // The key is converted to ASCII, so characters outside ASCII become the encoder's
            // replacement character before they are mixed in.
            byte[] qAsciiKey = Encoding.Convert(nDE, nEN, nDE.GetBytes(m_EncryptionKeyUcode));
            char[] qCharKey = new char[nEN.GetCharCount(qAsciiKey, 0, qAsciiKey.Length)];
            nEN.GetChars(qAsciiKey, 0, qAsciiKey.Length, qCharKey, 0);


            m_EncryptionKeyAscii = new string(qCharKey);
            long key_length = m_EncryptionKeyUcode.Length;

            //initialisatie van de Box met waarden '0 tot m_BoxLen'  
            //de ontvanger initialiseert zijn box op dezelfde wijze
            for (int i = 0; i < m_BoxLen; i++)
                m_Box[i] = (byte)i;

            // The key schedule adds each box value and a key character, repeated cyclically over
            // the key, into the running index a, then swaps the two box entries.
            for (int i = 0; i < m_BoxLen; i++)
            {
                a = (a + (long)m_Box[i] + (long)qCharKey[i % key_length]) % m_BoxLen;
                byte temp = m_Box[i]; //box swappen  
                m_Box[i] = m_Box[a]; //box swappen  
                m_Box[a] = temp; //box swappen  
            }
        }
        #endregion

        #region Public methods

        public string EncryptionKey
        {
            get
            {
                return m_EncryptionKeyUcode;
            }
        }

        /// <summary>
        /// Encoding.Default is the machine's default code page, so the same text can give different
        /// bytes on different machines.
        /// </summary>
        public byte[] Encrypt(string Buffer)
        {
            byte[] buf = m_EncDefault.GetBytes(Buffer);
            return Encrypt(buf, buf.Length);
        }

        public byte[] Encrypt(byte[] Buffer, int length)
        {
            byte[] buffercrypt = new byte[length];
            // A working copy leaves m_Box untouched. As a result, each call restarts the keystream
            // from its beginning.
            byte[] box = new byte[m_BoxLen];
            m_Box.CopyTo(box, 0);

            int y = 0; //loop voor Buffer  
            int x = 0; //loop voor box  
            int z = 0; //loop voor box  

            for (y = 0; y < length; y++)
            {
                // z steps through the box while x accumulates box values. The output byte is taken
                // from box[(box[z] + box[x]) % length].
                z = (z + 1) % m_BoxLen;
                x = (x + box[z]) % m_BoxLen;

                //box swappen  
                byte temp = box[z];
                box[z] = box[x];
                box[x] = temp;

                //leesindexering van eerste paramater  
                byte plain = Buffer[y];

                //pseudo randomgenerator  
                byte pseudo = box[(box[z] + box[x]) % m_BoxLen];

                //xor-veld samenstellen  
                buffercrypt[y] = (byte)(plain ^ pseudo);
            } //loop lengte Buffer  
            return buffercrypt;
        }
        #endregion
    }

}
