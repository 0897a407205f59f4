// Stand-in for the RenleLix.NORSARIX platform's web part (not served by any registry): the host
// application class and the MVC helpers that the views call, written from those calls.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using System.Web.Routing;
using System.Web.Configuration;
using RenleLix.NORSARIX.Model.Entities;

namespace RenleLix.NORSARIX.Web.Configuration
{
    public static class WebSettings
    {
        public const string ModulesPath = "~/Modules";
    }
}

namespace RenleLix.NORSARIX.SDK.Web.Mvc
{
    public static class ViewPaths
    {
        public static string Of(string module, string controller, string view)
        {
            return string.Format("~/Modules/{0}/Web/Views/{1}/{2}.cshtml", module, controller, view);
        }
    }
}

namespace RenleLix.NORSARIX.Web.Mvc.Extensions
{
    public static class UrlExtensions
    {
        /// <summary>The URL of an entity's page.</summary>
        public static string Entity(this UrlHelper url, IEntity entity)
        {
            return url.Action("Entity", "Home", new { id = entity.GetId() });
        }
    }
}

namespace RenleLix.NORSARIX.Web.Mvc.Html
{
    public class Toolbar : IHtmlString
    {
        private readonly StringBuilder html = new StringBuilder();
        private bool groupOpen;

        public Toolbar(string id, string name)
        {
            html.AppendFormat("<div id=\"{0}\" class=\"toolbar\" title=\"{1}\">", HttpUtility.HtmlAttributeEncode(id), HttpUtility.HtmlAttributeEncode(name));
        }

        public Toolbar Group(string id)
        {
            if (groupOpen) html.Append("</div>");
            html.AppendFormat("<div id=\"{0}\" class=\"toolbar-group\">", HttpUtility.HtmlAttributeEncode(id));
            groupOpen = true;
            return this;
        }

        public Toolbar ToolbarLink(string text, string image, string url, string id)
        {
            html.AppendFormat("<a id=\"{0}\" href=\"{1}\"><img src=\"{2}\" alt=\"\"/>{3}</a>", HttpUtility.HtmlAttributeEncode(id),
                HttpUtility.HtmlAttributeEncode(url), HttpUtility.HtmlAttributeEncode(image), HttpUtility.HtmlEncode(text));
            return this;
        }

        public string ToHtmlString()
        {
            return html + (groupOpen ? "</div>" : "") + "</div>";
        }
    }

    public static class HtmlExtensions
    {
        public static void Header(this HtmlHelper html, string title, bool showBack, bool showHelp)
        {
            html.ViewContext.Writer.Write("<h1 class=\"header\">" + HttpUtility.HtmlEncode(title) + "</h1>");
        }

        public static Toolbar Toolbar(this HtmlHelper html, string id, string name)
        {
            return new Toolbar(id, name);
        }

        public static MvcForm NorsarixForm(this HtmlHelper html, string name, object htmlAttributes)
        {
            var tag = new TagBuilder("form");
            tag.MergeAttributes(HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
            tag.MergeAttribute("id", name);
            tag.MergeAttribute("method", "post");
            tag.MergeAttribute("action", html.ViewContext.HttpContext.Request.RawUrl);
            html.ViewContext.Writer.Write(tag.ToString(TagRenderMode.StartTag));
            return new MvcForm(html.ViewContext);
        }

        public static MvcHtmlString TableFormStart(this HtmlHelper html)
        {
            return MvcHtmlString.Create("<table class=\"form\">");
        }

        public static MvcHtmlString TableFormEnd(this HtmlHelper html)
        {
            return MvcHtmlString.Create("</table>");
        }
    }
}

namespace RenleLix.NORSARIX.Web.Mvc
{
    /// <summary>
    /// Gives MVC the precompiled view classes: a virtual path names its class
    /// (~/Modules/A/B.cshtml is ASP._Page_Modules_A_B_cshtml), which a FastObjectFactory creates.
    /// </summary>
    public class PrecompiledViewEngine : IViewEngine
    {
        public ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache)
        {
            return FindPartialView(controllerContext, viewName, useCache);
        }

        public ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache)
        {
            var name = "Create_ASP__Page_" + partialViewName.TrimStart('~', '/').Replace('/', '_').Replace('.', '_');
            var factory = ComponentModel.ComponentManager.Types().Where(t => t.Namespace == "__ASP" && t.Name.StartsWith("FastObjectFactory"))
                .Select(t => t.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)).FirstOrDefault(m => m != null);
            return factory == null
                ? new ViewEngineResult(new[] { partialViewName })
                : new ViewEngineResult(new PrecompiledView(controllerContext, partialViewName, factory), this);
        }

        public void ReleaseView(ControllerContext controllerContext, IView view) { }

        private class PrecompiledView : RazorView, IView
        {
            private readonly MethodInfo factory;

            public PrecompiledView(ControllerContext context, string path, MethodInfo factory) : base(context, path, null, false, null)
            {
                this.factory = factory;
            }

            void IView.Render(ViewContext viewContext, System.IO.TextWriter writer)
            {
                RenderView(viewContext, writer, factory.Invoke(null, null));
            }
        }
    }
}

namespace ASP
{
    /// <summary>
    /// The host web application that every view names. Its start runs the platform on the provider
    /// that Web.config names (appSettings Provider, connection string Main, the SYSDBA password from
    /// the FIREBIRD_PASSWORD setting), loads the modules of bin, and sets up routes and views.
    /// </summary>
    public class global_asax : HttpApplication
    {
        protected void Application_Start()
        {
            var configuration = new RenleLix.NORSARIX.Configuration.RuntimeConfiguration();
            foreach (var module in RenleLix.NORSARIX.ComponentModel.ComponentManager.Types().Where(t => t.Name == "__ModuleInfo").Select(t => t.Assembly).Distinct())
                RenleLix.NORSARIX.Model.ModuleLoader.Load(module, configuration);
            var provider = (RenleLix.NORSARIX.Runtime.Providers.NHProvider)Activator.CreateInstance(Type.GetType(WebConfigurationManager.AppSettings["Provider"], true));
            var settings = (RenleLix.NORSARIX.Configuration.MainBaseSettingsSection)provider.CreateSettings();
            settings.ConnectionString = WebConfigurationManager.ConnectionStrings["Main"].ConnectionString + ";Password=" + Environment.GetEnvironmentVariable("FIREBIRD_PASSWORD");
            new RenleLix.NORSARIX.Runtime.RuntimeApplication(settings, configuration).Start();

            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new RenleLix.NORSARIX.Web.Mvc.PrecompiledViewEngine());
        }
    }
}
