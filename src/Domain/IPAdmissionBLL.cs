using System.Data;
using Datamate.Mediware.CAS.Core;

namespace Datamate.Mediware.CAS.Domain
{
  public class IPAdmissionBLL
  {
    // WhereCondition is the SQL condition that the caller builds on DEATHREGMAST.
    public DataTable SerachDeathEntry(string SearchKey, string WhereCondition)
    {
      return SqlHelper.GetDataTable("select DEATHREGMAST.PT_NO, DEATHREGMAST.DRD_DEATH from DEATHREGMAST where " + WhereCondition);
    }
  }
}
