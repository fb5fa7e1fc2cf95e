/*
 * Reads the currency name and coin notation from a single CURRENCYMAST row.
 */
using System.Data;
using Datamate.Mediware.CAS.Core;

namespace Datamate.Mediware.CAS.Domain
{
  public class OPBillBLL
  {
    public DataTable GetCurrencyAsDt()
    {
      return SqlHelper.GetDataTable("select CURRANCY, COINNOTATION from CURRENCYMAST limit 1");
    }
  }
}
