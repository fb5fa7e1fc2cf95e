/*
 * Calls IpDischargeBillBLL and MenuBLL directly on the database that TestSite builds from
 * TestData.sql and checks the rows they return. Being in the "Site" collection makes these tests
 * run one at a time with SiteTests. This matters because the print count written here is the one
 * the site reads when it prints.
 */
using System.Data;
using System.Linq;
using Datamate.Mediware.CAS.Domain;
using Xunit;

[Collection("Site")]
public class DomainTests
{
  private readonly IpDischargeBillBLL Bill = new IpDischargeBillBLL();

  /// <summary>
  /// Joins the column's values in row order with commas, so each assertion checks both which rows
  /// come back and their order.
  /// </summary>
  private static string Column(DataTable Table, string Name)
  {
    return string.Join(",", Table.Rows.Cast<DataRow>().Select(Row => Row[Name].ToString()));
  }

  [Fact]
  public void SearchResultFiltersHiddenHeadsBystanderRentsAndSplitBills()
  {
    DataTable Heads = Bill.SearchResult("S1", "", "S", "N", false, "N");
    Assert.Equal("DT,HX,LB,PH,RM", Column(Heads, "hd_CODE"));
    Assert.Equal("400,200,1000,1500,3000", Column(Heads, "GROSS"));
    // NET summed over the rows that are neither PH nor DT gives 200 + 1000 + 3000 = 4100.
    Assert.Equal(4100d, Heads.Compute("sum(NET)", "Pc_Code <> 'PH' and Pc_Code <> 'DT'"));
    // Compared with the first call, "Y" as the fourth argument drops HX, true as the fifth adds
    // BY, and "Y" as the sixth drops DT and PH.
    Assert.Equal("DT,LB,PH,RM", Column(Bill.SearchResult("S1", "", "S", "Y", false, "N"), "hd_CODE"));
    Assert.Equal("BY,DT,HX,LB,PH,RM", Column(Bill.SearchResult("S1", "", "S", "N", true, "N"), "hd_CODE"));
    Assert.Equal("HX,LB,RM", Column(Bill.SearchResult("S1", "", "S", "N", false, "Y"), "hd_CODE"));
  }

  [Fact]
  public void PharmacyIsSummedPerGroupOfTheGroupCode()
  {
    DataTable Groups = Bill.PharmacyDataForSummaryPrint("S1", "N");
    Assert.Equal("Injections,Tablets", Column(Groups, "pcc_desc"));
    Assert.Equal("500,1000", Column(Groups, "NET"));
    Assert.Equal("0,100", Column(Groups, "Ret"));
    // The second argument picks the grouping: "N" and "MC" give group totals under different
    // descriptions, and "P" lists each item.
    Assert.Equal("Analgesic,Antibiotic", Column(Bill.PharmacyDataForSummaryPrint("S1", "MC"), "pcc_desc"));
    Assert.Equal("Amoxicillin 250,Ceftriaxone 1g,Paracetamol 500", Column(Bill.PharmacyDataForSummaryPrint("S1", "P"), "pcc_desc"));
  }

  [Fact]
  public void PrintCountIsReadBackBySearchResult()
  {
    // Stores 7 in the shared database, and the value stays there for later tests. SiteTests sets
    // it back to 0 before it checks the first print.
    Bill.UpdateBillForPrint("S1", "S", 7);
    Assert.Equal("7", Bill.SearchResult("S1", "", "S", "N", false, "N").Rows[0]["SummPrintCopy"].ToString());
  }

  [Fact]
  public void InsuranceAndPrivilegesAreFoundOnlyForTheirOwnHospitalAndUser()
  {
    Assert.Equal("star health", Column(Bill.GetPatientInsurance("IP1", "H1"), "inc_desc"));
    // The same IP number under another hospital code finds nothing.
    Assert.Equal(0, Bill.GetPatientInsurance("IP1", "H2").Rows.Count);
    Assert.Equal("ALLOW_ORIGINAL_DISCHARGE_PRINT", Column(new MenuBLL().GetUserMenuData("H1", "U2", "Ravi Kumar", "IP", "S", ""), "CMENU_UNIQUEID"));
    Assert.Equal(0, new MenuBLL().GetUserMenuData("H1", "U1", "Asha Nair", "IP", "S", "").Rows.Count);
  }
}
