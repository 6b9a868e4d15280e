using System.Web.Http;

namespace Attachments.Expert
{
	/// <summary>
	/// The route of the storage API: /api/v1/{orgid}/{profile}/{file path}; the HTTP method and the query
	/// (prefix, uploads, uploadId, part, test) choose the StorageV1Controller action
	/// </summary>
	public static class WebApiConfig
	{
		public static void Register(HttpConfiguration config)
		{
			config.Routes.MapHttpRoute(
				name: "StorageV1",
				routeTemplate: "api/v1/{orgid}/{profile}/{*file}",
				defaults: new { controller = "StorageV1", file = RouteParameter.Optional });
		}
	}
}
