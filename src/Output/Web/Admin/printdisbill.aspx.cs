/*
 * Builds a printable inpatient discharge bill from an HTML template and sends it as an inline PDF,
 * or as an Excel download when the request carries ExcelPrint=Y. Page_Load passes the query string
 * to PrintDisbill, which loads the template and reads its comment markers as switches. It then
 * fills header placeholders from the bill, customer, insurance, receipt and parameter tables and
 * builds the item, split-bill and tax tables from column definitions parsed out of the template.
 * The decimalcount field is set from hospital settings before any amount is formatted. Only a
 * successful PDF raises the stored print count.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using Datamate.Mediware.CAS.Core;
using Datamate.Mediware.CAS.Domain;
using Datamate.Mediware.PdfGenerator;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

public partial class IP_PrintDisbill : Page
  {
    /// <summary>
    /// Shared helper used for hospital header placeholders, parsing table definitions out of the
    /// template, converting amounts to words, and writing to the log file.
    /// </summary>
    private GeneralFunctions _genFun = new GeneralFunctions();
    /// <summary>
    /// Digits after the decimal point for most printed amounts. It is set from
    /// HospitalDto.HospitalDecimal inside PrintDisbill and stays 0 until then, so every
    /// Strings.FormatNumber call that uses it must come after that assignment.
    /// </summary>
    private int decimalcount;

    /// <summary>
    /// The query string supplies slno (the bill), ipno and SplitBill, which defaults to "N" when
    /// absent. PrintDisbill writes the whole response itself. Response.End then stops the request,
    /// so the page's own markup is not appended to the PDF or Excel bytes.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
      PrintDisbill(Request.QueryString["slno"], Request.QueryString["ipno"], Request.QueryString["SplitBill"] ?? "N");
      Response.End();
    }

    /// <summary>
    /// Must run only after PrintDisbill has put the filled template into PrintAreaDiv.InnerHtml.
    /// The div is rendered to a string and written with an Excel content type and an attachment
    /// header, so the browser offers the HTML as DischargeBill.xls.
    /// </summary>
    private void ExportToExcel()
    {
      StringWriter StringWriter = new StringWriter();
      PrintAreaDiv.RenderControl(new HtmlTextWriter(StringWriter));
      Response.ContentType = "application/vnd.ms-excel";
      Response.AddHeader("content-disposition", "attachment;filename=DischargeBill.xls");
      Response.Write(StringWriter.ToString());
    }

    /// <summary>
    /// slno identifies the discharge bill and is the key for almost every query. ipno is used only
    /// for the insurance lookup and the detail rows of the GST tax table. The lab refund and
    /// customer queries take IP_NO from the bill row instead. With SplitBill "Y", pharmacy and diet
    /// credit bills get their own table, and the patient-payable figures are filled in only after
    /// that table is built. Any exception is logged and the response gets status 500.
    /// </summary>
    private void  PrintDisbill(string slno, string ipno = "", string SplitBill = "N")
    {
      try
      {
        DataTable CurrencyData;
        string HTMLstr;
        string currencyName = "";
        string currencyCoin = "";
        string FolderName;
        FileInfo FileInformation;
        StreamReader StreamReader;
        // Pharmacy grouping mode passed to PharmacyDataForSummaryPrint. It stays "N" unless the
        // template holds a [GroupBy=...] marker.
        string GroupCode = "N";
        // Lab refund figures for this admission. LabReturnTot and LabDiscounTot are subtracted
        // from the printed net and discount totals, and LabReturn is printed as [OtherReturn].
        double LabReturnTot = 0d;
        double LabDiscounTot = 0d;
        double LabReturn = 0d;
        string pharm = "";
        int DecimalPTPayable = 0;
        int DecimalCredit = 0;
        double GrossTotalAmt = 0d;
        double DiscountTotAmt = 0d;
        double NetTotalAmt = 0d;
        double NetWithTaxAmt = 0d;
        // Pharmacy return total. It is summed in the totals loop when SplitBill is "N" and in the
        // split section when SplitBill is "Y", so it is never summed twice for one bill.
        double PharmSplitReturn = 0d;
        // Combined advance. In split mode the split section uses it up section by section, and
        // whatever is left is printed as [advance].
        double Advance = 0d;
        double RowAdvance = 0d;
        double BalanceToBeSettled = 0d;
        double PTCoPayableTotal = 0d;
        double NotInsTotalAmt = 0d;
        double PTPayable = 0d;
        double Claim = 0d;
        double TaxTotalAmt = 0d;
        double SgstTotalAmt = 0d;
        double CgstTotalAmt = 0d;
        double CessTotalAmt = 0d;
        double PTPayDiscTotAmt = 0d;
        double PTDetails = 0d;
        // Balance left in the split section just closed, after advance is applied to it.
        double SplitBalLeft = 0d;
        int srNo = 0;
        int cnt;
        // Head code of the last printed non-pharmacy row. Consecutive bill rows that share a head
        // code collapse into one printed line.
        string LastHeadCode = "";
        // Starts as null so the first split row never matches it and always opens a new section
        // heading.
        string OldBillType = null;
        StringBuilder HTMLTable = new StringBuilder();
        StringBuilder SplitTable = new StringBuilder();
        StringBuilder TaxTable = new StringBuilder();

        // Currency name and coin notation feed every NumberToWords call. When the currency table
        // is empty both stay empty strings.
        CurrencyData = new OPBillBLL().GetCurrencyAsDt();

        if (CurrencyData.Rows.Count > 0)
        {
          currencyName = Conversions.ToString(Operators.ConcatenateObject(CurrencyData.Rows[0]["CURRANCY"], ""));
          currencyCoin = Conversions.ToString(Operators.ConcatenateObject(CurrencyData.Rows[0]["COINNOTATION"], ""));
        }

        spTitle.InnerText = "";
        // Templates are read from the Html folder under the application root.
        FolderName = Server.MapPath("~") + @"\Html\";
        // To Specify location where Template Files

        FileInformation = new FileInfo(FolderName + "PrintDisbillhtml.htm");
        // Will get file contents in StreamReader
        StreamReader = FileInformation.OpenText();
        // Using function .ReadToEnd of streamreader session read holes html file & stored in string viarable named "HTMLstr".

        HTMLstr = Server.HtmlDecode(StreamReader.ReadToEnd());
        // The reader is closed right after ReadToEnd. HtmlDecode has already turned entities in
        // the template into plain characters, so placeholders and markers below are matched
        // against decoded text.
        StreamReader.Close();
        // Fills the hospital-wide placeholders in place through the ref parameter before any
        // bill-specific replacement.
        _genFun.HospitalInformation(ref HTMLstr); // Replace Common Hospital Informations from the File
        IpDischargeBillBLL IpDischargeBillBLL = new IpDischargeBillBLL();
        string HideHead = "N";

        // Template comment markers act as print options. HideHead and BystanderRents change which
        // rows SearchResult returns, so both must be read before the bill query.
        if (HTMLstr.IndexOf("<!--[HideDisbillHead=Y]-->") > 0)
        {
          HideHead = "Y";
        }

        bool Gstsplit = false;

        // With the GST split marker, [taxamount] is blanked to "0" here. The later replacement at
        // [taxamount] then finds nothing, and the tax breakdown appears in the [Item Tax] table
        // instead.
        if (HTMLstr.Contains("<!--[Gstsplit=Y]-->"))
        {
          Gstsplit = true;
        }

        if (Gstsplit)
        {
          HTMLstr = HTMLstr.Replace("[taxamount]", "0");
        }

        bool BystanderRents = false;

        if (HTMLstr.IndexOf("<!--[ShowBystanderRent=Y]-->") > 0)
        {
          BystanderRents = true;
        }

        bool IncludeTaxes = false;

        // IncludeTaxes makes pharmacy returns count their tax return as well, in both the totals
        // loop and the split section.
        if (HTMLstr.IndexOf("<!--[IncludeTax=Y]-->") > 0)
        {
          IncludeTaxes = true;
        }

        // Bill rows for this discharge. Row 0 also carries every header field (patient, dates,
        // advance, payable, credit, taxes) and is read throughout. An empty result makes the first
        // Rows[0] access throw, which ends in the catch block with status 500.
        DataTable DisData = IpDischargeBillBLL.SearchResult(slno, "", "S", HideHead, BystanderRents, SplitBill);
        string MHC_GST = "";

        var HospitalBLL = new HospitalBLL();
        var HospitalCriteria = new Criteria();
        // Uses the first hospital record. Its HospitalDecimal becomes decimalcount for the rest of
        // the request.
        var HospitalDto = HospitalBLL.Retrieve(HospitalCriteria).ElementAtOrDefault(0);
        decimalcount = HospitalDto.HospitalDecimal;

        // Tax settings for the session's HoCode. MHC_GST becomes "N" when the column is DBNull. It
        // stays an empty string when no row comes back, which is neither "N" nor "Y" for the
        // checks below.
        DataTable TaxSetting = HospitalBLL.GetTaxSettings(Conversions.ToString(Session["HoCode"]));

        // The first matching marker wins, in the order O, P, MC, MT, C. A template with none of
        // them keeps GroupCode "N".
        if (HTMLstr.Contains("[GroupBy=O]"))
        {
          GroupCode = "O";
        }
        else if (HTMLstr.Contains("[GroupBy=P]"))
        {
          GroupCode = "P";
        }
        else if (HTMLstr.Contains("[GroupBy=MC]"))
        {
          GroupCode = "MC";
        }
        else if (HTMLstr.Contains("[GroupBy=MT]"))
        {
          GroupCode = "MT";
        }
        else if (HTMLstr.Contains("[GroupBy=C]"))
        {
          GroupCode = "C";
        }

        DataTable DtrPharmacyDetails = IpDischargeBillBLL.PharmacyDataForSummaryPrint(slno, GroupCode);

        // Lab refund totals are looked up by the IP_NO on the bill row, not by the ipno query
        // parameter.
        DataTable Lab = IpDischargeBillBLL.LabGrossRefundForDetailPrint(slno, Conversions.ToString(DisData.Rows[0]["IP_NO"]));

        if (Lab.Rows.Count > 0)
        {
          // Each lab value becomes 0 when DBNull. Otherwise it is converted string to decimal to
          // double, so a non-numeric value throws into the catch block.
          LabReturnTot = Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(Lab.Rows[0]["Netamt"]), 0, Lab.Rows[0]["Netamt"].ToString()))));
          LabDiscounTot = Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(Lab.Rows[0]["Discount"]), 0, Lab.Rows[0]["Discount"].ToString()))));
          LabReturn = Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(Lab.Rows[0]["Amount"]), 0, Lab.Rows[0]["Amount"].ToString()))));
        }

        if (!(ReferenceEquals(TaxSetting, null)) && TaxSetting.Rows.Count > 0)
        {
          MHC_GST = Conversions.ToString(Interaction.IIf(Information.IsDBNull(TaxSetting.Rows[0]["MHC_GST"]), "N", TaxSetting.Rows[0]["MHC_GST"]));
        }


        bool wFORMAT = false;

        // wFORMAT uppercases most header text and ProperCases it when off. wDescFormat only
        // affects the Description cells of the item table.
        if (HTMLstr.Contains("<!--[Uppercase=Y]-->"))
        {
          wFORMAT = true;
        }

        bool wDescFormat = false;

        if (HTMLstr.Contains("<!--[DescUppercase=Y]-->"))
        {
          wDescFormat = true;
        }

        // Number of earlier prints still treated as originals. With no marker it is 0, so any
        // earlier print makes the next one a duplicate.
        int OrginalCount = 0;

        if (HTMLstr.IndexOf("<!--[OrginalCount=1]-->") > 0)
        {
          OrginalCount = 1;
        }
        else if (HTMLstr.IndexOf("<!--[OrginalCount=2]-->") > 0)
        {
          OrginalCount = 2;
        }
        else
        {
          OrginalCount = 0;
        }

        // Joins the non-empty local address lines with commas and no leading or trailing comma.
        // For example, "12 Main St", "", "North", "" gives "12 Main St,North".
        string Add = "";

        if (Operators.CompareString(DisData.Rows[0]["PTC_LOADD1"].ToString(), "", false) != 0)
        {
          Add = DisData.Rows[0]["PTC_LOADD1"].ToString();
        }

        if (Operators.CompareString(DisData.Rows[0]["PTC_LOADD2"].ToString(), "", false) != 0)
        {
          if (Operators.CompareString(Add, "", false) != 0)
          {
            Add = Add + ",";
          }

          Add = Add + DisData.Rows[0]["PTC_LOADD2"].ToString();
        }

        if (Operators.CompareString(DisData.Rows[0]["PTC_LOADD3"].ToString(), "", false) != 0)
        {
          if (Operators.CompareString(Add, "", false) != 0)
          {
            Add = Add + ",";
          }

          Add = Add + DisData.Rows[0]["PTC_LOADD3"].ToString();
        }

        if (Operators.CompareString(DisData.Rows[0]["PTC_LOADD4"].ToString(), "", false) != 0)
        {
          if (Operators.CompareString(Add, "", false) != 0)
          {
            Add = Add + ",";
          }

          Add = Add + DisData.Rows[0]["PTC_LOADD4"].ToString();
        }

        if (wFORMAT)
        {
          Add = Strings.StrConv(Add, VbStrConv.Uppercase, 0);
        }


        // Admission and discharge dates must be present, because ToDate on DBNull throws. The
        // discharge order date is optional and stays default(DateTime) when missing.
        DateTime AdmissionDate = Conversions.ToDate(DisData.Rows[0]["IPD_DATE"]);
        DateTime DischargeDate = Conversions.ToDate(DisData.Rows[0]["IPD_DISC"]);

        DateTime DischargeOrderDate = default(DateTime);
        if (DisData.Rows[0]["DMD_DATE"] != null && !(DisData.Rows[0]["DMD_DATE"] is DBNull))
        {
          DischargeOrderDate = Conversions.ToDate(DisData.Rows[0]["DMD_DATE"]);
        }

        // Looks up a death entry by patient number, with single quotes doubled so the number stays
        // inside the SQL string literal.
        string wstr = "  DEATHREGMAST.pt_no= '" + DisData.Rows[0]["PT_NO"].ToString().Replace("'", "''") + "' ";
        DataTable DeathDataTable = new IPAdmissionBLL().SerachDeathEntry("", wstr);

        // With no recorded death date, the literal label "Death Date" is also removed from the
        // template, so no empty caption is printed.
        if (DeathDataTable.Rows.Count > 0)
        {
          if (Operators.CompareString(DeathDataTable.Rows[0]["DRD_DEATH"].ToString(), "", false) != 0)
          {
            HTMLstr = HTMLstr.Replace("[DeathDate]", DeathDataTable.Rows[0]["DRD_DEATH"].ToString());
            HTMLstr = HTMLstr.Replace("[Expired]", "EXPIRED");
          }
          else
          {
            HTMLstr = HTMLstr.Replace("[DeathDate]", "");
            HTMLstr = HTMLstr.Replace("Death Date", "");
            HTMLstr = HTMLstr.Replace("[Expired]", "");
          }
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[DeathDate]", "");
          HTMLstr = HTMLstr.Replace("Death Date", "");
          HTMLstr = HTMLstr.Replace("[Expired]", "");
        }

        // The title's dots are removed and a single dot is added before the name, so "Mr." and
        // "John" give "Mr.John". If the template has an [AgeGender] slot, age and sex go there.
        // Otherwise they are appended to the name, as in "Mr.John/45/M".
        if (wFORMAT)
        {
          if (HTMLstr.IndexOf("[AgeGender]") != -1)
          {
            HTMLstr = HTMLstr.Replace("[PatientName]", Strings.StrConv(DisData.Rows[0]["SAC_DESC"].ToString().Replace(".", "") + "." + DisData.Rows[0]["PTC_PTNAME"].ToString(), VbStrConv.Uppercase, 0));
            string age;
            age = DisData.Rows[0]["AGE"].ToString() + "/" + DisData.Rows[0]["PTC_SEX"].ToString();
            HTMLstr = HTMLstr.Replace("[AgeGender]", age);
          }
          else
          {
            HTMLstr = HTMLstr.Replace("[PatientName]", Strings.StrConv(DisData.Rows[0]["SAC_DESC"].ToString().Replace(".", "") + "." + DisData.Rows[0]["PTC_PTNAME"].ToString(), VbStrConv.Uppercase, 0) + "/" + DisData.Rows[0]["AGE"].ToString() + "/" + DisData.Rows[0]["PTC_SEX"].ToString());
          }
        }
        else if (HTMLstr.IndexOf("[AgeGender]") != -1)
        {
          HTMLstr = HTMLstr.Replace("[PatientName]", DisData.Rows[0]["SAC_DESC"].ToString().Replace(".", "") + "." + Strings.StrConv(DisData.Rows[0]["PTC_PTNAME"].ToString(), VbStrConv.ProperCase, 0));
          string age;
          age = DisData.Rows[0]["AGE"].ToString() + "/" + DisData.Rows[0]["PTC_SEX"].ToString();
          HTMLstr = HTMLstr.Replace("[AgeGender]", age);
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[PatientName]", DisData.Rows[0]["SAC_DESC"].ToString().Replace(".", "") + "." + Strings.StrConv(DisData.Rows[0]["PTC_PTNAME"].ToString(), VbStrConv.ProperCase, 0) + "/" + DisData.Rows[0]["AGE"].ToString() + "/" + DisData.Rows[0]["PTC_SEX"].ToString());
        }


        HTMLstr = HTMLstr.Replace("[PatientNumber]", DisData.Rows[0]["PT_NO"].ToString());
        // Dates use the invariant format info, so the dd/MM/yyyy layout and the AM/PM text do not
        // depend on the server culture.
        HTMLstr = HTMLstr.Replace("[AdmissionDate]", AdmissionDate.ToString("dd/MM/yyyy hh:mm:ss tt", System.Globalization.DateTimeFormatInfo.InvariantInfo));

        // The bill date is the discharge order date and is blank when the bill row has none.
        if (!(DisData.Rows[0]["DMD_DATE"] is DBNull))
        {
          HTMLstr = HTMLstr.Replace("[BillDate]", DischargeOrderDate.ToString("dd/MM/yyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo));
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[BillDate]", "");
        }

        HTMLstr = HTMLstr.Replace("[Dischargeno]", DisData.Rows[0]["DM_NO"].ToString());
        HTMLstr = HTMLstr.Replace("[ipno]", DisData.Rows[0]["IP_NO"].ToString());

        if (wFORMAT)
        {
          HTMLstr = HTMLstr.Replace("[ptype]", Strings.StrConv(DisData.Rows[0]["PTDESC"].ToString(), VbStrConv.Uppercase, 0));
          HTMLstr = HTMLstr.Replace("[dep]", Strings.StrConv(DisData.Rows[0]["DEP"].ToString(), VbStrConv.Uppercase, 0));
          HTMLstr = HTMLstr.Replace("[doctor]", Strings.StrConv("Dr." + DisData.Rows[0]["DONAME"].ToString(), VbStrConv.Uppercase, 0));
          HTMLstr = HTMLstr.Replace("[RoomCategory]", Strings.StrConv(DisData.Rows[0]["RoomCategory"].ToString(), VbStrConv.Uppercase, 0));
          HTMLstr = HTMLstr.Replace("[NurseStation]", Strings.StrConv(DisData.Rows[0]["Nsc_Desc"].ToString(), VbStrConv.Uppercase, 0));
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[ptype]", DisData.Rows[0]["PTDESC"].ToString());
          HTMLstr = HTMLstr.Replace("[dep]", DisData.Rows[0]["DEP"].ToString());
          HTMLstr = HTMLstr.Replace("[doctor]", "Dr." + Strings.StrConv(DisData.Rows[0]["DONAME"].ToString(), VbStrConv.ProperCase, 0));
          HTMLstr = HTMLstr.Replace("[RoomCategory]", Strings.StrConv(DisData.Rows[0]["RoomCategory"].ToString(), VbStrConv.ProperCase, 0));
          HTMLstr = HTMLstr.Replace("[NurseStation]", Strings.StrConv(DisData.Rows[0]["Nsc_Desc"].ToString(), VbStrConv.ProperCase, 0));
        }

        HTMLstr = HTMLstr.Replace("[bdno]", DisData.Rows[0]["BDNO"].ToString());

        if (wFORMAT)
        {
          HTMLstr = HTMLstr.Replace("[BillType]", Strings.StrConv(DisData.Rows[0]["DMC_CACR"].ToString(), VbStrConv.Uppercase, 0));
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[BillType]", DisData.Rows[0]["DMC_CACR"].ToString());
        }

        HTMLstr = HTMLstr.Replace("[DisBillDate]", DischargeDate.ToString("dd/MM/yyyy hh:mm:ss tt", System.Globalization.DateTimeFormatInfo.InvariantInfo));
        HTMLstr = HTMLstr.Replace("[Address]", Add);

        // On a credit bill, when the GST setting is anything but "N", the payment type shows the
        // customer, as in "Credit-ABC Corp". Otherwise only the cash/credit value is printed.
        if (Operators.CompareString(DisData.Rows[0]["DMC_CACR"].ToString(), "Credit", false) == 0 & Operators.CompareString(MHC_GST, "N", false) != 0)
        {
          if (wFORMAT)
          {
            HTMLstr = HTMLstr.Replace("[Paymenttype]", Strings.StrConv(DisData.Rows[0]["DMC_CACR"].ToString() + "-" + DisData.Rows[0]["Cuc_name"].ToString(), VbStrConv.Uppercase, 0));
          }
          else
          {
            HTMLstr = HTMLstr.Replace("[Paymenttype]", DisData.Rows[0]["DMC_CACR"].ToString() + "-" + DisData.Rows[0]["Cuc_name"].ToString());
          }
        }
        else if (wFORMAT)
        {
          HTMLstr = HTMLstr.Replace("[Paymenttype]", Strings.StrConv(DisData.Rows[0]["DMC_CACR"].ToString(), VbStrConv.Uppercase, 0));
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[Paymenttype]", DisData.Rows[0]["DMC_CACR"].ToString());
        }

        // The PAN lookup is made only when the template asks for it, which saves a query on
        // templates that do not.
        if (HTMLstr.IndexOf("[PANCARD]") != -1)
        {
          var PatientRegistrationBLL = new Datamate.Mediware.CAS.Domain.RegistrationBLL();
          string PanCardNumber;
          PanCardNumber = PatientRegistrationBLL.GetPANCardDetails(DisData.Rows[0]["PT_NO"].ToString());
          HTMLstr = HTMLstr.Replace("[PANCARD]", PanCardNumber);
        }

        // Customer details come first from the allocation query. The bill row's own customer
        // columns are used only when that query returns nothing. In both paths a null customer
        // name prints "0".
        DataTable DtCust = IpDischargeBillBLL.AllocationCustomer(slno, Conversions.ToString(DisData.Rows[0]["IP_NO"]));

        if (DtCust.Rows.Count > 0)
        {
          if (Information.IsDBNull(DtCust.Rows[0]["CUC_NAME"]))
          {
            HTMLstr = HTMLstr.Replace("[Customer]", "0");
          }
          else
          {
            string Add1 = "";

            if (Operators.CompareString(DtCust.Rows[0]["CUC_ADD1"].ToString(), "", false) != 0)
            {
              Add1 = DtCust.Rows[0]["CUC_ADD1"].ToString();
            }

            if (Operators.CompareString(DtCust.Rows[0]["CUC_ADD2"].ToString(), "", false) != 0)
            {
              if (Operators.CompareString(Add1, "", false) != 0)
              {
                Add1 = Add1 + ",";
              }

              Add1 = Add1 + DtCust.Rows[0]["CUC_ADD2"].ToString();
            }

            if (wFORMAT)
            {
              HTMLstr = HTMLstr.Replace("[Customer]", Strings.StrConv(DtCust.Rows[0]["CUC_NAME"].ToString(), VbStrConv.Uppercase, 0));
              HTMLstr = HTMLstr.Replace("[CustomerAddr]", Strings.StrConv(Add1, VbStrConv.Uppercase, 0));
            }
            else
            {
              HTMLstr = HTMLstr.Replace("[Customer]", Strings.StrConv(DtCust.Rows[0]["CUC_NAME"].ToString(), VbStrConv.ProperCase, 0));
              HTMLstr = HTMLstr.Replace("[CustomerAddr]", Strings.StrConv(Add1, VbStrConv.ProperCase, 0));
            }

            HTMLstr = HTMLstr.Replace("[CustGst]", DtCust.Rows[0]["Cuc_Gstin"].ToString());

            // The registration caption and GSTIN appear only on credit bills with a GST setting
            // other than "N". Otherwise both placeholders are cleared.
            if (Operators.CompareString(DisData.Rows[0]["DMC_CACR"].ToString(), "Credit", false) == 0 & Operators.CompareString(MHC_GST, "N", false) != 0)
            {
              HTMLstr = HTMLstr.Replace("[CusttinNo]", "Customer Reg. No");
              HTMLstr = HTMLstr.Replace("[CustTinval]", DtCust.Rows[0]["Cuc_Gstin"].ToString());
            }
            else
            {
              HTMLstr = HTMLstr.Replace("[CusttinNo]", "");
              HTMLstr = HTMLstr.Replace("[CustTinval]", "");
            }
          }
        }
        else if (Information.IsDBNull(DisData.Rows[0]["CUC_NAME"]))
        {
          HTMLstr = HTMLstr.Replace("[Customer]", "0");
        }
        else
        {
          string Add1 = "";

          if (Operators.CompareString(DisData.Rows[0]["CUC_ADD1"].ToString(), "", false) != 0)
          {
            Add1 = DisData.Rows[0]["CUC_ADD1"].ToString();
          }

          if (Operators.CompareString(DisData.Rows[0]["CUC_ADD2"].ToString(), "", false) != 0)
          {
            if (Operators.CompareString(Add1, "", false) != 0)
            {
              Add1 = Add1 + ",";
            }

            Add1 = Add1 + DisData.Rows[0]["CUC_ADD2"].ToString();
          }

          if (wFORMAT)
          {
            HTMLstr = HTMLstr.Replace("[Customer]", Strings.StrConv(DisData.Rows[0]["CUC_NAME"].ToString(), VbStrConv.Uppercase, 0));
            HTMLstr = HTMLstr.Replace("[CustomerAddr]", Strings.StrConv(Add1, VbStrConv.Uppercase, 0));
          }
          else
          {
            HTMLstr = HTMLstr.Replace("[Customer]", Strings.StrConv(DisData.Rows[0]["CUC_NAME"].ToString(), VbStrConv.ProperCase, 0));
            HTMLstr = HTMLstr.Replace("[CustomerAddr]", Strings.StrConv(Add1, VbStrConv.ProperCase, 0));
          }

          if (Operators.CompareString(DisData.Rows[0]["DMC_CACR"].ToString(), "Credit", false) == 0 & Operators.CompareString(MHC_GST, "N", false) != 0)
          {
            HTMLstr = HTMLstr.Replace("[CusttinNo]", "Customer Reg. No");
            HTMLstr = HTMLstr.Replace("[CustTinval]", DisData.Rows[0]["Cuc_Gstin"].ToString());
          }
          else
          {
            HTMLstr = HTMLstr.Replace("[CusttinNo]", "");
            HTMLstr = HTMLstr.Replace("[CustTinval]", "");
          }
        }

        // An employee code on the bill marks staff credit. The caption and the employee name are
        // printed only then.
        string Emp = Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["Dmc_Empcode"]), "", DisData.Rows[0]["Dmc_Empcode"]));

        if (Operators.CompareString(Emp, "", false) != 0)
        {
          HTMLstr = HTMLstr.Replace("[StaffCredit]", "Employee Name");
          HTMLstr = HTMLstr.Replace("[StaffName]", Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["EmpName"]), "", DisData.Rows[0]["EmpName"])));
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[StaffCredit]", "");
          HTMLstr = HTMLstr.Replace("[StaffName]", "");
        }

        // A bill without a scheme prints "0" in the scheme slot.
        if (Information.IsDBNull(DisData.Rows[0]["scc_desc"]))
        {
          HTMLstr = HTMLstr.Replace("[Scheme]", "0");
        }
        else if (wFORMAT)
        {
          HTMLstr = HTMLstr.Replace("[Scheme]", Strings.StrConv(DisData.Rows[0]["scc_desc"].ToString(), VbStrConv.Uppercase, 0));
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[Scheme]", Strings.StrConv(DisData.Rows[0]["scc_desc"].ToString(), VbStrConv.ProperCase, 0));
        }

        // The discount category lookup runs only when the template has the slot and the bill has a
        // scheme code. The non-short-circuit & still evaluates both sides.
        if (HTMLstr.IndexOf("[SchemeDiscCategory]") != -1 & Operators.CompareString(DisData.Rows[0]["Sc_Code"].ToString(), "", false) != 0)
        {
          DataTable SchemeDiscCategory = IpDischargeBillBLL.GetDiscountCategory(DisData.Rows[0]["Sc_Code"].ToString());

          if (SchemeDiscCategory.Rows.Count > 0)
          {
            HTMLstr = HTMLstr.Replace("[SchemeDiscCategory]", SchemeDiscCategory.Rows[0]["DiscountCategory"].ToString());
            HTMLstr = HTMLstr.Replace("[SchemeDiscAuthority]", SchemeDiscCategory.Rows[0]["DiscAuthority"].ToString());
          }
          else
          {
            HTMLstr = HTMLstr.Replace("[SchemeDiscCategory]", "");
            HTMLstr = HTMLstr.Replace("[SchemeDiscAuthority]", "");
          }
        }

        var BLLMenu = new MenuBLL();
        bool isOriginalDischargePrint;
        isOriginalDischargePrint = false;
        // Scans the user's IP menu rights for ALLOW_ORIGINAL_DISCHARGE_PRINT. A user holding it
        // never gets the "Duplicate Bill" caption.
        DataTable DtPriv = BLLMenu.GetUserMenuData(Conversions.ToString(Session["HoCode"]), Conversions.ToString(Session["UserCode"]), Conversions.ToString(Session["UserName"]), "IP", "S", "");

        if (DtPriv.Rows.Count > 0)
        {
          int MenuCount = 0;
          for (MenuCount = 0; MenuCount <= DtPriv.Rows.Count - 1; MenuCount++)
          {
            if (Operators.CompareString(DtPriv.Rows[MenuCount]["CMENU_UNIQUEID"].ToString(), "ALLOW_ORIGINAL_DISCHARGE_PRINT", false) == 0)
            {
              isOriginalDischargePrint = true;
            }
          }
        }

        int SummaryCount = 0;

        // Count of earlier summary prints. It is written back as SummaryCount + 1 only after a PDF
        // is produced. For example, with OrginalCount 1, a stored count of 2 prints "Duplicate
        // Bill" for an unprivileged user, while a count of 1 does not.
        SummaryCount = (int)Math.Round(Conversion.Val(DisData.Rows[0]["SummPrintCopy"]));

        if (Conversion.Val(DisData.Rows[0]["SummPrintCopy"]) > OrginalCount)
        {
          if (!isOriginalDischargePrint)
          {
            HTMLstr = HTMLstr.Replace("[DuplicateBill]", "Duplicate Bill");
          }
          else
          {
            HTMLstr = HTMLstr.Replace("[DuplicateBill]", "");
          }
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[DuplicateBill]", "");
        }

        HTMLstr = HTMLstr.Replace("[contactno]", DisData.Rows[0]["PTC_MOBILE"].ToString());
        HTMLstr = HTMLstr.Replace("[claimnumber]", DisData.Rows[0]["DMC_INSCLAIM"].ToString());

        // Remarks are printed with a "Remarks:" prefix in proper case, or removed when the bill
        // has none.
        if (!(DisData.Rows[0]["dmc_desc"] is DBNull))
        {
          HTMLstr = HTMLstr.Replace("[Remarks]", "Remarks:" + Strings.StrConv(DisData.Rows[0]["dmc_desc"].ToString(), VbStrConv.ProperCase, 0));
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[Remarks]", string.Empty);
        }


        bool IsInsurance = false;
        // Insurance is looked up by the ipno parameter and the session HoCode. Any row marks the
        // patient as insured, which later decides whether [noninsured] shows a real amount.
        DataTable InsuranceData = IpDischargeBillBLL.GetPatientInsurance(ipno, Session["HoCode"].ToString());

        if (InsuranceData.Rows.Count > 0)
        {
          IsInsurance = true;

          if (wFORMAT)
          {
            HTMLstr = HTMLstr.Replace("[insurance]", Conversions.ToString(Interaction.IIf(Information.IsDBNull(InsuranceData.Rows[0]["inc_desc"]), "", Strings.StrConv(InsuranceData.Rows[0]["inc_desc"].ToString(), VbStrConv.Uppercase, 0))));
            HTMLstr = HTMLstr.Replace("[PolicyName]", Conversions.ToString(Interaction.IIf(Information.IsDBNull(InsuranceData.Rows[0]["POC_NAME"]), "", Strings.StrConv(InsuranceData.Rows[0]["POC_NAME"].ToString(), VbStrConv.Uppercase, 0))));
            HTMLstr = HTMLstr.Replace("[TPAName]", Conversions.ToString(Interaction.IIf(Information.IsDBNull(InsuranceData.Rows[0]["TPA_NAME"]), "", Strings.StrConv(InsuranceData.Rows[0]["TPA_NAME"].ToString(), VbStrConv.Uppercase, 0))));
          }
          else
          {
            HTMLstr = HTMLstr.Replace("[insurance]", Conversions.ToString(Interaction.IIf(Information.IsDBNull(InsuranceData.Rows[0]["inc_desc"]), "", Strings.StrConv(InsuranceData.Rows[0]["inc_desc"].ToString(), VbStrConv.ProperCase, 0))));
            HTMLstr = HTMLstr.Replace("[PolicyName]", Conversions.ToString(Interaction.IIf(Information.IsDBNull(InsuranceData.Rows[0]["POC_NAME"]), "", InsuranceData.Rows[0]["POC_NAME"].ToString())));
            HTMLstr = HTMLstr.Replace("[TPAName]", Conversions.ToString(Interaction.IIf(Information.IsDBNull(InsuranceData.Rows[0]["TPA_NAME"]), "", InsuranceData.Rows[0]["TPA_NAME"].ToString())));
          }

          HTMLstr = HTMLstr.Replace("[PlolicyNo]", Conversions.ToString(Interaction.IIf(Information.IsDBNull(InsuranceData.Rows[0]["INS_POLICYNO"]), "", InsuranceData.Rows[0]["INS_POLICYNO"].ToString())));
        }
        else
        {
          IsInsurance = false;
          // Without insurance the labels are removed too. "Policy/Card No" is removed before
          // "Policy" so that the shorter removal cannot leave a stray "/Card No".
          HTMLstr = HTMLstr.Replace("Policy/Card No", "");
          HTMLstr = HTMLstr.Replace("Policy", "");
          HTMLstr = HTMLstr.Replace("[PolicyName]", "");
          HTMLstr = HTMLstr.Replace("[PlolicyNo]", "");
          HTMLstr = HTMLstr.Replace("[Name]", "");
          HTMLstr = HTMLstr.Replace("[insurance]", "");
          HTMLstr = HTMLstr.Replace("[TPAName]", "");
        }

        var ApproximateBLL = new ApproximateBLL();
        // IP parameters give the pharmacy group code and the rounding digits for patient payable
        // and credit. Without a row, pharm stays empty and both digit counts stay 0.
        DataTable IPParamData = ApproximateBLL.GetIPParamDetails(Conversions.ToString(Session["HoCode"]));

        if (IPParamData.Rows.Count > 0)
        {
          pharm = Information.IsDBNull(IPParamData.Rows[0]["Ipc_Phcode"]) ? "" : IPParamData.Rows[0]["Ipc_Phcode"].ToString();
          DecimalPTPayable = (int)Math.Round(Conversion.Val(Conversions.ToString(Operators.ConcatenateObject(IPParamData.Rows[0]["IPN_NETDECROUND"], ""))));
          DecimalCredit = (int)Math.Round(Conversion.Val(Conversions.ToString(Operators.ConcatenateObject(IPParamData.Rows[0]["IPN_CRDECROUND"], ""))));
        }


        string BillPhGrp = "";
        int i;
        // Walks every bill row to build the totals. When a row's group code equals the pharmacy
        // code and the bill is not split, all pharmacy detail rows are added in place of that row.
        // So two pharmacy rows in DisData would add the pharmacy details twice. A row with a null
        // Pc_Code compares as "0".
        for (i = 0; i <= DisData.Rows.Count - 1; i++)
        {
          BillPhGrp = Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[i]["Pc_Code"]), 0, DisData.Rows[i]["Pc_Code"].ToString()));

          if (Operators.CompareString(BillPhGrp, pharm, false) == 0 & Operators.CompareString(SplitBill, "N", false) == 0)
          {
            for (cnt = 0; cnt <= DtrPharmacyDetails.Rows.Count - 1; cnt++)
            {
              GrossTotalAmt = GrossTotalAmt + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[cnt]["Gross"]), 0, DtrPharmacyDetails.Rows[cnt]["Gross"].ToString()))));
              DiscountTotAmt = DiscountTotAmt + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[cnt]["Discount"]), 0, DtrPharmacyDetails.Rows[cnt]["Discount"].ToString()))));
              NetTotalAmt = NetTotalAmt + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[cnt]["Net"]), 0, DtrPharmacyDetails.Rows[cnt]["Net"].ToString()))));

              // Pharmacy returns are summed only for the non-split bill. The split path sums them
              // separately before building the split table.
              if (IncludeTaxes)
              {
                PharmSplitReturn = PharmSplitReturn + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[cnt]["Ret"]), 0, DtrPharmacyDetails.Rows[cnt]["Ret"].ToString())))) + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[cnt]["Taxret"]), 0, DtrPharmacyDetails.Rows[cnt]["Taxret"].ToString()))));
              }
              else
              {
                PharmSplitReturn = PharmSplitReturn + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[cnt]["Ret"]), 0, DtrPharmacyDetails.Rows[cnt]["Ret"].ToString()))));
              }
            }
          }
          else
          {
            // print non pharmacy group
            GrossTotalAmt = GrossTotalAmt + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[i]["Gross"]), 0, DisData.Rows[i]["Gross"].ToString()))));
            // Non-pharmacy rows and, in split mode, pharmacy rows as well add their own Gross,
            // Dsn_Discount and Net columns.
            DiscountTotAmt = DiscountTotAmt + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[i]["Dsn_Discount"]), 0, DisData.Rows[i]["Dsn_Discount"].ToString()))));
            NetTotalAmt = NetTotalAmt + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[i]["Net"]), 0, DisData.Rows[i]["Net"].ToString()))));
          }

          // Advance, co-payment, payable, credit, tax and cess are read from row 0 on every pass,
          // so they end up as the header values. NotInsTotalAmt is the only one of these that adds
          // up over all rows.
          Advance = Convert.ToDouble(Convert.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["Dmn_Advancecr"]), 0, DisData.Rows[0]["Dmn_Advancecr"].ToString()))) + Convert.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["Dmn_Advancech"]), 0, DisData.Rows[0]["Dmn_Advancech"].ToString()))));
          PTCoPayableTotal = Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["Rpn_Totcopayment"]), 0, DisData.Rows[0]["Rpn_Totcopayment"].ToString()))));
          NotInsTotalAmt = NotInsTotalAmt + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[i]["Dsn_Notinsured"]), 0, DisData.Rows[i]["Dsn_Notinsured"].ToString()))));
          PTPayable = Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["Dmn_Ptpayable"]), 0, DisData.Rows[0]["Dmn_Ptpayable"].ToString()))));
          Claim = Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["Dmn_Credit"]), 0, DisData.Rows[0]["Dmn_Credit"].ToString()))));
          TaxTotalAmt = Conversions.ToDouble(Convert.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["Salestaxch"]), 0, DisData.Rows[0]["Salestaxch"].ToString()))) + Convert.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["Salestaxcr"]), 0, DisData.Rows[0]["Salestaxcr"].ToString()))));
          SgstTotalAmt = Conversions.ToDouble(Convert.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["DMN_TAXSPLIT1CH"]), 0, DisData.Rows[0]["DMN_TAXSPLIT1CH"].ToString()))) + Convert.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["DMN_TAXSPLIT1CR"]), 0, DisData.Rows[0]["DMN_TAXSPLIT1CR"].ToString()))));
          CgstTotalAmt = Conversions.ToDouble(Convert.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["DMN_TAXSPLIT2CH"]), 0, DisData.Rows[0]["DMN_TAXSPLIT2CH"].ToString()))) + Convert.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["DMN_TAXSPLIT2CR"]), 0, DisData.Rows[0]["DMN_TAXSPLIT2CR"].ToString()))));
          // NetWithTaxAmt uses the running NetTotalAmt, so after the last pass it holds the full
          // net plus the header tax.
          NetWithTaxAmt = TaxTotalAmt + NetTotalAmt;
          CessTotalAmt = Conversions.ToDouble(Convert.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["Cessch"]), 0, DisData.Rows[0]["Cessch"].ToString()))) + Convert.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["Cesscr"]), 0, DisData.Rows[0]["Cesscr"].ToString()))));
          RowAdvance = Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[i]["Adv"]), 0, DisData.Rows[i]["Adv"].ToString()))));

          // The amount settled from advance is recomputed on every pass, so the last row's Adv
          // decides it. It is non-zero only on approved multi-credit bills not sent for approval
          // and with a positive row advance. For example, an advance of 1000 with a payable of
          // -300 gives 700. A non-negative payable gives the full Advance.
          if (Operators.CompareString(DisData.Rows[0]["dmc_cacr"].ToString(), "Credit", false) == 0 & Operators.CompareString(DisData.Rows[0]["DMC_MULTICREDITDISBILL"].ToString(), "A", false) == 0 & Operators.CompareString(DisData.Rows[0]["DMC_SENDFORAPPROVAL"].ToString(), "N", false) == 0 & RowAdvance > 0d)
          {
            if (PTPayable < 0d)
            {
              BalanceToBeSettled = RowAdvance + PTPayable;
            }
            else
            {
              BalanceToBeSettled = Advance;
            }
          }
          else
          {
            BalanceToBeSettled = Conversions.ToDouble(Strings.FormatNumber(0, decimalcount));
          }
        }

        // Discount and net totals have the lab discount and lab return taken off, but gross does
        // not. For example, a net of 10000 with a lab return of 400 prints 9600.
        HTMLstr = HTMLstr.Replace("[grosstot]", Strings.FormatNumber(GrossTotalAmt, decimalcount));
        HTMLstr = HTMLstr.Replace("[discount]", Strings.FormatNumber(DiscountTotAmt - LabDiscounTot, decimalcount));
        HTMLstr = HTMLstr.Replace("[TotalAmount]", Strings.FormatNumber(NetTotalAmt - LabReturnTot, decimalcount));
        HTMLstr = HTMLstr.Replace("[copay]", Strings.FormatNumber(PTCoPayableTotal, decimalcount));
        HTMLstr = HTMLstr.Replace("[taxamount]", Strings.FormatNumber(TaxTotalAmt, decimalcount));
        HTMLstr = HTMLstr.Replace("[CESS]", Strings.FormatNumber(CessTotalAmt, decimalcount));
        HTMLstr = HTMLstr.Replace("[netamountwithtax]", Strings.FormatNumber(NetWithTaxAmt - LabReturnTot, decimalcount));

        // CGST and SGST are filled only when the template has a [CGST] slot. The SGST placeholder
        // is replaced only inside this check.
        if (HTMLstr.Contains("[CGST]"))
        {
          HTMLstr = HTMLstr.Replace("[CGST]", Strings.FormatNumber(CgstTotalAmt, decimalcount));
          HTMLstr = HTMLstr.Replace("[SGST]", Strings.FormatNumber(SgstTotalAmt, decimalcount));
        }

        string BilledUser = Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["USC_NAME"]), "", DisData.Rows[0]["USC_NAME"].ToString()));

        HTMLstr = HTMLstr.Replace("[user]", BilledUser);
        string PrintedUser = Session["UserName"].ToString();
        HTMLstr = HTMLstr.Replace("[PrintedUser]", PrintedUser);

        string CounterName = Conversions.ToString(Interaction.IIf(Information.IsDBNull(DisData.Rows[0]["CNC_DESC"]), "", DisData.Rows[0]["CNC_DESC"].ToString()));

        HTMLstr = HTMLstr.Replace("[CounterName]", CounterName);

        // Non-insured amounts are shown only for insured patients. Everyone else gets a formatted
        // zero.
        if (IsInsurance)
        {
          HTMLstr = HTMLstr.Replace("[noninsured]", Strings.FormatNumber(NotInsTotalAmt, decimalcount));
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[noninsured]", Strings.FormatNumber(0, decimalcount));
        }

        // Banker's rounding to the configured digits. With 0 digits, 2.5 becomes 2 and 3.5 becomes
        // 4.
        PTPayable = Math.Round(PTPayable, DecimalPTPayable, MidpointRounding.ToEven);
        Claim = Math.Round(Claim, DecimalCredit, MidpointRounding.ToEven);

        // For a split bill these placeholders are filled only at the end, after the split table
        // has used up advance and reduced the payable.
        if (Operators.CompareString(SplitBill, "N", false) == 0)
        {
          HTMLstr = HTMLstr.Replace("[advance]", Strings.FormatNumber(Advance, decimalcount));
          HTMLstr = HTMLstr.Replace("[advancesettled]", Strings.FormatNumber(BalanceToBeSettled, decimalcount));
          // [ptpay] is always positive and [ptpayorg] keeps the sign. A payable of -250 prints 250
          // with the caption "Return to patient" chosen below.
          HTMLstr = HTMLstr.Replace("[ptpay]", Strings.FormatNumber(Math.Abs(PTPayable), decimalcount));
          HTMLstr = HTMLstr.Replace("[ptpayorg]", Strings.FormatNumber(PTPayable, decimalcount));
        }

        HTMLstr = HTMLstr.Replace("[claim]", Strings.FormatNumber(Claim, decimalcount));

        if (Operators.CompareString(DisData.Rows[0]["DMC_CACR"].ToString(), "Credit", false) == 0)
        {
          HTMLstr = HTMLstr.Replace("[ApprovedAmt]", Strings.FormatNumber(Claim, decimalcount));
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[ApprovedAmt]", Strings.FormatNumber(0, decimalcount));
        }

        if (PTPayable < 0d)
        {
          HTMLstr = HTMLstr.Replace("[PTPAYCAPTION]", "Return to patient");
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[PTPAYCAPTION]", "Patient Payable");
        }


        // The payable is written in words from its absolute value, so a refund is not worded as a
        // negative amount.
        HTMLstr = HTMLstr.Replace("[Cash In Words]", _genFun.NumberToWords(Convert.ToDecimal(Math.Abs(PTPayable)), decimalcount, currencyName, currencyCoin));
        HTMLstr = HTMLstr.Replace("[ClaimInWords]", _genFun.NumberToWords(Convert.ToDecimal(Claim), decimalcount, currencyName, currencyCoin));

        DataTable Receipt = IpDischargeBillBLL.GetReceiptdetails(slno);
        double discount = 0d;
        // The billable amount is net minus lab return, formatted to decimalcount and parsed back
        // to a decimal. It is compared with the receipt discount and advance further down.
        decimal toBillAmount;
        decimal BalAmount = 0m;
        decimal BillSettFlag;

        // ""Calc the Billable amount
        toBillAmount = Conversions.ToDecimal(Strings.FormatNumber(NetTotalAmt - LabReturnTot, decimalcount));

        // Receipt settlement and discount are shown only for non-split bills. Otherwise the slots
        // get zeros, and BillSettFlag is 0 so no balance is computed.
        if (Receipt.Rows.Count > 0 & Operators.CompareString(SplitBill, "N", false) == 0)
        {
          double SettAmt;

          SettAmt = Conversions.ToDouble(Conversions.ToString(Interaction.IIf(Information.IsDBNull(Receipt.Rows[0]["Settlement"]), 0, Receipt.Rows[0]["Settlement"].ToString())));

          // A negative settlement means money went back to the patient. The caption becomes
          // "Refunded" and the amount is printed as an absolute value.
          if (Convert.ToDecimal(SettAmt) < decimal.Zero)
          {
            HTMLstr = HTMLstr.Replace("[SettlementCap]", "Refunded");
          }
          else
          {
            HTMLstr = HTMLstr.Replace("[SettlementCap]", "Received");
          }

          HTMLstr = HTMLstr.Replace("[Settlement]", Strings.FormatNumber(Math.Abs(Convert.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(Receipt.Rows[0]["Settlement"]), 0, Receipt.Rows[0]["Settlement"].ToString())))), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.False));
          HTMLstr = HTMLstr.Replace("[RecDiscount]", Strings.FormatNumber(Convert.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(Receipt.Rows[0]["Discount"]), 0, Receipt.Rows[0]["Discount"].ToString()))), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.False));

          // The receipt discount category is filled only when the template has the slot and the
          // receipt discount is above zero. One category prints as plain text, and several become
          // a small two-column table of description and amount.
          if (HTMLstr.IndexOf("[IPReceiptDiscCategory]") != -1 & Conversion.Val(Receipt.Rows[0]["Discount"].ToString()) > 0d)
          {
            DataTable ReceiptDiscCategory = IpDischargeBillBLL.GetReceiptDiscountCategory(slno);

            if (ReceiptDiscCategory.Rows.Count > 0)
            {
              if (ReceiptDiscCategory.Rows.Count == 1)
              {
                HTMLstr = HTMLstr.Replace("[IPReceiptDiscCategory]", ReceiptDiscCategory.Rows[0]["DCC_DESC"].ToString());
              }
              else
              {
                string htmlTable1 = "";
                htmlTable1 = "<table style='width:100%;' class='clsdisccatTable'>";

                foreach (DataRow CategoryRow in ReceiptDiscCategory.Rows)
                {
                  htmlTable1 += "<tr>";

                  if (wFORMAT)
                  {
                    htmlTable1 = htmlTable1 + "<td>" + CategoryRow["dcc_desc"].ToString() + "</td>";
                  }
                  else
                  {
                    htmlTable1 = htmlTable1 + "<td>" + Strings.StrConv(CategoryRow["dcc_desc"].ToString(), VbStrConv.ProperCase, 0) + "</td>";
                  }

                  htmlTable1 = htmlTable1 + "<td>" + Strings.FormatNumber(CategoryRow["Discount"].ToString(), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.False) + "</td>";
                  htmlTable1 += "</tr>";
                }

                htmlTable1 += "</table>";
                HTMLstr = HTMLstr.Replace("[IPReceiptDiscCategory]", htmlTable1);
              }
            }
            else
            {
              HTMLstr = HTMLstr.Replace("[IPReceiptDiscCategory]", "");
            }
          }
          else
          {
            HTMLstr = HTMLstr.Replace("[IPReceiptDiscCategory]", "");
          }

          if (!(Receipt.Rows[0]["Discount"] is DBNull))
          {
            discount = Conversions.ToDouble(Receipt.Rows[0]["Discount"]);
          }

          // Despite its name, BillSettFlag holds the receipt discount rounded to decimalcount. It
          // drives the balance calculation below.
          BillSettFlag = Conversions.ToDecimal(Strings.FormatNumber(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(Receipt.Rows[0]["Discount"]), 0, Receipt.Rows[0]["Discount"].ToString()))), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.False));
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[IPReceiptDiscCategory]", "");
          HTMLstr = HTMLstr.Replace("[SettlementCap]", "");
          HTMLstr = HTMLstr.Replace("[Settlement]", Strings.FormatNumber(0, decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.False));
          HTMLstr = HTMLstr.Replace("[RecDiscount]", Strings.FormatNumber(0, decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.False));
          BillSettFlag = Conversions.ToDecimal(Strings.FormatNumber(0, decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.False));
        }


        // A balance is printed only when there is a receipt discount that does not exceed billable
        // minus advance. For example, billable 5000, advance 1000 and discount 500 give 3500. In
        // every other case [BalanceAmount] shows 0.
        if (BillSettFlag > 0m & Convert.ToDouble(BillSettFlag) <= Convert.ToDouble(toBillAmount) - Advance)
        {
          // Replace the Bill Balance and the Balance to be settle
          BalAmount = Conversions.ToDecimal(Strings.FormatNumber(Convert.ToDouble(toBillAmount) - Advance - Convert.ToDouble(BillSettFlag), -1, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
        }

        HTMLstr = HTMLstr.Replace("[BalanceAmount]", Strings.FormatNumber(BalAmount, decimalcount));
        HTMLstr = HTMLstr.Replace("[BalanceAmountinwords]", Strings.StrConv(_genFun.NumberToWords(BalAmount, decimalcount, currencyName, currencyCoin), VbStrConv.ProperCase, 0));


        // The receipt discount is taken off the payable before rounding. For example, a payable of
        // 1200.40 and a discount of 200 with 0 payable digits give 1000 for [ptpayTotal].
        // [ptpayTotalOrg] keeps the sign where [ptpayTotal] does not.
        if (Operators.CompareString(SplitBill, "N", false) == 0)
        {
          PTPayDiscTotAmt = Math.Round(Math.Abs(PTPayable - discount), DecimalPTPayable, MidpointRounding.ToEven);
          HTMLstr = HTMLstr.Replace("[ptpayTotal]", Strings.FormatNumber(PTPayDiscTotAmt, decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));

          HTMLstr = HTMLstr.Replace("[ptpayTotalOrg]", Strings.FormatNumber(Math.Round(PTPayable - discount, DecimalPTPayable, MidpointRounding.ToEven), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
          HTMLstr = HTMLstr.Replace("[ptpayTotalinwords]", _genFun.NumberToWords(Convert.ToDecimal(PTPayDiscTotAmt), decimalcount, currencyName, currencyCoin));
          HTMLstr = HTMLstr.Replace("[ptpayTotalinProper]", Strings.StrConv(_genFun.NumberToWords(Convert.ToDecimal(PTPayDiscTotAmt), decimalcount, currencyName, currencyCoin), VbStrConv.ProperCase, 0));
          HTMLstr = HTMLstr.Replace("[Netamtinwords]", Strings.StrConv(_genFun.NumberToWords(Convert.ToDecimal(NetTotalAmt - LabReturnTot), decimalcount, currencyName, currencyCoin), VbStrConv.ProperCase, 0));
          HTMLstr = HTMLstr.Replace("[Netamttaxinwords]", Strings.StrConv(_genFun.NumberToWords(Convert.ToDecimal(NetWithTaxAmt - LabReturnTot), decimalcount, currencyName, currencyCoin), VbStrConv.ProperCase, 0));
          HTMLstr = HTMLstr.Replace("[PharmReturn]", Strings.FormatNumber(PharmSplitReturn, decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
        }
        else
        {
          HTMLstr = HTMLstr.Replace("[PharmReturn]", Strings.FormatNumber(0, decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
        }

        HTMLstr = HTMLstr.Replace("[OtherReturn]", Strings.FormatNumber(LabReturn, decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
        // Process the HTML String to extract tables 
        PrintTableList Printtables = _genFun.GetPrintTable(HTMLstr);
        // With clause used for setting the header style for Items Table.

        PrintTable ItemTable = Printtables.GetPrintTable("[Item List]");

        // Table definitions were parsed out of the current template by GetPrintTable just above.
        // ItemTable is used without a null check, so the template must define [Item List], while
        // [Item Tax] may be missing and is checked before use.
        PrintTable TaxPrintTable = Printtables.GetPrintTable("[Item Tax]");
        // The table style, header row style and per-column styles all come from the template's
        // table definition.
        HTMLTable.AppendLine("<table id='tblproList'  cellspacing='0' cellpadding='1' style='" + ItemTable.TableStyle + "'>");


        HTMLTable.AppendLine("<thead>");
        HTMLTable.AppendLine("      <tr style='" + ItemTable.HeaderRowStyle + "' >");
        // Header Settings for header Bill Items

        foreach (PrintField head in ItemTable.Fields)
        {
          if (head.Visible)
          {
            string IdStr = head.Id;

            // The two tax columns get a header only when MHC_GST is "Y". The body cells follow the
            // same rule so headers and cells stay aligned.
            if (Operators.CompareString(IdStr, "Tax Amount", false) == 0)
            {
              if (Operators.CompareString(MHC_GST, "Y", false) == 0)
              {
                HTMLTable.AppendLine("        <th style='" + head.HeaderStyle + ItemTable.HeaderDefaultCellStyle + "'>" + head.Title + "</th>");
              }
            }
            else if (Operators.CompareString(IdStr, "Net Amount With Tax", false) == 0)
            {
              if (Operators.CompareString(MHC_GST, "Y", false) == 0)
              {
                HTMLTable.AppendLine("        <th style='" + head.HeaderStyle + ItemTable.HeaderDefaultCellStyle + "'>" + head.Title + "</th>");
              }
            }
            else
            {
              HTMLTable.AppendLine("        <th style='" + head.HeaderStyle + ItemTable.HeaderDefaultCellStyle + "'>" + head.Title + "</th>");
            }
          }
        }

        HTMLTable.AppendLine("      </tr>");
        HTMLTable.AppendLine("     </thead>");


        HTMLTable.AppendLine("     <tbody >");
        DataRow[] dr;

        // Rows are walked in the order DisData holds them, and srNo runs on across pharmacy and
        // non-pharmacy lines.
        dr = DisData.Select();

        for (cnt = 0; cnt < dr.Length; cnt++)
        {
          DataRow _dr = dr[cnt];
          PTDetails = 0;

          BillPhGrp = Conversions.ToString(Operators.ConcatenateObject(_dr["Pc_Code"], ""));

          // In the item table, the pharmacy group is always expanded into one line per pharmacy
          // detail row, whatever SplitBill is.
          if (Operators.CompareString(BillPhGrp, pharm, false) == 0)
          {
            for (int PharmIndex = 0; PharmIndex <= DtrPharmacyDetails.Rows.Count - 1; PharmIndex++)
            {
              srNo = srNo + 1;
              HTMLTable.AppendLine("<tr style='" + ItemTable.ItemRowStyle + "' >");

              foreach (PrintField Colum in ItemTable.Fields)
              {
                if (Colum.Visible)
                {
                  string IdStr = Colum.Id;

                  if (Operators.CompareString(IdStr, "Sl#", false) == 0)
                  {
                    HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Conversions.ToString(srNo) + "</td>");
                  }
                  else if (Operators.CompareString(IdStr, "Description", false) == 0)
                  {
                    if (wDescFormat)
                    {
                      // Angle brackets in descriptions are escaped so item names cannot break the
                      // generated table markup.
                      HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + DtrPharmacyDetails.Rows[PharmIndex]["pcc_desc"].ToString().Replace("<", "&lt;").Replace(">", "&gt;").ToUpper() + "</td>");
                    }
                    else
                    {
                      HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + DtrPharmacyDetails.Rows[PharmIndex]["pcc_desc"].ToString().Replace("<", "&lt;").Replace(">", "&gt;") + "</td>");
                    }
                  }
                  else if (Operators.CompareString(IdStr, "Cpt Code", false) == 0)
                  {
                    HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'></td>");
                  }
                  else if (Operators.CompareString(IdStr, "Gross Amount", false) == 0)
                  {
                    // Gross Amount, Gross Normal
                    HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Strings.FormatNumber(Convert.ToDouble(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[PharmIndex]["GROSS"]), 0, DtrPharmacyDetails.Rows[PharmIndex]["GROSS"].ToString()))), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault) + "</td>");
                  }
                  else if (Operators.CompareString(IdStr, "Gross Normal", false) == 0)
                  {
                    HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Strings.FormatNumber(Convert.ToDouble(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[PharmIndex]["GROSS"]), 0, DtrPharmacyDetails.Rows[PharmIndex]["GROSS"].ToString()))), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault) + "</td>");
                  }
                  else if (Operators.CompareString(IdStr, "Discount", false) == 0)
                  {
                    HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Strings.FormatNumber(Convert.ToDouble(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[PharmIndex]["DISCOUNT"]), 0, DtrPharmacyDetails.Rows[PharmIndex]["DISCOUNT"].ToString()))), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault) + "</td>");
                  }
                  else if (Operators.CompareString(IdStr, "Net Amount", false) == 0)
                  {
                    HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Strings.FormatNumber(Convert.ToDouble(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[PharmIndex]["NET"]), 0, DtrPharmacyDetails.Rows[PharmIndex]["NET"].ToString()))), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault) + "</td>");
                  }
                  else if (Operators.CompareString(IdStr, "Tax Amount", false) == 0)
                  {
                    if (Operators.CompareString(MHC_GST, "Y", false) == 0)
                    {
                      // The pharmacy tax cell is the tax charged minus the tax returned.
                      double PharmTaxAmt = Convert.ToDouble(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[PharmIndex]["Taxamt"]), 0, DtrPharmacyDetails.Rows[PharmIndex]["Taxamt"])) - Convert.ToDouble(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[PharmIndex]["TAXRET"]), 0, DtrPharmacyDetails.Rows[PharmIndex]["TAXRET"]));
                      HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Strings.FormatNumber(PharmTaxAmt, decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault) + "</td>");
                    }
                  }
                  else if (Operators.CompareString(IdStr, "Net Amount With Tax", false) == 0)
                  {
                    if (Operators.CompareString(MHC_GST, "Y", false) == 0)
                    {
                      // Net with tax is NET − TAXRET + Taxamt. For example, 100 − 2 + 12 prints
                      // 110.00 with two decimals.
                      PTDetails = Conversions.ToDouble(Strings.FormatNumber(Convert.ToDouble(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[PharmIndex]["NET"]), 0, DtrPharmacyDetails.Rows[PharmIndex]["NET"].ToString()))) - Convert.ToDouble(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[PharmIndex]["TAXRET"]), 0, DtrPharmacyDetails.Rows[PharmIndex]["TAXRET"])) + Convert.ToDouble(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[PharmIndex]["Taxamt"]), 0, DtrPharmacyDetails.Rows[PharmIndex]["Taxamt"].ToString()))), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));

                      HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Strings.FormatNumber(PTDetails, decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault) + "</td>");
                    }
                  }
                }
              }

              HTMLTable.AppendLine("</tr>");
            }
          }
          else
          {
            // A head code groups rows. Gross for the printed line is the sum of GROSS over every
            // row with that code. For example, two rows of 100 and 50 under the same code print
            // one line of 150. Discount and net come from the row that starts the run.
            double GrossGroupAmt = Conversion.Val(Conversions.ToString(Operators.ConcatenateObject(_dr["GROSS"], "")));

            if (!(_dr["hd_CODE"] is DBNull))
            {
              GrossGroupAmt = Conversion.Val(Conversions.ToString(Operators.ConcatenateObject(DisData.Compute("sum(GROSS)", Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("hd_CODE='", _dr["hd_CODE"]), "'"))), "")));
            }


            // A line is printed when the head code changes from the last printed one or is empty.
            // A null code becomes an empty string, so every such row prints with its own gross.
            if (!(Operators.CompareString(LastHeadCode, _dr["hd_CODE"].ToString(), false) == 0) | Operators.CompareString(_dr["hd_CODE"].ToString(), "", false) == 0)
            {
              srNo = srNo + 1;
              HTMLTable.AppendLine("<tr style='" + ItemTable.ItemRowStyle + "' >");

              foreach (PrintField Colum in ItemTable.Fields)
              {
                if (Colum.Visible)
                {
                  string IdStr = Colum.Id;

                  if (Operators.CompareString(IdStr, "Sl#", false) == 0)
                  {
                    HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Conversions.ToString(srNo) + "</td>");
                  }
                  else if (Operators.CompareString(IdStr, "Description", false) == 0)
                  {
                    if (wDescFormat)
                    {
                      HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + _dr["hd_name"].ToString().Replace("<", "&lt;").Replace(">", "&gt;").ToUpper() + "</td>");
                    }
                    else
                    {
                      HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + _dr["hd_name"].ToString().Replace("<", "&lt;").Replace(">", "&gt;") + "</td>");
                    }
                  }
                  else if (Operators.CompareString(IdStr, "Cpt Code", false) == 0)
                  {
                    HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'></td>");
                  }
                  else if (Operators.CompareString(IdStr, "Gross Amount", false) == 0)
                  {
                    // Non-pharmacy amounts use -1 digits, which takes the regional default rather
                    // than decimalcount.
                    HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Strings.FormatNumber(GrossGroupAmt, -1, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault) + "</td>");
                  }
                  else if (Operators.CompareString(IdStr, "Gross Normal", false) == 0)
                  {
                    HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Strings.FormatNumber(Conversion.Val(Interaction.IIf(Information.IsDBNull(_dr["GROSS"]), 0, _dr["GROSS"])), -1, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault) + "</td>");
                  }
                  else if (Operators.CompareString(IdStr, "Discount", false) == 0)
                  {
                    HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Strings.FormatNumber(Convert.ToDouble(Interaction.IIf(Information.IsDBNull(_dr["DSN_DISCOUNT"]), 0, _dr["DSN_DISCOUNT"])), -1, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault) + "</td>");
                  }
                  else if (Operators.CompareString(IdStr, "Net Amount", false) == 0)
                  {
                    HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Strings.FormatNumber(Convert.ToDouble(Interaction.IIf(Information.IsDBNull(_dr["NET"]), 0, _dr["NET"])), -1, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault) + "</td>");
                  }
                  else if (Operators.CompareString(IdStr, "Tax Amount", false) == 0)
                  {
                    if (Operators.CompareString(MHC_GST, "Y", false) == 0)
                    {
                      HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Strings.FormatNumber(Convert.ToDouble(Interaction.IIf(Information.IsDBNull(_dr["Tottax"]), 0, _dr["Tottax"])), -1, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault) + "</td>");
                    }
                  }
                  else if (Operators.CompareString(IdStr, "Net Amount With Tax", false) == 0)
                  {
                    if (Operators.CompareString(MHC_GST, "Y", false) == 0)
                    {
                      PTDetails = Conversions.ToDouble(Strings.FormatNumber(Convert.ToDouble(Interaction.IIf(Information.IsDBNull(_dr["NET"]), 0, _dr["NET"])) + Convert.ToDouble(Interaction.IIf(Information.IsDBNull(_dr["Tottax"]), 0, _dr["Tottax"])), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));

                      HTMLTable.AppendLine("<td style='" + Colum.ItemStyle + ItemTable.ItemDefaultCellStyle + "'>" + Strings.FormatNumber(PTDetails, decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault) + "</td>");
                    }
                  }
                }
              }

              HTMLTable.AppendLine("</tr>");
              // Updated only after a printed line, so the rows that follow under the same head
              // code are skipped.
              LastHeadCode = _dr["hd_CODE"].ToString();
            }
          }
        }

        // [salesret] is always printed as zero.
        HTMLstr = HTMLstr.Replace("[salesret]", Strings.FormatNumber(0, decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));

        HTMLTable.AppendLine("        </tbody></table>");
        HTMLstr = HTMLstr.Replace("[Item List]", HTMLTable.ToString());
        double SplitSum = 0d;

        // In split mode the pharmacy returns are summed here, because the totals loop skipped them
        // for this case.
        if (Operators.CompareString(SplitBill, "Y", false) == 0)
        {
          for (i = 0; i <= DtrPharmacyDetails.Rows.Count - 1; i++)
          {
            if (IncludeTaxes)
            {
              PharmSplitReturn = PharmSplitReturn + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[i]["Ret"]), 0, DtrPharmacyDetails.Rows[i]["Ret"].ToString())))) + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[i]["Taxret"]), 0, DtrPharmacyDetails.Rows[i]["Taxret"].ToString()))));
            }
            else
            {
              PharmSplitReturn = PharmSplitReturn + Conversions.ToDouble(Conversions.ToDecimal(Conversions.ToString(Interaction.IIf(Information.IsDBNull(DtrPharmacyDetails.Rows[i]["Ret"]), 0, DtrPharmacyDetails.Rows[i]["Ret"].ToString()))));
            }
          }

          // Split bills are grouped into sections by Billtype. A section starts whenever the type
          // differs from the previous row's, so one type spread over rows that are not next to
          // each other forms more than one section.
          DataTable SplitData = IpDischargeBillBLL.GetSplitBillDetails(slno);

          if (SplitData.Rows.Count > 0)
          {
            int SplitIteration = 0;

            PrintTable SplitPrintTable = Printtables.GetPrintTable("[Item Split]");
            int ColCount;

            // ColCount counts every field, visible or not, and sets the colspan of section
            // headings and of the caption cell of the summary rows.
            ColCount = SplitPrintTable.Fields.Count;
            SplitTable.AppendLine("<table id='tblSplitist' class='tblSplitist'  cellspacing='0' cellpadding='0' style='" + SplitPrintTable.TableStyle + "'>");
            SplitTable.AppendLine("<thead>");
            SplitTable.AppendLine("      <tr style='" + SplitPrintTable.HeaderRowStyle + " height:20px;' >");
            // Header Settings for header Bill Items

            foreach (PrintField head in SplitPrintTable.Fields)
            {
              if (head.Visible)
              {
                string IdStr = head.Id;

                if (Operators.CompareString(IdStr, "Sl#", false) == 0)
                {
                  SplitTable.AppendLine("<th style='" + head.HeaderStyle + SplitPrintTable.HeaderDefaultCellStyle + "'>" + head.Title + "</th>");
                }
                else if (Operators.CompareString(IdStr, "BillDate", false) == 0)
                {
                  SplitTable.AppendLine("<th style='" + head.HeaderStyle + SplitPrintTable.HeaderDefaultCellStyle + "'>" + head.Title + "</th>");
                }
                else if (Operators.CompareString(IdStr, "BillNo", false) == 0)
                {
                  SplitTable.AppendLine("<th style='" + head.HeaderStyle + SplitPrintTable.HeaderDefaultCellStyle + "'>" + head.Title + "</th>");
                }
                else if (Operators.CompareString(IdStr, "BillAmount", false) == 0)
                {
                  SplitTable.AppendLine("<th style='" + head.HeaderStyle + SplitPrintTable.HeaderDefaultCellStyle + "'>" + head.Title + "</th>");
                }
              }
            }

            SplitTable.AppendLine("      </tr>");
            SplitTable.AppendLine("     </thead>");
            SplitTable.AppendLine("     <tbody>");

            // Body Settings for Bill Items
            for (i = 0; i <= SplitData.Rows.Count - 1; i++)
            {
              // SplitSum adds up each split bill's Ptpay. It is reduced by the advance each
              // section uses and is later taken off the patient payable.
              SplitSum += Conversion.Val(Interaction.IIf(Information.IsDBNull(SplitData.Rows[i]["Ptpay"]), 0, SplitData.Rows[i]["Ptpay"]));

              string SplitBillType = Conversions.ToString(Interaction.IIf(Information.IsDBNull(SplitData.Rows[i]["Billtype"]), "", SplitData.Rows[i]["Billtype"]));

              // A new type first closes the previous section with Total, Advance and Balance rows,
              // then prints the bold heading for the new section.
              if (Operators.CompareString(OldBillType, SplitBillType, false) != 0)
              {
                SplitIteration = 0;

                if (i != 0)
                {
                  // The section total is the sum of Gross over all rows of the previous type.
                  object SumGross = SplitData.Compute("Sum(Gross)", "Billtype = '" + OldBillType + "'");
                  SplitTable.AppendLine("<tr  style='" + SplitPrintTable.ItemRowStyle + " height:20px;' >");
                  SplitTable.AppendLine("<td style='text-align:right;border-top:1px solid gray;' colspan='" + Conversions.ToString(ColCount - 1) + "'>Total</td>");
                  SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right;border-top:1px solid gray;'>", Interaction.IIf(Information.IsDBNull(SumGross), 0, Strings.FormatNumber(Conversion.Val(SumGross), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                  SplitTable.AppendLine("</tr>");

                  if (Operators.CompareString(OldBillType, "PB", false) == 0)
                  {
                    // Show the Medicine Return details in split
                    SplitTable.AppendLine("<tr  style='" + SplitPrintTable.ItemRowStyle + " height:20px;' >");
                    SplitTable.AppendLine("<td style='text-align:right' colspan='" + Conversions.ToString(ColCount - 1) + "' >Medicine Return</td>");
                    SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right'>", Interaction.IIf(Information.IsDBNull(PharmSplitReturn), 0, Strings.FormatNumber(Conversion.Val(PharmSplitReturn), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                    SplitTable.AppendLine("</tr>");
                    // Show the Advance
                    SplitTable.AppendLine("<tr  style='" + SplitPrintTable.ItemRowStyle + " height:20px;' >");
                    SplitTable.AppendLine("<td style='text-align:right' colspan='" + Conversions.ToString(ColCount - 1) + "'>Advance</td>");

                    // Advance is used section by section. For example, pharmacy gross 3000 with
                    // returns 200 and an advance of 1000 shows 1000 applied, a balance of 1800 and
                    // an advance of 0 for later sections. With an advance of 5000 it shows 2800
                    // applied, 2200 carried forward and a balance of 0.
                    if (Conversion.Val(Operators.SubtractObject(SumGross, PharmSplitReturn)) > Conversion.Val(Advance))
                    {
                      SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right'>", Interaction.IIf(Information.IsDBNull(Advance), 0, Strings.FormatNumber(Conversion.Val(Advance), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                      SplitBalLeft = Conversion.Val(Operators.SubtractObject(SumGross, PharmSplitReturn)) - Conversion.Val(Advance);
                      SplitSum = Conversion.Val(SplitSum) - Conversion.Val(Advance);
                      Advance = 0d;
                    }
                    else
                    {
                      SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right'>", Interaction.IIf(Information.IsDBNull(Operators.SubtractObject(SumGross, PharmSplitReturn)), 0, Strings.FormatNumber(Conversion.Val(Operators.SubtractObject(SumGross, PharmSplitReturn)), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                      Advance = Conversion.Val(Advance) - Conversion.Val(Operators.SubtractObject(SumGross, PharmSplitReturn));
                      SplitBalLeft = 0d;
                      SplitSum = Conversion.Val(SplitSum) - Conversion.Val(Operators.SubtractObject(SumGross, PharmSplitReturn));
                    }
                  }
                  else
                  {
                    SplitTable.AppendLine("<tr  style='" + SplitPrintTable.ItemRowStyle + " height:20px;' >");
                    SplitTable.AppendLine("<td style='text-align:right' colspan='" + Conversions.ToString(ColCount - 1) + "'>Advance</td>");

                    // Diet sections have no medicine return row, so gross alone is compared with
                    // the remaining advance.
                    if (Conversion.Val(SumGross) > Conversion.Val(Advance))
                    {
                      SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right'>", Interaction.IIf(Information.IsDBNull(Advance), 0, Strings.FormatNumber(Conversion.Val(Advance), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                      SplitBalLeft = Conversion.Val(SumGross) - Conversion.Val(Advance);
                      SplitSum = Conversion.Val(SplitSum) - Conversion.Val(Advance);
                      Advance = 0d;
                    }
                    else
                    {
                      SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right'>", Interaction.IIf(Information.IsDBNull(SumGross), 0, Strings.FormatNumber(Conversion.Val(SumGross), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                      Advance = Conversion.Val(Advance) - Conversion.Val(SumGross);
                      SplitBalLeft = 0d;
                      SplitSum = Conversion.Val(SplitSum) - Conversion.Val(SumGross);
                    }
                  }

                  SplitTable.AppendLine("</tr>");
                  SplitTable.AppendLine("<tr  style='" + SplitPrintTable.ItemRowStyle + " height:20px;' >");
                  SplitTable.AppendLine("<td style='text-align:right;border-bottom:1px solid gray;' colspan='" + Conversions.ToString(ColCount - 1) + "'>Balance</td>");
                  SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right;border-bottom:1px solid gray;'>", Interaction.IIf(Information.IsDBNull(SplitBalLeft), 0, Strings.FormatNumber(Conversion.Val(SplitBalLeft), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                  SplitTable.AppendLine("</tr>");
                }


                SplitTable.AppendLine("<tr  style='" + SplitPrintTable.ItemRowStyle + " height:20px;' >");

                // The type "PB" gets the pharmacy heading and every other type the diet heading.
                if (Operators.CompareString(SplitBillType, "PB", false) == 0)
                {
                  SplitTable.AppendLine("<td colspan='" + Conversions.ToString(ColCount) + "' style='font-weight:bold;'>PHARMACY CREDIT BILL SUMMARY</td>");
                }
                else
                {
                  SplitTable.AppendLine("<td colspan='" + Conversions.ToString(ColCount) + "' style='font-weight:bold;'>DIET CREDIT BILL SUMMARY</td>");
                }

                SplitTable.AppendLine("</tr>");
              }

              SplitTable.AppendLine("<tr  style='" + SplitPrintTable.ItemRowStyle + " height:20px;' >");

              foreach (PrintField Colum in SplitPrintTable.Fields)
              {
                if (Colum.Visible)
                {
                  string IdStr = Colum.Id;

                  if (Operators.CompareString(IdStr, "Sl#", false) == 0)
                  {
                    // Serial numbers restart at 1 in each section, because SplitIteration is reset
                    // when the type changes.
                    SplitTable.AppendLine("<td style='" + Colum.ItemStyle + SplitPrintTable.ItemDefaultCellStyle + "'>" + Conversions.ToString(SplitIteration + 1) + "</td>");
                    SplitIteration = SplitIteration + 1;
                  }
                  else if (Operators.CompareString(IdStr, "BillDate", false) == 0)
                  {
                    // No date cell is written when the split bill has no date.
                    if (!Information.IsDBNull(SplitData.Rows[i]["Bmd_Date"]))
                    {
                      DateTime BillDate = Conversions.ToDate(SplitData.Rows[i]["Bmd_Date"]);
                      SplitTable.AppendLine("<td style='" + Colum.ItemStyle + SplitPrintTable.ItemDefaultCellStyle + "'>" + BillDate.ToString("dd/MM/yyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "</td>");
                    }
                  }
                  else if (Operators.CompareString(IdStr, "BillNo", false) == 0)
                  {
                    SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='" + Colum.ItemStyle + SplitPrintTable.ItemDefaultCellStyle + "'>", Interaction.IIf(Information.IsDBNull(SplitData.Rows[i]["Bm_No"]), "", SplitData.Rows[i]["Bm_No"])), "</td>")));
                  }
                  else if (Operators.CompareString(IdStr, "BillAmount", false) == 0)
                  {
                    // Bill amounts are printed as stored, without decimalcount formatting.
                    SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='" + Colum.ItemStyle + SplitPrintTable.ItemDefaultCellStyle + "'>", Interaction.IIf(Information.IsDBNull(SplitData.Rows[i]["Gross"]), "", SplitData.Rows[i]["Gross"])), "</td>")));
                  }
                }
              }

              SplitTable.AppendLine("</tr>");
              OldBillType = SplitBillType;

              // The last row closes its own section with the same Total, Advance and Balance rows,
              // because no later type change would trigger them.
              if (i == SplitData.Rows.Count - 1)
              {
                object SumGross = SplitData.Compute("Sum(Gross)", "Billtype = '" + SplitBillType + "'");
                SplitTable.AppendLine("<tr style='" + SplitPrintTable.ItemRowStyle + " height:20px;' >");
                SplitTable.AppendLine("<td style='text-align:right;border-top:1px solid gray;' colspan='" + Conversions.ToString(ColCount - 1) + "'>Total</td>");
                SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right;border-top:1px solid gray;'>", Interaction.IIf(Information.IsDBNull(SumGross), 0, Strings.FormatNumber(Conversion.Val(SumGross), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                SplitTable.AppendLine("</tr>");

                if (Operators.CompareString(SplitBillType, "PB", false) == 0)
                {
                  SplitTable.AppendLine("<tr  style='" + SplitPrintTable.ItemRowStyle + " height:20px;' >");
                  SplitTable.AppendLine("<td style='text-align:right' colspan='" + Conversions.ToString(ColCount - 1) + "' >Medicine Return</td>");
                  SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right'>", Interaction.IIf(Information.IsDBNull(PharmSplitReturn), 0, Strings.FormatNumber(Conversion.Val(PharmSplitReturn), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                  SplitTable.AppendLine("</tr>");
                  SplitTable.AppendLine("<tr  style='" + SplitPrintTable.ItemRowStyle + " height:20px;' >");
                  SplitTable.AppendLine("<td style='text-align:right' colspan='" + Conversions.ToString(ColCount - 1) + "'>Advance</td>");

                  if (Conversion.Val(Operators.SubtractObject(SumGross, PharmSplitReturn)) > Conversion.Val(Advance))
                  {
                    SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right'>", Interaction.IIf(Information.IsDBNull(Advance), 0, Strings.FormatNumber(Conversion.Val(Advance), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                    SplitBalLeft = Conversion.Val(Operators.SubtractObject(SumGross, PharmSplitReturn)) - Conversion.Val(Advance);
                    SplitSum = Conversion.Val(SplitSum) - Conversion.Val(Advance);
                    Advance = 0d;
                  }
                  else
                  {
                    SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right'>", Interaction.IIf(Information.IsDBNull(Operators.SubtractObject(SumGross, PharmSplitReturn)), 0, Strings.FormatNumber(Conversion.Val(Operators.SubtractObject(SumGross, PharmSplitReturn)), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                    Advance = Conversion.Val(Advance) - Conversion.Val(Operators.SubtractObject(SumGross, PharmSplitReturn));
                    SplitBalLeft = 0d;
                    SplitSum = Conversion.Val(SplitSum) - Conversion.Val(Operators.SubtractObject(SumGross, PharmSplitReturn));
                  }
                }
                else
                {
                  SplitTable.AppendLine("<tr  style='" + SplitPrintTable.ItemRowStyle + " height:20px;' >");
                  SplitTable.AppendLine("<td style='text-align:right' colspan='" + Conversions.ToString(ColCount - 1) + "'>Advance</td>");

                  if (Conversion.Val(SumGross) > Conversion.Val(Advance))
                  {
                    SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right'>", Interaction.IIf(Information.IsDBNull(Advance), 0, Strings.FormatNumber(Conversion.Val(Advance), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                    SplitBalLeft = Conversion.Val(SumGross) - Conversion.Val(Advance);
                    SplitSum = Conversion.Val(SplitSum) - Conversion.Val(Advance);
                    Advance = 0d;
                  }
                  else
                  {
                    SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right'>", Interaction.IIf(Information.IsDBNull(SumGross), 0, Strings.FormatNumber(Conversion.Val(SumGross), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                    Advance = Conversion.Val(Advance) - Conversion.Val(SumGross);
                    SplitBalLeft = 0d;
                    SplitSum = Conversion.Val(SplitSum) - Conversion.Val(SumGross);
                  }
                }

                SplitTable.AppendLine("</tr>");
                SplitTable.AppendLine("<tr style='" + SplitPrintTable.ItemRowStyle + " height:20px;' >");
                SplitTable.AppendLine("<td style='text-align:right' colspan='" + Conversions.ToString(ColCount - 1) + "'>Balance</td>");
                SplitTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right'>", Interaction.IIf(Information.IsDBNull(SplitBalLeft), 0, Strings.FormatNumber(Conversion.Val(SplitBalLeft), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                SplitTable.AppendLine("</tr>");
              }
            }

            SplitTable.Append("</tbody>");
            SplitTable.Append("</table>");

            HTMLstr = HTMLstr.Replace("[Item Split]", SplitTable.ToString());
          }
        }

        if (Gstsplit)
        {
          if (!ReferenceEquals(TaxPrintTable, null))
          {
            // Detailed bill rows carry the per-tax-code taxable amount and the CGST, SGST and
            // total tax columns that are added up below.
            DataTable BillTaxDetails = IpDischargeBillBLL.DischargeBillForDetailPrint(slno, ipno, "", "", false, false, false, "", "N", "N", "", false, false, false, false, false);

            TaxTable.AppendLine("<table id='tblTaxList'  cellspacing='0' cellpadding='0' style='" + TaxPrintTable.TableStyle + "'>");
            TaxTable.AppendLine("<thead>");
            TaxTable.AppendLine("      <tr style='" + TaxPrintTable.HeaderRowStyle + "' >");

            foreach (PrintField head in TaxPrintTable.Fields)
            {
              if (head.Visible)
              {
                string IdStr = head.Id;

                if (Operators.CompareString(IdStr, "Tax%", false) == 0)
                {
                  TaxTable.AppendLine("<th style='" + head.HeaderStyle + TaxPrintTable.HeaderDefaultCellStyle + "'>" + head.Title + "</th>");
                }
                else if (Operators.CompareString(IdStr, "Taxamount", false) == 0)
                {
                  TaxTable.AppendLine("<th style='" + head.HeaderStyle + TaxPrintTable.HeaderDefaultCellStyle + "'>" + head.Title + "</th>");
                }
                else if (Operators.CompareString(IdStr, "Cgst", false) == 0)
                {
                  TaxTable.AppendLine("<th style='" + head.HeaderStyle + TaxPrintTable.HeaderDefaultCellStyle + "'>" + head.Title + "</th>");
                }
                else if (Operators.CompareString(IdStr, "Sgst", false) == 0)
                {
                  TaxTable.AppendLine("<th style='" + head.HeaderStyle + TaxPrintTable.HeaderDefaultCellStyle + "'>" + head.Title + "</th>");
                }
                else if (Operators.CompareString(IdStr, "Total", false) == 0)
                {
                  TaxTable.AppendLine("<th style='" + head.HeaderStyle + TaxPrintTable.HeaderDefaultCellStyle + "'>" + head.Title + "</th>");
                }
              }
            }

            TaxTable.AppendLine("      </tr>");
            TaxTable.AppendLine("     </thead>");
            TaxTable.AppendLine("     <tbody>");


            // Get Tax code and Description from master
            var PharmacyStoreBLL = new Datamate.Mediware.CAS.Domain.PharmacyStoreBLL();
            // One table row is written per tax master code. Cells are filled only for codes that
            // have matching bill rows, so unused codes leave an empty row.
            DataTable TaxMstDT = PharmacyStoreBLL.GetTax("");
            for (cnt = 0; cnt <= TaxMstDT.Rows.Count - 1; cnt++)
            {
              string TaxCode = Conversions.ToString(TaxMstDT.Rows[cnt]["Tx_Code"]);

              // Get Taxable Amount and Tax Amount against Tax Code
              DataRow[] filterRows = BillTaxDetails.Select("Tx_Code='" + TaxCode + "'");
              TaxTable.AppendLine("      <tr  style='" + TaxPrintTable.ItemRowStyle + "'>");
              foreach (PrintField Row in TaxPrintTable.Fields)
              {
                if (Row.Visible && filterRows.Length > 0)
                {
                  string IdStr = Row.Id;

                  if (Operators.CompareString(IdStr, "Tax%", false) == 0)
                  {
                    // The rate is taken from the first matching row, so all rows of one code are
                    // taken to share a rate.
                    TaxTable.AppendLine("<td style='" + Row.ItemStyle + TaxPrintTable.ItemDefaultCellStyle + "'>" + filterRows[0]["Taxper"].ToString() + "%</td>");
                  }
                  else if (Operators.CompareString(IdStr, "Taxamount", false) == 0)
                  {
                    object Total = BillTaxDetails.Compute("sum(Taxable)", "Tx_Code = '" + TaxCode + "'");
                    TaxTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='" + Row.ItemStyle + TaxPrintTable.ItemDefaultCellStyle + "'>", Interaction.IIf(Information.IsDBNull(Total), 0, Strings.FormatNumber(Conversion.Val(Total), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                  }
                  else if (Operators.CompareString(IdStr, "Cgst", false) == 0)
                  {
                    object CgstAmt = BillTaxDetails.Compute("sum(Cgst)", "Tx_Code = '" + TaxCode + "'");
                    TaxTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='" + Row.ItemStyle + TaxPrintTable.ItemDefaultCellStyle + "'>", Interaction.IIf(Information.IsDBNull(CgstAmt), 0, Strings.FormatNumber(Conversion.Val(CgstAmt), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                  }
                  else if (Operators.CompareString(IdStr, "Sgst", false) == 0)
                  {
                    object SgstAmt = BillTaxDetails.Compute("sum(Sgst)", "Tx_Code = '" + TaxCode + "'");
                    TaxTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='" + Row.ItemStyle + TaxPrintTable.ItemDefaultCellStyle + "'>", Interaction.IIf(Information.IsDBNull(SgstAmt), 0, Strings.FormatNumber(Conversion.Val(SgstAmt), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                  }
                  else if (Operators.CompareString(IdStr, "Total", false) == 0)
                  {
                    object Tottax = BillTaxDetails.Compute("sum(Tottax)", "Tx_Code = '" + TaxCode + "'");
                    TaxTable.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='" + Row.ItemStyle + TaxPrintTable.ItemDefaultCellStyle + "'>", Interaction.IIf(Information.IsDBNull(Tottax), 0, Strings.FormatNumber(Conversion.Val(Tottax), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault))), "</td>")));
                  }
                }
              }

              TaxTable.AppendLine("</tr>");
            }

            TaxTable.Append("</tbody>");
            TaxTable.Append("</table>");
            HTMLstr = HTMLstr.Replace("[Item Tax]", TaxTable.ToString());
          }
        }
        else
        {
          // Templates without the GST split marker get zero in the tax slab placeholder.
          HTMLstr = HTMLstr.Replace("[taxamountslab]", "0");
        }


        if (Operators.CompareString(SplitBill, "Y", false) == 0)
        {
          // The split bills' payable, less the advance they used, comes off the patient payable
          // only when it is positive. For example, 5000 less a SplitSum of 1800 leaves 3200. The
          // receipt was skipped in split mode, so discount is 0 here.
          if (PTPayable > 0d)
            PTPayable -= SplitSum;
          PTPayDiscTotAmt = Math.Round(Math.Abs(PTPayable - discount), DecimalPTPayable, MidpointRounding.ToEven);

          // Advance here is whatever the split sections did not use.
          HTMLstr = HTMLstr.Replace("[advance]", Strings.FormatNumber(Advance, decimalcount));
          HTMLstr = HTMLstr.Replace("[advancesettled]", Strings.FormatNumber(BalanceToBeSettled, decimalcount));
          HTMLstr = HTMLstr.Replace("[ptpay]", Strings.FormatNumber(Math.Abs(PTPayable), decimalcount));
          HTMLstr = HTMLstr.Replace("[ptpayorg]", Strings.FormatNumber(PTPayable, decimalcount));

          HTMLstr = HTMLstr.Replace("[ptpayTotal]", Strings.FormatNumber(PTPayDiscTotAmt, decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));

          HTMLstr = HTMLstr.Replace("[ptpayTotalOrg]", Strings.FormatNumber(Math.Round(PTPayable - discount, DecimalPTPayable, MidpointRounding.ToEven), decimalcount, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
          HTMLstr = HTMLstr.Replace("[ptpayTotalinwords]", _genFun.NumberToWords(Convert.ToDecimal(PTPayDiscTotAmt), decimalcount, currencyName, currencyCoin));
          HTMLstr = HTMLstr.Replace("[ptpayTotalinProper]", Strings.StrConv(_genFun.NumberToWords(Convert.ToDecimal(PTPayDiscTotAmt), decimalcount, currencyName, currencyCoin), VbStrConv.ProperCase, 0));
          HTMLstr = HTMLstr.Replace("[Netamtinwords]", Strings.StrConv(_genFun.NumberToWords(Convert.ToDecimal(NetTotalAmt - LabReturnTot), decimalcount, currencyName, currencyCoin), VbStrConv.ProperCase, 0));
          HTMLstr = HTMLstr.Replace("[Netamttaxinwords]", Strings.StrConv(_genFun.NumberToWords(Convert.ToDecimal(NetWithTaxAmt - LabReturnTot), decimalcount, currencyName, currencyCoin), VbStrConv.ProperCase, 0));
        }

        // The print timestamp uses the server culture, unlike the invariant bill dates above.
        HTMLstr = HTMLstr.Replace("[PrintDate]", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt"));

        // Exporting to Excel
        if (Operators.CompareString(Request["ExcelPrint"], "Y", false) == 0)
        {
          // The Excel path returns before the PDF is made and before the print count is updated,
          // so an export does not count as a print.
          PrintAreaDiv.InnerHtml = HTMLstr;
          ExportToExcel();
          return;
        }

        PDFGenerator PDFGenerator = new PDFGenerator();
        PDFGenerator.SourceHtmlString = HTMLstr;
        string Filename;
        // The file name is stamped with the current time to the second.
        Filename = "RES_" + DateTime.Now.ToString("dd_MM_yy_HH_mm_ss") + ".pdf";
        Response.ContentType = "application/pdf";
        Response.AddHeader("content-disposition", "inline;filename=" + Filename);
        Response.Write(PDFGenerator.GeneratePdfDocument(true));

        // A PDF generator error is logged with the full filled HTML for diagnosis. The response
        // gets status 500, and the method returns without raising the print count.
        if (Operators.CompareString(PDFGenerator.ErrorString, "", false) != 0)
        {
          _genFun.AddToLogFile("PrintDisBill ; Method Name : " + System.Reflection.MethodBase.GetCurrentMethod().Name + ", Exception Name: " + PDFGenerator.ErrorString);
          _genFun.AddToLogFile("PrintDisBill ; Method Name : " + System.Reflection.MethodBase.GetCurrentMethod().Name + ", Html Content: " + HTMLstr);
          Response.StatusCode = 500;
          return;
        }

        PDFGenerator.DebugMode = false;

        // Records one more summary print. The "S" mode matches the one used for the bill query,
        // and this is what makes later prints count as duplicates.
        IpDischargeBillBLL.UpdateBillForPrint(slno, "S", SummaryCount + 1);
      }
      catch (Exception ex)
      {
        // Failures anywhere above, such as a missing bill row or an unparsable amount, are logged
        // with the request URL and return status 500.
        _genFun.AddToLogFile("Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " , Exception: " + ex.Message + " Exception Path : " + HttpContext.Current.Request.RawUrl, ex);
        Response.StatusCode = 500;
      }
    }

  }
