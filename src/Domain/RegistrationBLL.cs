/*
 * Looks up a patient's PAN card field by patient number, giving an empty string when no patient
 * matches or the field is NULL.
 */
using Datamate.Mediware.CAS.Core;

namespace Datamate.Mediware.CAS.Domain
{
  public class RegistrationBLL
  {
    public string GetPANCardDetails(string PtNo)
    {
      System.Data.DataTable Patient = SqlHelper.GetDataTable("select PTC_PANCARD from PATIENTMAST where PT_NO = @p0", PtNo);
      return Patient.Rows.Count > 0 ? Patient.Rows[0]["PTC_PANCARD"].ToString() : "";
    }
  }
}
