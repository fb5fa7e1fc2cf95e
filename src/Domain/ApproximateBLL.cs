/*
 * Reads the IP parameter row of a hospital code, with its pharmacy code aliased Ipc_Phcode.
 */
using System.Data;
using Datamate.Mediware.CAS.Core;

namespace Datamate.Mediware.CAS.Domain
{
  public class ApproximateBLL
  {
    public DataTable GetIPParamDetails(string HoCode)
    {
      return SqlHelper.GetDataTable("select IPC_PHCODE as Ipc_Phcode, IPN_NETDECROUND, IPN_CRDECROUND from IPPARAMETER where IPC_HOCODE = @p0", HoCode);
    }
  }
}
