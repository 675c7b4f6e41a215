using System;
using Cymevik.Core;
using Xunit;

public class ProductCodeTests
{
    [Fact]
    public void ParsesTheFieldsOfAKeyRequestsProductCode()
    {
        CymevikProductCode code = new CymevikProductCode("hmd-AB12--365-5");

        Assert.Equal(CymevikProductCategory.HMD, code.Product);
        Assert.Equal("AB12", code.ProductSku);
        Assert.Equal(365, code.SubscriptionLength);
        Assert.Equal(5, code.Quantity);
    }

    [Theory]
    [InlineData("HMD-AB12")]
    [InlineData("NOPE-AB12-365")]
    public void RejectsACodeWithoutThreeOrFourFieldsOrAKnownCategory(string text)
    {
        Assert.Throws<ArgumentException>(() => new CymevikProductCode(text));
    }
}
