/*
 * Writes a short XML text through an encrypting ProtocolStream into a temp file, checks a tag name
 * can't be found in the raw file, then reads it back through a second ProtocolStream and expects
 * the original text.
 */
using Xunit;

namespace GARLAVEX.Tests
{
	public class ProtocolStreamTests
	{
		[Fact]
		public void EncryptedPackageRoundTripsAndIsNotPlainOnDisk()
		{
			string path = System.IO.Path.GetTempFileName();
			byte[] text = System.Text.Encoding.UTF8.GetBytes("<Customers><Customer><FName>Ada</FName></Customer></Customers>");
			using (var stream = new GARLAVEX.RetailFramework.IO.ProtocolStream(GARLAVEX.RetailFramework.IO.ProtocolStreamDirection.Write, path, false, true))
			{
				stream.Write(text, 0, text.Length);
			}
			Assert.DoesNotContain("FName", System.IO.File.ReadAllText(path));
			using (var stream = new GARLAVEX.RetailFramework.IO.ProtocolStream(GARLAVEX.RetailFramework.IO.ProtocolStreamDirection.Read, path, false, true))
			using (var reader = new System.IO.StreamReader(stream))
			{
				Assert.Equal("<Customers><Customer><FName>Ada</FName></Customer></Customers>", reader.ReadToEnd());
			}
		}
	}
}
