/*
 * Renders one HTML anchor for the view's model object. Execute writes the opening tag as literal
 * text, inserts the URL that Url.Entity builds for Model as the href value, then closes the tag
 * with fixed link text.
 */
namespace ASP {
    #line hidden
    using System.Security;
    using System.Security.Permissions;
    using System.Web;
    using System.Web.WebPages;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Helpers;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages.Html;
    using System.Web.WebPages.Instrumentation;
    using System.Data.SqlClient;
    using System.Security.Cryptography;
    using RenleLix.NORSARIX.Web.Mvc.Extensions;
    
    public class _Page_Modules_MelsaRio_Web_Views_Home_Grid_cshtml : System.Web.Mvc.WebViewPage<MelsaRio.Models.IMyObject> {
        public _Page_Modules_MelsaRio_Web_Views_Home_Grid_cshtml() {
        }
        protected global_asax ApplicationInstance {
            get {
                // The explicit cast throws InvalidCastException if the running application object
                // is of another type.
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        public override void Execute() {
            WriteLiteral("\r\n<a href=\"");
            
            #line 2 "..\..\Modules\MelsaRio\Web\Views\Home\Grid.cshtml"
            // Unlike WriteLiteral, Write HTML-encodes a plain string, so the URL cannot break out
            // of the quoted attribute.
            Write(Url.Entity(Model));
            
            #line default
            #line hidden
            WriteLiteral("\">Ссылка</a>\r\n");
        }
    }
}
