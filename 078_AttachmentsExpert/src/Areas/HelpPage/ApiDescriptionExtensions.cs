/*
 * Turns a Web API route description into a URL-safe identifier: the HTTP method, a dash, the path
 * with slashes turned into dashes and braces removed, then any query-string keys joined by
 * underscores.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http.Description;

namespace Attachments.Expert.Areas.HelpPage
{
	public static class ApiDescriptionExtensions
	{
		/// <summary>
		/// Generates an URI-friendly ID for the <see cref="ApiDescription"/>. E.g. "Get-Values-id_name" instead of "GetValues/{id}?name={name}"
		/// </summary>
		/// <param name="description">The <see cref="ApiDescription"/>.</param>
		/// <returns>The ID as a string.</returns>
		public static string GetFriendlyId(this ApiDescription description)
		{
			// Split the Relative Path using ? as delimiter
			string[] strRelativePath = description.RelativePath.Split('?');

			// The path is the first component
			var path = strRelativePath[0];
			string strParameters = null;

			// If there is more than one component (path + options), then extract the parameters
			if (strRelativePath.Length > 1)
			{
				// For GET on "Values/{id}?name={name}", the path part becomes "Values-id" and
				// ParseQueryString yields the single key "name", so the result is
				// "GET-Values-id_name". Any dots in the keys become dashes.
				var parameters = HttpUtility.ParseQueryString(strRelativePath[1]).AllKeys;
				strParameters = String.Join("_", parameters);
			}

			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("{0}-{1}", description.HttpMethod.Method, path.Replace("/", "-").Replace("{", string.Empty).Replace("}", string.Empty));

			if (strParameters != null)
			{
				stringBuilder.AppendFormat("_{0}", strParameters.Replace('.', '-'));
			}

			return stringBuilder.ToString();
		}
	}
}
