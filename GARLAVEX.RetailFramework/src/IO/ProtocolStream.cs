/*
 * Wraps a protocol file as a one-direction Stream that can encrypt with RC4 using a fixed key. In
 * write mode it creates the file, can write a plain-text package tag, and then routes writes
 * through a CryptoStream. In read mode it opens the file, skips the tag bytes when asked, and
 * reads through a matching CryptoStream. Stream members delegate to the outermost stream, and
 * Dispose closes the crypto layer before the file.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace GARLAVEX.RetailFramework.IO
{
	/// <summary>
	/// This class provides packaging for protocol IO
	/// </summary>
	public class ProtocolStream : Stream
	{
		/// <summary>
		/// Written ahead of the encrypted body; readers skip exactly its UTF-8 byte count, so both
		/// sides must use the same tag.
		/// </summary>
		private const string encryptTag = "(!GarlavexPackage!)";
		private const string key = "PLACEHOLDER_PROTOCOL_KEY";

		public ProtocolStream(ProtocolStreamDirection streamType, string path, bool compress, bool encrypt) : this(streamType, path, compress, encrypt, true)
		{
		}

		public ProtocolStream(ProtocolStreamDirection streamType, string path, bool compress, bool encrypt, bool includePackageBytes)
		{
			this.streamType = streamType;
			if (streamType == ProtocolStreamDirection.Read)
			{
				fileStream = File.OpenRead(path);
				stream = fileStream;

				if (includePackageBytes)
				{
					if (encrypt)
					{
						// Consumes exactly the tag's byte count so that the crypto stream starts
						// at the first encrypted byte.
						int count = Encoding.UTF8.GetByteCount(encryptTag);
						byte[] buffer = new byte[count];
						
						stream.Read(buffer, 0, count);
						string header = Encoding.UTF8.GetString(buffer, 0, count);
					}
				}

				if (encrypt)
				{
					rc4 = new RC4CryptoServiceProvider();
					// Read mode builds its transform with CreateEncryptor and the same key as
					// write mode.
					cryptoStream = new CryptoStream(fileStream, rc4.CreateEncryptor(key), CryptoStreamMode.Read);
					stream = cryptoStream;
				}
			}
			else // write stream
			{
				// FileMode.Create truncates an existing file, and FileShare.None locks it for the
				// life of the stream.
				fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
				stream = fileStream;

				if (encrypt)
				{
					if (includePackageBytes)
					{
						byte[] packageHeader = Encoding.UTF8.GetBytes(encryptTag);
						// The tag is written in clear, before the crypto stream is attached.
						stream.Write(packageHeader, 0, packageHeader.Length);
					}				

					rc4 = new RC4CryptoServiceProvider();
					cryptoStream = new CryptoStream(stream, rc4.CreateEncryptor(key), CryptoStreamMode.Write);
					stream = cryptoStream;
				}
			}
		}

		public override bool CanRead
		{
			get { return streamType == ProtocolStreamDirection.Read; }
		}

		public override bool CanSeek
		{
			get 
			{ 
				// A CryptoStream cannot seek, so an encrypted stream reports false even though the
				// file underneath could.
				if (cryptoStream != null)
				{
					return false;
				}

				return stream.CanSeek; 
			}
		}

		public override bool CanWrite
		{
			get { return streamType == ProtocolStreamDirection.Write; }
		}

		public override void Flush()
		{
			stream.Flush();
		}

		public override long Length
		{
			get { return stream.Length; }
		}

		public override long Position
		{
			get { return stream.Position; }
			set { stream.Position = value; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int result = stream.Read(buffer, offset, count);
			string data = Encoding.ASCII.GetString(buffer, 0, result);

			return result;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			if (!CanSeek)
			{
				throw new NotSupportedException("Stream does not support seek operations");
			}

			return stream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			stream.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			stream.Write(buffer, offset, count);
		}

		protected override void Dispose(bool disposing)
		{
			if (stream != null)
			{
				// Closing the CryptoStream flushes its final block into the file, so it must close
				// before fileStream; the fields are then nulled, so a second Dispose does nothing
				// beyond the base call.
				stream.Flush();
			}
			
			if (cryptoStream != null)
			{
				cryptoStream.Close();
			}

			if (fileStream != null)
			{
				fileStream.Close();
			}

			stream = null;
			cryptoStream = null;
			fileStream = null;
			
			base.Dispose (disposing);
		}

		private Stream stream;
		private FileStream fileStream;
		private CryptoStream cryptoStream;
		private RC4CryptoServiceProvider rc4;
		private ProtocolStreamDirection streamType;
	}
}
