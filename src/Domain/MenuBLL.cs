using System.Data;
using Datamate.Mediware.CAS.Core;

namespace Datamate.Mediware.CAS.Domain
{
  public class MenuBLL
  {
    // The privileges (CMENU_UNIQUEID) that the user holds in the module at the hospital.
    public DataTable GetUserMenuData(string HoCode, string UserCode, string UserName, string Module, string MenuType, string ParentMenu)
    {
      return SqlHelper.GetDataTable("select CMENU_UNIQUEID from USERMENU where UMC_HOCODE = @p0 and UMC_USCODE = @p1 and CMENU_MODULE = @p2", HoCode, UserCode, Module);
    }
  }
}
