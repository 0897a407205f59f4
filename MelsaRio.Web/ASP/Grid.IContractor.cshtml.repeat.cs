/*
 * Renders a single link for an IContractor model. Execute writes literal markup around the value
 * that Url.Entity returns for Model, so the page output is one anchor whose text is a fixed
 * Russian label.
 */
namespace ASP {
    using RenleLix.NORSARIX.Web.Mvc.Extensions;
    
    
    public class _Page_Modules_MelsaRio_Web_Views_Home_Grid_cshtml : System.Web.Mvc.WebViewPage<RenleLix.NORSARIX.CRM.Models.IContractor> {
        public _Page_Modules_MelsaRio_Web_Views_Home_Grid_cshtml() {
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        public override void Execute() {
            
            #line 1 "\..\..\Modules\MelsaRio.Web\Views\Home\Grid.cshtml"
            
            
            #line default
            #line hidden
            WriteLiteral("\r\n<a href=\"");
            
            #line 3 "\..\..\Modules\MelsaRio.Web\Views\Home\Grid.cshtml"
            // Write HTML-encodes values that are not IHtmlString, and the result goes between the
            // href quotes that the previous literal opened.
            Write(Url.Entity(Model));
            
            #line default
            #line hidden
            WriteLiteral("\">Ссылка</a>\r\n");
        }
    }
}
