using System.Web.Mvc;
using System.Web.Routing;

namespace Attachments.Expert
{
	/// <summary>
	/// The MVC pages: /Home/Login, /Home/Logout and the home page
	/// </summary>
	public class RouteConfig
	{
		public static void RegisterRoutes(RouteCollection routes)
		{
			routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

			routes.MapRoute(
				name: "Default",
				url: "{controller}/{action}/{id}",
				defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional });
		}
	}
}
