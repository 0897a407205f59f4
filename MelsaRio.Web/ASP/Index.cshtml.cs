/*
 * Renders the home Index page. Execute first sets the page title through ViewBag and then writes a
 * fixed Russian welcome heading. The dynamic model is never read.
 */
namespace ASP {
    using System;
    
    
    public class _Page_Modules_MelsaRio_Web_Views_Home_Index_cshtml : System.Web.Mvc.WebViewPage<dynamic> {
        public _Page_Modules_MelsaRio_Web_Views_Home_Index_cshtml() {
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        public override void Execute() {
            
            #line 2 "\..\..\Modules\MelsaRio.Web\Views\Home\Index.cshtml"
            // ViewBag wraps the view data for this request, so code that runs after this view
            // body, such as a layout, can read the title.
            ViewBag.Title = "MelsaRio.Web";
            
            
            #line default
            #line hidden
            WriteLiteral("\r\n<h2>Добро пожаловать в разработку модулей для NORSARIX 3</h2>\r\n");
        }
    }
}
#pragma warning restore 1591
