using System.Web.Mvc;
using MelsaRio.Managers;
using MelsaRio.Models;
using RenleLix.NORSARIX.Model.Managers;

namespace MelsaRio.Web.Controllers
{
	/// <summary>
	/// The module's pages: Index and ViewItem as they are, Grid and Entity with a MyObject read by its id.
	/// </summary>
	public class HomeController : Controller
	{
		private const string Views = "~/Modules/MelsaRio/Web/Views/Home/";

		public ActionResult Index()
		{
			return View(Views + "Index.cshtml");
		}

		public ActionResult ViewItem()
		{
			return View(Views + "ViewItem.cshtml");
		}

		public ActionResult Grid(long id)
		{
			return View(Views + "Grid.cshtml", MyObjects.Load(id));
		}

		public ActionResult Entity(long id)
		{
			return View(Views + "Entity.cshtml", MyObjects.Load(id));
		}

		private static EntityManager<IMyObject, long> MyObjects
		{
			get { return new EntityManager<IMyObject, long>(); }
		}
	}
}
