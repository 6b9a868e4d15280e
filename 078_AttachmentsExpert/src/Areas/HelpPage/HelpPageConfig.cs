/*
 * Customizes the Web API help page. Register is called during area registration and attaches a
 * fixed text sample to the "application/bson" media type, so BSON request and response bodies show
 * that text instead of a generated sample.
 */
using System.Net.Http.Headers;
using System.Web.Http;

namespace Attachments.Expert.Areas.HelpPage
{
	/// <summary>
	/// Use this class to customize the Help Page.
	/// For example you can set a custom <see cref="System.Web.Http.Description.IDocumentationProvider"/> to supply the documentation
	/// or you can provide the samples for the requests/responses.
	/// </summary>
	public static class HelpPageConfig
	{
		public static void Register(HttpConfiguration config) 
		{
			// Provide a sample for the BSON media type
			config.SetSampleForMediaType(new TextSample("Binary JSON content. See http://bsonspec.org for details."), new MediaTypeHeaderValue("application/bson"));
		}
	}
}
