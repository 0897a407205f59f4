/*
 * Groups three parameterless static factories, one for each view class above, and each returns a
 * new page instance. The private constructor blocks instances of the holder itself, so all of its
 * behavior sits in the static methods.
 */
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Caching;
using System.Web.DynamicData;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.WebPages;
using System.Web.Routing;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;
using System.Web.Mvc.Html;

namespace __ASP {
    using ASP;
    
    
    internal class FastObjectFactory_app_web_q2dajbiz {
        
        private FastObjectFactory_app_web_q2dajbiz() {
        }
        
        /// <summary>
        /// Because the return type is object rather than the page type, all three factories share
        /// the same signature: no parameters, object result.
        /// </summary>
        private static object Create_ASP__Page_Modules_MelsaRio_Web_Views_Home_Grid_cshtml() {
            return new ASP._Page_Modules_MelsaRio_Web_Views_Home_Grid_cshtml();
        }
        
        private static object Create_ASP__Page_Modules_MelsaRio_Web_Views_Home_Index_cshtml() {
            return new ASP._Page_Modules_MelsaRio_Web_Views_Home_Index_cshtml();
        }
        
        private static object Create_ASP__Page_Modules_MelsaRio_Web_Views_Home_ViewItem_cshtml() {
            return new ASP._Page_Modules_MelsaRio_Web_Views_Home_ViewItem_cshtml();
        }
    }
}
