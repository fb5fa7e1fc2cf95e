/*
 * Reads discharge bill data for printing. Each method runs one parameterized query through
 * SqlHelper and returns its DataTable, except UpdateBillForPrint, which writes the summary print
 * count back to DISCHARGEMAST. Most of the queries key on the bill's Slno and reach the
 * admission's pharmacy and credit bills through DISCHARGEMAST.IP_NO. Nothing changes between
 * calls, so they can be made in any order.
 */
using System.Collections.Generic;
using System.Data;
using Datamate.Mediware.CAS.Core;

namespace Datamate.Mediware.CAS.Domain
{
  public class IpDischargeBillBLL
  {
    // The column that PharmacyDataForSummaryPrint groups the pharmacy items by, for each GroupCode: item group (N, the default),
    // pharmacy bill (O), product (P), medicine category (MC), medicine type (MT) and company (C).
    private static readonly Dictionary<string, string> PharmacyGroupColumns = new Dictionary<string, string>
    {
      { "N", "IT.ITC_GROUP" }, { "O", "BM.BM_NO" }, { "P", "IT.ITC_NAME" }, { "MC", "IT.ITC_CATEGORY" }, { "MT", "IT.ITC_TYPE" }, { "C", "IT.ITC_COMPANY" }
    };

    // The discharge bill Slno, one row per bill head, with the bill's header on every row. HideHead 'Y' leaves out the heads hidden
    // on the discharge bill, BystanderRents false the bystander rents, and SplitBill 'Y' the heads that the split credit bills carry.
    public DataTable SearchResult(string Slno, string IpNo, string PrintType, string HideHead, bool BystanderRents, string SplitBill)
    {
      // Each optional filter is written as (parameter test or column test) so that one statement
      // serves every combination. An empty IpNo matches any admission. HideHead 'Y' keeps only
      // heads whose HDC_HIDEDISBILL is not 'Y'. BystanderRents becomes 'Y' or 'N', so true keeps
      // bystander heads. SplitBill 'Y' drops heads with HDC_SPLITBILL 'Y'. Grouping by HD_CODE
      // sums the lines of each head, and the header columns come from one line of that bill.
      // Because of the inner joins, a bill lacking detail, head, admission or patient rows returns
      // nothing.
      return SqlHelper.GetDataTable(
        "select DM.IP_NO, IP.PT_NO, SA.SAC_DESC, PT.PTC_PTNAME, PT.PTC_AGE as AGE, PT.PTC_SEX, PT.PTC_LOADD1, PT.PTC_LOADD2, PT.PTC_LOADD3, PT.PTC_LOADD4," +
        " PT.PTC_MOBILE, IP.IPD_DATE, IP.IPD_DISC, DM.DMD_DATE, DM.DM_NO, PY.PYC_DESC as PTDESC, DP.DPC_DESC as DEP, DR.DOC_NAME as DONAME," +
        " RC.RCC_DESC as RoomCategory, NS.NSC_DESC as Nsc_Desc, IP.IPC_BDNO as BDNO, DM.DMC_CACR, CU.CUC_NAME, CU.CUC_ADD1, CU.CUC_ADD2, CU.CUC_GSTIN as Cuc_Gstin," +
        " DM.DMC_EMPCODE as Dmc_Empcode, EM.EMC_NAME as EmpName, DM.DMC_SCCODE as Sc_Code, SC.SCC_DESC as scc_desc, DM.DMN_SUMMPRINTCOPY as SummPrintCopy," +
        " DM.DMC_INSCLAIM, DM.DMC_DESC as dmc_desc, DM.DMN_ADVANCECR as Dmn_Advancecr, DM.DMN_ADVANCECH as Dmn_Advancech, DM.DMN_TOTCOPAYMENT as Rpn_Totcopayment," +
        " DM.DMN_PTPAYABLE as Dmn_Ptpayable, DM.DMN_CREDIT as Dmn_Credit, DM.DMN_SALESTAXCH as Salestaxch, DM.DMN_SALESTAXCR as Salestaxcr," +
        " DM.DMN_TAXSPLIT1CH, DM.DMN_TAXSPLIT1CR, DM.DMN_TAXSPLIT2CH, DM.DMN_TAXSPLIT2CR, DM.DMN_CESSCH as Cessch, DM.DMN_CESSCR as Cesscr," +
        " DM.DMC_MULTICREDITDISBILL, DM.DMC_SENDFORAPPROVAL, US.USC_NAME, CN.CNC_DESC, HD.HD_CODE as hd_CODE, HD.HD_NAME as hd_name, HD.PC_CODE as Pc_Code," +
        " cast(sum(DS.DSN_GROSS) as REAL) as GROSS, cast(sum(DS.DSN_DISCOUNT) as REAL) as DSN_DISCOUNT, cast(sum(DS.DSN_NET) as REAL) as NET," +
        " cast(sum(DS.DSN_NOTINSURED) as REAL) as Dsn_Notinsured, cast(sum(DS.DSN_TOTTAX) as REAL) as Tottax, cast(sum(DS.DSN_ADV) as REAL) as Adv" +
        " from DISCHARGEMAST DM join DISCHARGEDETAIL DS on DS.DM_SLNO = DM.DM_SLNO join HEADMAST HD on HD.HD_CODE = DS.HD_CODE" +
        " join IPADMISSION IP on IP.IP_NO = DM.IP_NO join PATIENTMAST PT on PT.PT_NO = IP.PT_NO left join SALUTATIONMAST SA on SA.SAC_CODE = PT.PTC_SACODE" +
        " left join PATTYPEMAST PY on PY.PYC_CODE = PT.PTC_PYCODE left join DEPARTMENTMAST DP on DP.DPC_CODE = IP.IPC_DPCODE" +
        " left join DOCTORMAST DR on DR.DOC_CODE = IP.IPC_DOCODE left join ROOMCATEGORYMAST RC on RC.RCC_CODE = IP.IPC_RCCODE" +
        " left join NURSESTATIONMAST NS on NS.NSC_CODE = IP.IPC_NSCODE left join CUSTOMERMAST CU on CU.CUC_CODE = DM.DMC_CUCODE" +
        " left join EMPLOYEEMAST EM on EM.EMC_CODE = DM.DMC_EMPCODE left join SCHEMEMAST SC on SC.SC_CODE = DM.DMC_SCCODE" +
        " left join USERMAST US on US.USC_CODE = DM.DMC_USCODE left join COUNTERMAST CN on CN.CNC_CODE = DM.DMC_CNCODE" +
        " where DM.DM_SLNO = @p0 and (@p1 = '' or DM.IP_NO = @p1) and (@p2 <> 'Y' or HD.HDC_HIDEDISBILL <> 'Y')" +
        " and (@p3 = 'Y' or HD.HDC_BYSTANDER <> 'Y') and (@p4 <> 'Y' or HD.HDC_SPLITBILL <> 'Y')" +
        " group by HD.HD_CODE order by HD.HD_CODE",
        Slno, IpNo, HideHead, BystanderRents ? "Y" : "N", SplitBill);
    }

    // The pharmacy items of the bill's admission, summed per group of the GroupCode.
    public DataTable PharmacyDataForSummaryPrint(string Slno, string GroupCode)
    {
      // Only a value from the dictionary enters the SQL text. A GroupCode outside the dictionary
      // throws KeyNotFoundException, and a null one throws ArgumentNullException. "group by 1" and
      // "order by 1" refer to the chosen column, so "C" yields one ascending row per company.
      return SqlHelper.GetDataTable(
        "select " + PharmacyGroupColumns[GroupCode] + " as pcc_desc, cast(sum(BD.BDN_GROSS) as REAL) as GROSS, cast(sum(BD.BDN_DISCOUNT) as REAL) as DISCOUNT," +
        " cast(sum(BD.BDN_NET) as REAL) as NET, cast(sum(BD.BDN_RET) as REAL) as Ret, cast(sum(BD.BDN_TAXAMT) as REAL) as Taxamt, cast(sum(BD.BDN_TAXRET) as REAL) as Taxret" +
        " from DISCHARGEMAST DM join BILLMAST BM on BM.BMC_IPNO = DM.IP_NO and BM.BMC_BILLTYPE = 'PB' join BILLDETAIL BD on BD.BM_NO = BM.BM_NO" +
        " join PHITEMMAST IT on IT.ITC_CODE = BD.ITC_CODE where DM.DM_SLNO = @p0 group by 1 order by 1",
        Slno);
    }

    public DataTable LabGrossRefundForDetailPrint(string Slno, string IpNo)
    {
      // Only IpNo is bound. With no group by, the query returns one row even when the admission
      // has no lab refunds, and its sums are then NULL.
      return SqlHelper.GetDataTable(
        "select cast(sum(LRN_NETAMT) as REAL) as Netamt, cast(sum(LRN_DISCOUNT) as REAL) as Discount, cast(sum(LRN_AMOUNT) as REAL) as Amount from LABREFUND where LRC_IPNO = @p0",
        IpNo);
    }

    // The customer that the credit bill is allocated to.
    public DataTable AllocationCustomer(string Slno, string IpNo)
    {
      // Both the bill and the admission must match; a bill without an allocation gives no rows,
      // and several allocations give one row each.
      return SqlHelper.GetDataTable(
        "select CU.CUC_NAME, CU.CUC_ADD1, CU.CUC_ADD2, CU.CUC_GSTIN as Cuc_Gstin from CREDITALLOCATION CA join CUSTOMERMAST CU on CU.CUC_CODE = CA.CAC_CUCODE" +
        " where CA.CAC_SLNO = @p0 and CA.CAC_IPNO = @p1",
        Slno, IpNo);
    }

    public DataTable GetDiscountCategory(string ScCode)
    {
      // An unknown ScCode yields an empty table.
      return SqlHelper.GetDataTable("select SCC_DISCCATEGORY as DiscountCategory, SCC_DISCAUTHORITY as DiscAuthority from SCHEMEMAST where SC_CODE = @p0", ScCode);
    }

    public DataTable GetPatientInsurance(string IpNo, string HoCode)
    {
      // Left joins keep an insurance row whose company, policy or TPA code has no master entry,
      // with those names NULL.
      return SqlHelper.GetDataTable(
        "select IC.INC_DESC as inc_desc, PO.POC_NAME, TP.TPA_NAME, INS.INS_POLICYNO from PATINSURANCE INS left join INSCOMPANYMAST IC on IC.INC_CODE = INS.INS_INCODE" +
        " left join POLICYMAST PO on PO.POC_CODE = INS.INS_POCODE left join TPAMAST TP on TP.TPA_CODE = INS.INS_TPACODE where INS.INS_IPNO = @p0 and INS.INS_HOCODE = @p1",
        IpNo, HoCode);
    }

    // What the bill's receipts settled (negative when refunded) and the discount they gave.
    public DataTable GetReceiptdetails(string Slno)
    {
      // Grouping by RP_SLNO makes a bill without receipts return no rows rather than one row of
      // NULLs.
      return SqlHelper.GetDataTable(
        "select cast(sum(RPN_AMOUNT) as REAL) as Settlement, cast(sum(RPN_DISCOUNT) as REAL) as Discount from RECEIPTMAST where RP_SLNO = @p0 group by RP_SLNO",
        Slno);
    }

    public DataTable GetReceiptDiscountCategory(string Slno)
    {
      // Only receipts with a positive discount count, one row per category sorted by description;
      // a receipt whose RPC_DCCODE has no category row is dropped by the inner join.
      return SqlHelper.GetDataTable(
        "select DC.DCC_DESC, cast(sum(RP.RPN_DISCOUNT) as REAL) as Discount from RECEIPTMAST RP join DISCCATEGORYMAST DC on DC.DCC_CODE = RP.RPC_DCCODE" +
        " where RP.RP_SLNO = @p0 and RP.RPN_DISCOUNT > 0 group by DC.DCC_CODE order by DC.DCC_DESC",
        Slno);
    }

    // The pharmacy ('PB') and diet credit bills of the bill's admission, ordered by bill type.
    public DataTable GetSplitBillDetails(string Slno)
    {
      // The credit bills are found through the discharge bill's IP_NO and sorted by type, then
      // date, then number, so each type's bills stay together in date order.
      return SqlHelper.GetDataTable(
        "select BM.BMC_BILLTYPE as Billtype, BM.BM_NO as Bm_No, BM.BMD_DATE as Bmd_Date, BM.BMN_GROSS as Gross, BM.BMN_PTPAY as Ptpay" +
        " from DISCHARGEMAST DM join BILLMAST BM on BM.BMC_IPNO = DM.IP_NO and BM.BMC_CACR = 'Credit' where DM.DM_SLNO = @p0 order by BM.BMC_BILLTYPE, BM.BMD_DATE, BM.BM_NO",
        Slno);
    }

    // The bill's lines with their tax; the discharge-bill print reads only the tax columns and sets none of the detail print's options.
    public DataTable DischargeBillForDetailPrint(string Slno, string IpNo, string FromDate, string ToDate, bool GroupByDate, bool ShowPackage, bool ShowCancelled,
      string HeadCode, string HideHead, string SplitBill, string GroupCode, bool BystanderRents, bool IncludeTax, bool ShowZero, bool ShowDoctor, bool ShowReturn)
    {
      // Returns one row per detail line with no grouping; the left join keeps a line whose tax
      // code has no TAXMAST row, with Taxper NULL.
      return SqlHelper.GetDataTable(
        "select DS.HD_CODE, DS.DSC_TXCODE as Tx_Code, TX.TXN_PER as Taxper, DS.DSN_NET as Taxable, DS.DSN_CGST as Cgst, DS.DSN_SGST as Sgst, DS.DSN_TOTTAX as Tottax" +
        " from DISCHARGEDETAIL DS left join TAXMAST TX on TX.TX_CODE = DS.DSC_TXCODE where DS.DM_SLNO = @p0",
        Slno);
    }

    public int UpdateBillForPrint(string Slno, string PrintType, int PrintCount)
    {
      // Values bind by position, so Slno fills @p0 and PrintCount fills @p1; the result is the
      // number of rows updated, which is 0 for an unknown Slno.
      return SqlHelper.ExecuteNonQuery("update DISCHARGEMAST set DMN_SUMMPRINTCOPY = @p1 where DM_SLNO = @p0", Slno, PrintCount);
    }
  }
}
