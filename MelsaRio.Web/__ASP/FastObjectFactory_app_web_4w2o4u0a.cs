/*
 * Holds a private static method that returns a new instance of the Grid page; the private
 * constructor keeps this holder class from being instantiated.
 */
namespace __ASP {
    using System.Web.WebPages;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web;

    
    internal class FastObjectFactory_app_web_4w2o4u0a {
        
        private FastObjectFactory_app_web_4w2o4u0a() {
        }
        
        private static object Create_ASP__Page_Modules_MelsaRio_Web_Views_Home_Grid_cshtml() {
            return new ASP._Page_Modules_MelsaRio_Web_Views_Home_Grid_cshtml();
        }
    }
}
