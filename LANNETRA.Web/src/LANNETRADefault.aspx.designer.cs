namespace LANNETRA.Web
{
    public partial class LANNETRADefault
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
