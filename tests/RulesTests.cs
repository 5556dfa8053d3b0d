using Xunit;

namespace LanneLix.Tests
{
    public class RulesTests
    {
        [Theory]
        [InlineData("12,5", "12.50")]
        [InlineData("7", "7.00")]
        [InlineData(" 1.239 ", "1.23")]
        [InlineData("  ", "")]
        public void StrDec_GivesTwoDecimalsWithAPoint(string input, string expected)
        {
            Assert.Equal(expected, AppUtilities.StrDec(input, 2));
        }

        [Fact]
        public void PXml_FindsValues_InOrder_AndInsideAGroup()
        {
            string xml = "<a><tns:IdPoruke>1</tns:IdPoruke><g><tns:IdPoruke>2</tns:IdPoruke></g></a>";

            Assert.True(AppUtilities.PXml(xml, "<tns:IdPoruke>", "</tns:IdPoruke>", "", "", 0));
            Assert.Equal("1", XmlCursor.sMid);
            Assert.True(AppUtilities.PXml(xml, "<tns:IdPoruke>", "</tns:IdPoruke>", "", "", 1));
            Assert.Equal("2", XmlCursor.sMid);
            Assert.True(AppUtilities.PXml(xml, "<tns:IdPoruke>", "</tns:IdPoruke>", "<g>", "</g>", -1));
            Assert.Equal("2", XmlCursor.sMid);
            Assert.False(AppUtilities.PXml(xml, "<tns:Jir>", "</tns:Jir>", "", "", 0));
        }
    }
}
