/*
 * Runs printdisbill.aspx through the started site and checks the text pdftotext extracts from its
 * PDF, as well as the Excel export, the tax summary and the empty reply for a bad request. Some
 * tests change a database row or the template file and put it back in finally. The print count
 * also carries over between requests, so order and isolation come from the shared "Site"
 * collection.
 */
using System.IO;
using System.Net.Http;
using Datamate.Mediware.CAS.Core;
using Datamate.Mediware.CAS.Domain;
using Xunit;

// The jobs as a user runs them: signed in through the sign-in page, the print's URL opened on the running site.
[Collection("Site")]
public class SiteTests
{
  /// <summary>
  /// Bill S1 of patient IP1; the tests append SplitBill and ExcelPrint flags to it.
  /// </summary>
  private const string BillUrl = "/Admin/printdisbill.aspx?slno=S1&ipno=IP1";

  [Fact]
  public void PrintsTheDischargeBillAsPdfAndMarksLaterCopiesDuplicate()
  {
    // Sets the count back to 0, which DomainTests may have left at 7, so this print counts as the
    // original.
    new IpDischargeBillBLL().UpdateBillForPrint("S1", "S", 0);
    string Text = TestSite.PdfText("U1", BillUrl);

    foreach (string Expected in new[] { "City Care Hospital", "Mr.John Mathew/45Y/M", "Dr.Anil Menon", "Star Health", "Room Rent", "3,000.00", "Laboratory",
      "Tablets", "1,108.00", "Injections", "6,100.00", "6,000.00", "225.00", "1,500.00", "Patient Payable", "4,625.00", "4,500.00",
      "Rupees Four Thousand Five Hundred Only", "Amount Received", "Printed By: Asha Nair" })
    {
      Assert.Contains(Expected, Text);
    }

    Assert.DoesNotContain("Duplicate Bill", Text);
    // No "[" left means every template placeholder was filled.
    Assert.DoesNotContain("[", Text);
    // The second print by U1 is marked as a duplicate. U2 has ALLOW_ORIGINAL_DISCHARGE_PRINT, as
    // DomainTests shows, so U2's print is not marked.
    Assert.Contains("Duplicate Bill", TestSite.PdfText("U1", BillUrl));
    Assert.DoesNotContain("Duplicate Bill", TestSite.PdfText("U2", BillUrl));
  }

  [Fact]
  public void PrintsABillRowWhoseDiscountNetAndTaxAreNull()
  {
    string Text;

    try
    {
      // Null discount, net and tax must print as 0.00. The finally block restores the TestData
      // values so later tests see the bill unchanged.
      SqlHelper.ExecuteNonQuery("update DISCHARGEDETAIL set DSN_DISCOUNT = NULL, DSN_NET = NULL, DSN_TOTTAX = NULL where HD_CODE = 'RM'");
      Text = TestSite.PdfText("U1", BillUrl);
    }
    finally
    {
      SqlHelper.ExecuteNonQuery("update DISCHARGEDETAIL set DSN_DISCOUNT = 0, DSN_NET = 3000, DSN_TOTTAX = 0 where HD_CODE = 'RM'");
    }

    // With -layout extraction, the row's amounts sit on one line separated by spaces.
    Assert.Matches(@"Room Rent\s+3,000.00\s+0.00\s+0.00\s+0.00\s+0.00", Text);
  }

  [Fact]
  public void SplitPrintShowsTheCreditBillsAndThePayableNetOfThem()
  {
    string Text = TestSite.PdfText("U1", BillUrl + "&SplitBill=Y");

    Assert.Matches(@"DIET CREDIT BILL SUMMARY\s+1\s+03/12/2026\s+DB1\s+400\s+Total\s+400.00\s+Advance\s+400.00\s+Balance\s+0.00\s+PHARMACY CREDIT BILL SUMMARY", Text);
    Assert.Matches(@"PB1\s+1500\s+Total\s+1,500.00\s+Medicine Return\s+100.00\s+Advance\s+1,100.00\s+Balance\s+300.00", Text);
    // The pharmacy credit bill leaves 1500 - 100 - 1100 = 300 unpaid and the diet bill 0, so the
    // payable drops from 4,625.00 to 4,325.00.
    Assert.Matches(@"Patient Payable\s+4,325.00", Text);
    Assert.DoesNotContain("Tablets", Text);
    Assert.DoesNotContain("[", Text);
  }

  [Fact]
  public void ExportsTheFilledBillToExcel()
  {
    // The export comes back as an attachment whose body is text, so amounts can be searched in it
    // directly.
    HttpResponseMessage Response = TestSite.Open("U1", BillUrl + "&ExcelPrint=Y");
    string Body = Response.Content.ReadAsStringAsync().Result;

    Assert.Equal("application/vnd.ms-excel", Response.Content.Headers.ContentType.MediaType);
    Assert.Equal("attachment", Response.Content.Headers.ContentDisposition.DispositionType);
    Assert.Contains("Room Rent", Body);
    Assert.Contains("4,625.00", Body);
  }

  [Fact]
  public void GstTemplatePrintsTheTaxSummaryByTaxCode()
  {
    string Template = Path.Combine(TestSite.Root, "src/Output/Web/Html/PrintDisbillhtml.htm");
    string Original = File.ReadAllText(Template);
    string Text;

    try
    {
      // Adds the Gstsplit marker and an [Item Tax] placeholder after the item list, and restores
      // the file afterwards.
      File.WriteAllText(Template, Original.Replace("[Item List]", "[Item List]<!--[Gstsplit=Y]-->[Item Tax]"));
      Text = TestSite.PdfText("U1", BillUrl);
    }
    finally
    {
      File.WriteAllText(Template, Original);
    }

    // 12% on 1,500.00 gives 180.00, split into two halves of 90.00, and 5% on 900.00 gives 45.00,
    // split into 22.50 and 22.50.
    Assert.Matches(@"12%\s+1,500.00\s+90.00\s+90.00\s+180.00", Text);
    Assert.Matches(@"5%\s+900.00\s+22.50\s+22.50\s+45.00", Text);
  }

  [Fact]
  public void UnknownBillOrNoSignInSendsNoPdfAndLogsIt()
  {
    HttpResponseMessage Unknown = TestSite.Open("U1", "/Admin/printdisbill.aspx?slno=NOBILL&ipno=IP1");
    // ANONYMOUS only tags this request so it can be found in the log.
    HttpResponseMessage Anonymous = TestSite.Open(null, "/Admin/printdisbill.aspx?slno=S1&ipno=ANONYMOUS");

    Assert.Equal(0, Unknown.Content.ReadAsByteArrayAsync().Result.Length);
    Assert.Equal(0, Anonymous.Content.ReadAsByteArrayAsync().Result.Length);
    Assert.Contains("slno=NOBILL", File.ReadAllText(TestSite.LogFile));
    Assert.Contains("ipno=ANONYMOUS", File.ReadAllText(TestSite.LogFile));
  }
}
