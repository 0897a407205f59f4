/*
 * Renders a read-only page for a single IMyObject model. The page writes a titled header, then a
 * toolbar with a back link, then a form that holds a table-layout display of the whole model. The
 * form is built through the "Object" display template. A separate factory class in __ASP builds
 * new instances of the page class.
 */
namespace ASP {
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.DynamicData;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.Profile;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Text.RegularExpressions;

    
    #line 1 "..\..\Views\Home\Entity.cshtml"
    using RenleLix.NORSARIX;
    
    #line default
    #line hidden
    using System.Security.Principal;

    
    #line 3 "..\..\Views\Home\Entity.cshtml"
    using MelsaRio.Models;
    
    #line default
    #line hidden
    using RenleLix.NORSARIX.Model.Entities;
    
    #line 4 "..\..\Views\Home\Entity.cshtml"
    using RenleLix.NORSARIX.SDK.Web.Mvc;
    
    #line default
    #line hidden
    using RenleLix.NORSARIX.Security.Principal;
    using RenleLix.NORSARIX.Web.Mvc.Html;
    
    #line 2 "..\..\Views\Home\Entity.cshtml"
    using SR=RenleLix.NORSARIX.SR;
    
    #line default
    #line hidden
    
    public class _Page_Modules_MelsaRio_Web_Views_Home_Entity_cshtml : System.Web.Mvc.WebViewPage<MelsaRio.Models.IMyObject> {

public _Page_Modules_MelsaRio_Web_Views_Home_Entity_cshtml() {
}
/// <summary>
/// Casts the running application to global_asax, so the cast throws InvalidCastException if the
/// application instance is of any other type.
/// </summary>
protected global_asax ApplicationInstance {
    get {
        return ((global_asax)(Context.ApplicationInstance));
    }
}
public override void Execute() {

WriteLiteral("\r\n\r\n");

#line 8 "..\..\Views\Home\Entity.cshtml"
// Unlike the toolbar, this call's result is not passed to Write, so it must emit its own output.
Html.Header(SR.T("Мой объект"),true,true);

#line default
#line hidden

#line 9 "..\..\Views\Home\Entity.cshtml"
// The back link runs history.back in the browser, which returns to the previous history entry
// without a server request.
Write(Html.Toolbar("toolbar", "Toolbar")
            .Group("toolbar-group-1")
            .ToolbarLink(SR.Back, "#x32/Prev.png", "javascript:history.back(-1);", "toolbar-action-Back")
);

#line default
#line hidden


WriteLiteral("\r\n\r\n");

            
#line 14 "..\..\Views\Home\Entity.cshtml"
// The using block disposes the form object only after the table end is written, so any markup its
// disposal emits follows the table.
using (Html.NorsarixForm("GlobalForm", null))
{
    Write(Html.TableFormStart());
    // The lambda m => m passes the whole model to the template named "Object", not a single
    // property.
    Write(Html.DisplayFor(m => m, "Object"));
    Write(Html.TableFormEnd());
}

#line default
#line hidden

}
}
}

namespace __ASP {
#line hidden
using System;
using System.Linq;
using System.Web;
using System.Web.DynamicData;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;
using System.Web.Mvc.Html;
using System.Web.Profile;
using System.Web.Routing;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text.RegularExpressions;
using RenleLix.NORSARIX;
using System.Security.Principal;
using MelsaRio.Models;
using RenleLix.NORSARIX.Model.Entities;
using RenleLix.NORSARIX.SDK.Web.Mvc;
using RenleLix.NORSARIX.Security.Principal;
using SR=RenleLix.NORSARIX.SR;


/// <summary>Provides methods to aid in the creation of and interaction with dynamically compiled files.</summary>
internal class FastObjectFactory_app_web_entity_cshtml_46851b8d_ywxuaodd {
/// <summary>
/// The private constructor blocks instances; the class is used only through its static method.
/// </summary>
private FastObjectFactory_app_web_entity_cshtml_46851b8d_ywxuaodd() {
}
    /// <summary>Returns an object that is constructed from the type information that is passed as a parameter.</summary>
    /// <returns>Returns a late-bound representation of Object. Represents instances of user objects defined in the code files that are dynamically compiled.</returns>
private static object Create_ASP__Page_Modules_MelsaRio_Web_Views_Home_Entity_cshtml() {
    // Builds a fresh page instance on each call.
    return new ASP._Page_Modules_MelsaRio_Web_Views_Home_Entity_cshtml();
}
}
}
