// Stand-in for the RenleLix.NORSARIX platform's web part (not served by any registry): the host
// application class and the MVC helpers that the views call, written from those calls.
using System;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Html;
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

namespace ASP
{
    /// <summary>The host web application that every view names.</summary>
    public class global_asax : HttpApplication
    {
    }
}
