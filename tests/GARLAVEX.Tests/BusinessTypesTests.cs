using GARLAVEX.RetailFramework.BusinessTypes;
using Xunit;

namespace GARLAVEX.Tests
{
	public class BusinessTypesTests
	{
		[Fact]
		public void NullRulesOfIdsAndStrings()
		{
			Assert.True(BusinessId.NullId(null));
			Assert.True(BusinessId.NullId(new BusinessId()));
			Assert.False(BusinessId.NullId(new BusinessId(7)));
			Assert.Equal("{Null}", BusinessId.ToString(BusinessId.Null));
			Assert.True(BusinessString.IsNullOrEmpty(BusinessString.Empty));
			Assert.True(BusinessType.IsNull(new BusinessString()));
			Assert.False(BusinessType.IsNull(BusinessString.Empty));
			Assert.Equal("{Null}", BusinessString.ToString(null));
		}

		[Fact]
		public void ConversionsAndComparisons()
		{
			BusinessId id = 12;
			Assert.True(id == 12);
			Assert.True(id == new BusinessId(12));
			Assert.False(id == (BusinessId)null);
			string text = new BusinessString("abc");
			Assert.Equal("abc", text);
			BusinessMoney money = new BusinessMoney(10m) - new BusinessMoney(2.5m);
			Assert.Equal(7.5m, (decimal)money);
			BusinessQuantity qty = new BusinessQuantity(1f) + new BusinessQuantity(2f);
			Assert.Equal(3f, (float)qty);
		}
	}
}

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
