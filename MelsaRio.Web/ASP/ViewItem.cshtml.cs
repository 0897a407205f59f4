/*
 * Renders the ViewItem page as one fixed line of Russian greeting text. Execute reads neither the
 * dynamic model nor ViewBag.
 */
namespace ASP {
    public class _Page_Modules_MelsaRio_Web_Views_Home_ViewItem_cshtml : System.Web.Mvc.WebViewPage<dynamic> {
        public _Page_Modules_MelsaRio_Web_Views_Home_ViewItem_cshtml() {
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        public override void Execute() {
            WriteLiteral("\r\nпривет");
        }
    }
}
#pragma warning restore 1591
