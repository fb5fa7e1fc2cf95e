// Stand-in for the hospital system's sign-in, which is not part of this project: it finds the user by its code
// in USERMAST (no password), puts the values that the pages read into Session and goes on to ReturnUrl.
using System;
using System.Data;
using System.Web.UI;
using Datamate.Mediware.CAS.Core;

public partial class SignIn : Page
{
  protected void Page_Load(object sender, EventArgs e)
  {
    DataTable User = SqlHelper.GetDataTable("select USC_CODE, USC_NAME, USC_HOCODE from USERMAST where USC_CODE = @p0", Request["UserCode"]);

    if (User.Rows.Count > 0)
    {
      Session["UserCode"] = User.Rows[0]["USC_CODE"].ToString();
      Session["UserName"] = User.Rows[0]["USC_NAME"].ToString();
      Session["HoCode"] = User.Rows[0]["USC_HOCODE"].ToString();
      Response.Redirect(Request.QueryString["ReturnUrl"] ?? "~/");
    }
  }
}
