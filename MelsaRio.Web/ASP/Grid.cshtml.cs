/*
 * Renders a page for an IMyObject model as a single link with fixed text, whose href is the URL
 * that Url.Entity builds for the model treated as an IEntity. Execute turns off the layout first
 * and then writes the opening markup, the URL and the closing markup in that order, so the output
 * is only that fragment.
 */
namespace ASP
{
#line hidden
    using System.Web;
    using System.Resources;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;

    #line 3 "..\..\Modules\MelsaRio\Web\Views\Home\Grid.cshtml"
    using MelsaRio.Models;
    
    #line default
    #line hidden
    using RenleLix.NORSARIX.Model.Entities;
    
#line hidden

    
    #line 4 "..\..\Modules\MelsaRio\Web\Views\Home\Grid.cshtml"
    using RenleLix.NORSARIX.Web.Mvc.Extensions;
    
    #line default
    #line hidden
    
#line hidden

    public class _Page_Modules_MelsaRio_Web_Views_Home_Grid_cshtml : System.Web.Mvc.WebViewPage<MelsaRio.Models.IMyObject>
    {
        public _Page_Modules_MelsaRio_Web_Views_Home_Grid_cshtml()
        {
        }
        protected global_asax ApplicationInstance
        {
            get
            {
                // Casts the application object of the current context to global_asax, so an
                // application of any other type makes this getter throw InvalidCastException.
                return (global_asax)Context.ApplicationInstance;
            }
        }
        public override void Execute()
        {

            
            #line 6 "..\..\Modules\MelsaRio\Web\Views\Home\Grid.cshtml"
  
    // With a null layout the page renders only its own output, with no surrounding layout page.
    Layout = null;

            
            #line default
            #line hidden
WriteLiteral("\r\n<a href=");

            
            #line 9 "..\..\Modules\MelsaRio\Web\Views\Home\Grid.cshtml"
  // The cast throws InvalidCastException when the model does not also implement IEntity, and the
  // URL goes in as an unquoted attribute value.
  Write(Url.Entity((IEntity)Model));

            
            #line default
            #line hidden
WriteLiteral(">Ссылка</a>\r\n");

        }
    }
}
