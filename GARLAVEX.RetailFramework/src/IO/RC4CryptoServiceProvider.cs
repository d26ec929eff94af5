/*
 * Provides a keyed byte-stream transform in which the key schedules a 255-entry permutation table
 * and each input byte is XORed with a keystream byte drawn from a working copy of that table. The
 * provider returns the same transform type for both directions, since XORing with the same
 * keystream twice restores the input. Index positions, the working copy and a byte counter persist
 * between calls, so successive block calls continue one keystream. Every 10000 bytes the working
 * copy and indices are restarted from the keyed table.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace GARLAVEX.RetailFramework.IO
{
#region RC4CryptoServiceProvider

	/// <summary>
	/// Summary description for RC4CryptoServiceProvider.
	/// </summary>
	public class RC4CryptoServiceProvider
	{
		#region Methods
		public ICryptoTransform CreateEncryptor(string key)
		{
			// The key is scheduled again here, so each transform returned starts at the beginning
			// of its keystream.
			return new RC4CryptoTransform(key);
		}

		/// <summary>
		/// Decryption returns the same transform as encryption, because XORing a byte twice with
		/// the same keystream byte gives back the original byte.
		/// </summary>
		public ICryptoTransform CreateDecryptor(string key)
		{
			return new RC4CryptoTransform(key);
		}
		#endregion
	}

#endregion

#region RC4CryptoTransform

	/// <summary>
	/// Summary description for RC4CryptoTransform.
	/// </summary>
	public class RC4CryptoTransform : ICryptoTransform, IDisposable
	{
		#region Private members - Class Members

		/// <summary>
		/// Table length and modulus for all index arithmetic, so indices and table entries stay
		/// within 0 to 254.
		/// </summary>
		private static int m_BoxLen = 255;
		/// <summary>
		/// Key-scheduled permutation, filled by the constructor and not changed afterwards;
		/// Transform works on a copy of it.
		/// </summary>
		private byte[] m_Box = new byte[m_BoxLen];
		private string m_EncryptionKeyAscii = "";
		private string m_EncryptionKeyUcode = "";
		private Encoding m_EncDefault = Encoding.Default;

		/// <summary>
		/// iSave and jSave carry the two keystream indices from one Transform call to the next.
		/// </summary>
		private int iSave;
		private int jSave;
		/// <summary>
		/// Counts bytes across all calls and decides when the working table is restarted.
		/// </summary>
		private long accumulatedBytes = 0;
		private byte[] localBox;

		#endregion

		#region Constructors

		internal RC4CryptoTransform(string key)
		{
			m_EncryptionKeyUcode = key;
			long j = 0;
			Encoding uni = Encoding.Unicode;
			Encoding asc = Encoding.ASCII;
			// The key string is converted to ASCII bytes, then back to characters, for use in the
			// key schedule.
			byte[] ucodeEncryptionKeyBytes = Encoding.Convert(uni, asc, uni.GetBytes(m_EncryptionKeyUcode));
			char[] asciiEncryptionKeyChars =
				new char[asc.GetCharCount(ucodeEncryptionKeyBytes, 0, ucodeEncryptionKeyBytes.Length)];
			asc.GetChars(ucodeEncryptionKeyBytes, 0, ucodeEncryptionKeyBytes.Length, asciiEncryptionKeyChars, 0);
			m_EncryptionKeyAscii = new string(asciiEncryptionKeyChars);
			// The key characters are cycled: with key "ab", position 2 uses 'a' again.
			long intLength = m_EncryptionKeyUcode.Length;
			int i;

			for (i = 0; i < m_BoxLen; i++)
			{
				m_Box[i] = (byte) i;
			}

			for (i = 0; i < m_BoxLen; i++)
			{
				// Example for i = 0 with key "a": box[0] is 0 and 'a' is 97, so j = 97 and entries
				// 0 and 97 are swapped.
				j = (j + m_Box[i] + asciiEncryptionKeyChars[i % intLength]) % m_BoxLen;
				byte temp = m_Box[i];
				m_Box[i] = m_Box[j];
				m_Box[j] = temp;
			}
		}
		#endregion

		#region Properties

		public bool CanReuseTransform
		{
			get { return true; }
		}

		public bool CanTransformMultipleBlocks
		{
			get { return true; }
		}

		public int InputBlockSize
		{
			get { return 4096; }
		}

		public int OutputBlockSize
		{
			get { return 4096; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Uses a fresh transform, so the output does not depend on earlier calls and the same key
		/// and value always give the same string.
		/// </summary>
		public static string TransformString(string key, string value)
		{
			RC4CryptoTransform enc = new RC4CryptoTransform(key);
			byte[] enValues = Encoding.Default.GetBytes(value);
			byte[] outValues = new byte[enValues.Length];
			enc.Transform(enValues, 0, enValues.Length, outValues, 0);
			return Encoding.Default.GetString(outValues);
		}

		/// <summary>
		/// Output is written in place in outputBuffer, and the return value is always inputCount.
		/// </summary>
		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			return this.Transform(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
		}

		/// <summary>
		/// Allocates exactly inputCount bytes, so the result has the same length as the input
		/// slice.
		/// </summary>
		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] bbOut = new byte[inputCount];
			this.Transform(inputBuffer, inputOffset, inputCount, bbOut, 0);
			return bbOut;
		}

		private int Transform(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// Only the space left in the output buffer is checked; the input range is not checked
			// here.
			if (inputCount > outputBuffer.Length - outputOffset)
			{
				throw new ArgumentOutOfRangeException("bad mojo");
			}

			int i = 0;
			int ii = this.iSave;
			int jj = this.jSave;

			while (i++ < inputCount)
			{
				// The counter is 0 before the first byte, so the working copy is created here. A
				// 12000-byte call restarts before byte 1 and again before byte 10001.
				if (accumulatedBytes % 10000 == 0)
				{
					this.localBox = new byte[m_BoxLen];
					this.m_Box.CopyTo((Array) localBox, 0);
					ii = 0;
					jj = 0;
				}

				accumulatedBytes++;

				ii = (ii + 1) % m_BoxLen;
				jj = (jj + localBox[ii]) % m_BoxLen;
				byte temp = localBox[ii];
				localBox[ii] = localBox[jj];
				localBox[jj] = temp;
				byte a = inputBuffer[inputOffset++];
				// The keystream byte is chosen by the sum of the two swapped entries, taken mod
				// 255, and is then XORed with the input byte.
				byte b = localBox[(localBox[ii] + localBox[jj]) % m_BoxLen];
				outputBuffer[outputOffset++] = (byte) (a ^ b);
			}

			// The indices are saved so that the next call continues the same keystream and does
			// not restart it.
			this.iSave = ii;
			this.jSave = jj;

			return inputCount;
		}

		#endregion

#region IDisposable trash
		/// <summary>
		/// The transform holds only managed arrays, so there is nothing to release.
		/// </summary>
		public void Dispose()
		{
		}
		#endregion

	}
	#endregion
}
