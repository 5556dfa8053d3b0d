/*
 * Checks three AppUtilities helpers that need no fixtures: formatting decimal strings, building a
 * DataTable from a column-spec string, and finding tag values in XML text with PXml, which leaves
 * its result in XmlCursor.sMid.
 */
using Xunit;

namespace LanneLix.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// StrDec accepts a comma or a point, trims spaces and truncates instead of rounding: "
        /// 1.239 " gives 1.23. Blank input gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("12,5", "12.50")]
        [InlineData("7", "7.00")]
        [InlineData(" 1.239 ", "1.23")]
        [InlineData("  ", "")]
        [InlineData("12.", "12.00")]
        public void StrDec_GivesTwoDecimalsWithAPoint(string input, string expected)
        {
            Assert.Equal(expected, AppUtilities.StrDec(input, 2));
        }

        [Fact]
        public void StrToDataTableN_TakesEachDefaultAfterTheColon()
        {
            // The spec is comma-separated name=type:default entries; a missing or empty default
            // gives the type's empty value, as x, f and y show.
            System.Data.DataTable dt = AppUtilities.strToDataTableN("n=I:5,s=S:ab,f=b:,x=S,y=B:");

            Assert.Equal(5, dt.Columns["n"].DefaultValue);
            Assert.Equal("ab", dt.Columns["s"].DefaultValue);
            Assert.Equal(false, dt.Columns["f"].DefaultValue);
            Assert.Equal("", dt.Columns["x"].DefaultValue);
            Assert.Equal(new byte[0], dt.Columns["y"].DefaultValue);
        }

        [Fact]
        public void PXml_FindsValues_InOrder_AndInsideAGroup()
        {
            string xml = "<a><tns:IdPoruke>1</tns:IdPoruke><g><tns:IdPoruke>2</tns:IdPoruke></g></a>";

            // The last argument picks the occurrence, 0 for the first and 1 for the second. With
            // group start and end tags and -1, the search stays inside the group.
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
