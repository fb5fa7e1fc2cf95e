/*
 * Fills print templates and supplies their helpers. HospitalInformation puts hospital details from
 * the database into a template string. NumberToWords spells an amount on the Indian scale, through
 * the recursive Words and the read-only word tables. AddToLogFile appends timestamped lines to a
 * configured file. GetPrintTable parses table definitions out of a template's HTML comments into a
 * PrintTableList keyed by bracketed name. The methods share only the read-only tables, so they can
 * be called in any order.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace Datamate.Mediware.CAS.Core
{
  public class GeneralFunctions
  {
    private static readonly string[] Units = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
    /// <summary>
    /// Indexed by the tens digit; the first two entries are empty because Words takes numbers below
    /// 20 from Units instead.
    /// </summary>
    private static readonly string[] Tens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };
    /// <summary>
    /// Ascending, so Words can step down from the largest; each size pairs by index with the name
    /// in ScaleNames.
    /// </summary>
    private static readonly long[] ScaleSizes = { 100, 1000, 100000, 10000000 };
    private static readonly string[] ScaleNames = { "Hundred", "Thousand", "Lakh", "Crore" };

    // Fills the template's hospital placeholders from the first hospital (by MHC_CODE) of HOSPITALMAST.
    public void HospitalInformation(ref string html)
    {
      // Rows[0] throws when HOSPITALMAST has no rows; LIMIT 1 means at most one row comes back.
      DataRow Hospital = SqlHelper.GetDataTable("SELECT MHC_NAME, MHC_ADD1, MHC_ADD2, MHC_ADD3, MHC_PHONE, MHC_EMAIL, MHC_GSTIN FROM HOSPITALMAST ORDER BY MHC_CODE LIMIT 1").Rows[0];

      // Replace swaps every occurrence of a placeholder, a NULL column becomes an empty string
      // through DBNull's ToString, and the ref parameter hands the new string back to the caller.
      html = html.Replace("[HospitalName]", Hospital["MHC_NAME"].ToString())
        .Replace("[HospitalAddress1]", Hospital["MHC_ADD1"].ToString())
        .Replace("[HospitalAddress2]", Hospital["MHC_ADD2"].ToString())
        .Replace("[HospitalAddress3]", Hospital["MHC_ADD3"].ToString())
        .Replace("[HospitalPhone]", Hospital["MHC_PHONE"].ToString())
        .Replace("[HospitalEmail]", Hospital["MHC_EMAIL"].ToString())
        .Replace("[HospitalGstin]", Hospital["MHC_GSTIN"].ToString());
    }

    // The amount in words on the Indian scale (Thousand, Lakh, Crore), e.g. "Rupees One Thousand Two Hundred Fifty And Fifty Paise Only".
    public string NumberToWords(decimal amount, int decimals, string currency, string coin)
    {
      // Math.Round on a decimal rounds halves to even, so 2.345 at 2 decimals becomes 2.34 before
      // it is split.
      decimal Rounded = Math.Round(amount, decimals);
      decimal Whole = decimal.Truncate(Rounded);
      // Scales the fractional part to whole minor units: 105000.07 with 2 decimals gives Whole
      // 105000 and Fraction 7, which read as "One Lakh Five Thousand" and "Seven".
      long Fraction = (long)((Rounded - Whole) * (decimal)Math.Pow(10, decimals));

      // A zero fraction drops the whole " And ... coin" part, so 12.00 reads as currency + "
      // Twelve Only".
      return currency + " " + Words((long)Whole) + (Fraction == 0 ? "" : " And " + Words(Fraction) + " " + coin) + " Only";
    }

    private static string Words(long Number)
    {
      if (Number < 20)
      {
        return Units[Number];
      }

      if (Number < 100)
      {
        return Tens[Number / 10] + (Number % 10 == 0 ? "" : " " + Units[Number % 10]);
      }

      // Starts at Crore and steps down to the largest scale not above Number; Number is at least
      // 100 here, so the loop stops at Hundred at the latest.
      int Scale = ScaleSizes.Length - 1;

      while (Number < ScaleSizes[Scale])
      {
        Scale--;
      }

      // Splits into a count of that scale and a remainder, both spelled recursively: 1250 gives
      // Words(1) + " Thousand" + Words(250), that is "One Thousand Two Hundred Fifty"; counts of
      // 100 Crore or more recurse the same way, as in "One Hundred Crore".
      long Rest = Number % ScaleSizes[Scale];
      return Words(Number / ScaleSizes[Scale]) + " " + ScaleNames[Scale] + (Rest == 0 ? "" : " " + Words(Rest));
    }

    // Appends a dated entry to the file of the appSetting "LogFile" (relative to the application's folder).
    public void AddToLogFile(string message)
    {
      // A missing LogFile setting makes Path.Combine throw ArgumentNullException, and an absolute
      // path in the setting replaces the base folder.
      string LogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["LogFile"]);
      // Creates any missing folders so that the append can succeed; it does nothing when they
      // already exist.
      Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
      File.AppendAllText(LogFile, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + message + Environment.NewLine);
    }

    public void AddToLogFile(string message, Exception ex)
    {
      AddToLogFile(message + " ; " + ex.Message + " ; " + ex.StackTrace);
    }

    // Reads the template's table definitions, each an HTML comment:
    //   <!--PrintTable=Item List
    //   TableStyle=...  HeaderRowStyle=...  HeaderDefaultCellStyle=...  ItemRowStyle=...  ItemDefaultCellStyle=...  (one a line)
    //   Field=Id|Title|Y or N (visible)|HeaderStyle|ItemStyle  (one line a field, in order)
    //   -->
    public PrintTableList GetPrintTable(string html)
    {
      PrintTableList List = new PrintTableList();

      // The lazy groups take the table name up to the first newline and the body up to the first
      // closing -->, and Singleline lets the body span lines.
      foreach (Match Definition in Regex.Matches(html, @"<!--PrintTable=(.*?)\n(.*?)-->", RegexOptions.Singleline))
      {
        PrintTable Table = new PrintTable();

        // Multiline anchors each key=value to its own line, and the trailing \s* also takes a
        // carriage return, so CRLF templates parse the same; keys the switch does not know are
        // ignored, and a repeated style key keeps its last value.
        foreach (Match Line in Regex.Matches(Definition.Groups[2].Value, @"^\s*(\w+)=(.*?)\s*$", RegexOptions.Multiline))
        {
          string Value = Line.Groups[2].Value;

          switch (Line.Groups[1].Value)
          {
            case "TableStyle":
              Table.TableStyle = Value;
              break;
            case "HeaderRowStyle":
              Table.HeaderRowStyle = Value;
              break;
            case "HeaderDefaultCellStyle":
              Table.HeaderDefaultCellStyle = Value;
              break;
            case "ItemRowStyle":
              Table.ItemRowStyle = Value;
              break;
            case "ItemDefaultCellStyle":
              Table.ItemDefaultCellStyle = Value;
              break;
            case "Field":
              string[] Parts = Array.ConvertAll(Value.Split('|'), Part => Part.Trim());
              // A Field line needs all five parts or the indexing throws; Visible is true only for
              // an exact "Y" after trimming.
              Table.Fields.Add(new PrintField { Id = Parts[0], Title = Parts[1], Visible = Parts[2] == "Y", HeaderStyle = Parts[3], ItemStyle = Parts[4] });
              break;
          }
        }

        // The brackets make the key match the placeholder form, Trim also removes a carriage
        // return that precedes the newline, and a later definition with the same name replaces an
        // earlier one.
        List.Tables["[" + Definition.Groups[1].Value.Trim() + "]"] = Table;
      }

      return List;
    }
  }
}
