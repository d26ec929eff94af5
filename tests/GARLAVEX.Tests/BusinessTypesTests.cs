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
