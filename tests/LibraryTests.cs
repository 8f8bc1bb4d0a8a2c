using Project.Utility;
using Xunit;

public class LibraryTests
{
    class Holder { public string name; public int[] values; }

    [Fact]
    public void HelperMethodsFormatTrimAndCopy()
    {
        // 3725 s is 1 h 2 min 5 s; 93600 s shows as 26 hours, so hours are not wrapped at 24.
        Assert.Equal("01:02:05", HelperMethods.TimeToString(3725));
        Assert.Equal("26:00:00", HelperMethods.TimeToString(93600));
        Assert.Equal("abc", HelperMethods.TrimStringToDot("abc", 3));
        // Text longer than the limit is cut to that many characters and gets "..."; text exactly
        // at the limit is returned unchanged.
        Assert.Equal("ab...", HelperMethods.TrimStringToDot("abcd", 2));
        var source = new Holder { name = "x", values = new[] { 1, 2 } };
        var copy = HelperMethods.CopyJsonObj(source);
        Assert.NotSame(source.values, copy.values);
        Assert.Equal(source.values, copy.values);
    }

    [Fact]
    public void CloneJsonCopiesDeepAndKeepsNull()
    {
        var source = new Holder { name = "x", values = new[] { 3 } };
        var copy = source.CloneJson();
        copy.values[0] = 4;
        Assert.Equal(3, source.values[0]);
        // A null source gives null rather than throwing.
        Assert.Null(ObjectCopier.CloneJson<Holder>(null));
    }

    [Fact]
    public void MethodExtensionsRemoveQuotesAndRoundToTwoDecimals()
    {
        Assert.Equal("abc", "\"a\"b\"c".RemoveQuotes());
        Assert.Equal(1.23f, 1.2345f.TwoDecimals());
        // 2.499 rounds up to 2.50, which compares equal to 2.5f.
        Assert.Equal(2.5f, 2.499f.TwoDecimals());
    }

    /// <summary>
    /// Thousands, millions and billions get K, M and B with trailing zeros dropped: 1500 is 1.5K,
    /// 2000000 is 2M.
    /// </summary>
    [Theory]
    [InlineData(999UL, "999")]
    [InlineData(1500UL, "1.5K")]
    [InlineData(2000000UL, "2M")]
    [InlineData(3400000000UL, "3.4B")]
    public void AbbrevateNumber(ulong number, string text) => Assert.Equal(text, Utility.AbbrevateNumber(number));
}
