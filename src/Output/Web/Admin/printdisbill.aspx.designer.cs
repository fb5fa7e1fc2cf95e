public partial class IP_PrintDisbill
{
  protected global::System.Web.UI.HtmlControls.HtmlGenericControl spTitle;

  protected global::System.Web.UI.HtmlControls.HtmlGenericControl PrintAreaDiv;
}
