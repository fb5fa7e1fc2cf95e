/*
 * Reads hospital master data: Retrieve turns each HOSPITALMAST row, in MHC_CODE order, into a
 * HospitalDto with its decimal count and does not read its Criteria. GetTaxSettings returns one
 * hospital's GST setting.
 */
using System.Collections.Generic;
using System.Data;
using Datamate.Mediware.CAS.Core;

namespace Datamate.Mediware.CAS.Domain
{
  public class Criteria
  {
  }

  public class HospitalDto
  {
    public int HospitalDecimal { get; set; }
  }

  public class HospitalBLL
  {
    public List<HospitalDto> Retrieve(Criteria Criteria)
    {
      List<HospitalDto> Hospitals = new List<HospitalDto>();

      foreach (DataRow Row in SqlHelper.GetDataTable("select MHN_DECIMAL from HOSPITALMAST order by MHC_CODE").Rows)
      {
        // Convert.ToInt32 throws on a NULL MHN_DECIMAL, since DBNull does not convert to a number.
        Hospitals.Add(new HospitalDto { HospitalDecimal = System.Convert.ToInt32(Row["MHN_DECIMAL"]) });
      }

      return Hospitals;
    }

    public DataTable GetTaxSettings(string HoCode)
    {
      return SqlHelper.GetDataTable("select MHC_GST from HOSPITALMAST where MHC_CODE = @p0", HoCode);
    }
  }
}
