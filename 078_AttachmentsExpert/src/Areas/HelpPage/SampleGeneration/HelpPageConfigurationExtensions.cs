using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Web.Http;

namespace Attachments.Expert.Areas.HelpPage
{
	public static class HelpPageConfigurationExtensions
	{
		const string SampleKey = "Attachments.Expert.Areas.HelpPage.Samples";

		/// <summary>
		/// Keeps the sample of a media type in the configuration's properties
		/// </summary>
		public static void SetSampleForMediaType(this HttpConfiguration config, object sample, MediaTypeHeaderValue mediaType)
		{
			var samples = (Dictionary<string, object>)config.Properties.GetOrAdd(SampleKey, k => new Dictionary<string, object>());
			samples[mediaType.MediaType] = sample;
		}
	}
}
