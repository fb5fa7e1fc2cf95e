/*
 * Checks two GeneralFunctions helpers with no database or site behind them. One reads print-table
 * definitions out of HTML comments in a print template. The other spells an amount in words, with
 * the currency and its fraction named by the caller.
 */
using Datamate.Mediware.CAS.Core;
using Xunit;

public class CoreTests
{
  private readonly GeneralFunctions GeneralFunctions = new GeneralFunctions();

  [Fact]
  public void TableDefinitionReadsBackAsWritten()
  {
    // The comment block names the table without brackets, yet it is looked up below by the
    // bracketed placeholder. Each Field line splits on "|" into id, title, a Y/N flag read as
    // Visible, header style and item style, and empty parts come back as "".
    string Html = "<p>[Item List]</p>\r\n<!--PrintTable=Item List\r\nTableStyle=width:100%;\r\nHeaderRowStyle=color:#000;\r\n"
      + "HeaderDefaultCellStyle=padding:2px;\r\nItemRowStyle=height:18px;\r\nItemDefaultCellStyle=padding:1px;\r\n"
      + "Field=Sl#|Sl.No|Y|width:6%;|text-align:left;\r\nField=Cpt Code|CPT|N||\r\n-->";

    PrintTableList List = GeneralFunctions.GetPrintTable(Html);
    PrintTable Table = List.GetPrintTable("[Item List]");

    Assert.Equal("width:100%;", Table.TableStyle);
    Assert.Equal("color:#000;", Table.HeaderRowStyle);
    Assert.Equal("padding:2px;", Table.HeaderDefaultCellStyle);
    Assert.Equal("height:18px;", Table.ItemRowStyle);
    Assert.Equal("padding:1px;", Table.ItemDefaultCellStyle);
    Assert.Equal(2, Table.Fields.Count);
    Assert.Equal(new object[] { "Sl#", "Sl.No", true, "width:6%;", "text-align:left;" }, new object[] { Table.Fields[0].Id, Table.Fields[0].Title, Table.Fields[0].Visible, Table.Fields[0].HeaderStyle, Table.Fields[0].ItemStyle });
    Assert.Equal(new object[] { "Cpt Code", "CPT", false, "", "" }, new object[] { Table.Fields[1].Id, Table.Fields[1].Title, Table.Fields[1].Visible, Table.Fields[1].HeaderStyle, Table.Fields[1].ItemStyle });
    // A placeholder that has no PrintTable block gives null rather than an exception.
    Assert.Null(List.GetPrintTable("[Item Tax]"));
  }

  /// <summary>
  /// Amounts are rounded to the two digits asked for before they are spelled. So 0.999 becomes 1.00
  /// and gives no paise part. 12345678.05 groups as 1,23,45,678, which is read as crore, lakh,
  /// thousand and hundred.
  /// </summary>
  [Theory]
  [InlineData(1250.50, "Rupees One Thousand Two Hundred Fifty And Fifty Paise Only")]
  [InlineData(1250, "Rupees One Thousand Two Hundred Fifty Only")]
  [InlineData(0, "Rupees Zero Only")]
  [InlineData(0.999, "Rupees One Only")]
  [InlineData(12345678.05, "Rupees One Crore Twenty Three Lakh Forty Five Thousand Six Hundred Seventy Eight And Five Paise Only")]
  public void AmountInWords(decimal Amount, string Expected)
  {
    Assert.Equal(Expected, GeneralFunctions.NumberToWords(Amount, 2, "Rupees", "Paise"));
  }
}
