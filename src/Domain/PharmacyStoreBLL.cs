using System.Data;
using Datamate.Mediware.CAS.Core;

namespace Datamate.Mediware.CAS.Domain
{
  public class PharmacyStoreBLL
  {
    // The tax master: the tax TaxCode, or all of it for "".
    public DataTable GetTax(string TaxCode)
    {
      return SqlHelper.GetDataTable("select TX_CODE as Tx_Code, TXN_PER from TAXMAST where @p0 = '' or TX_CODE = @p0 order by TX_CODE", TaxCode);
    }
  }
}
