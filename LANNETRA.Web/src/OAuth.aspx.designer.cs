namespace LANNETRA.Web
{
    public partial class OAuth
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
