/*
 * Post and Get both go through Send. Send builds the request, writes an optional UTF-8 body, and
 * parses the reply as JSON into a successful Error. An HTTP failure becomes an unsuccessful Error
 * carrying the server's reply text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Attachments.Expert.Code
{
	/// <summary>
	/// Plain HTTP calls to the Salesforce REST endpoints; the JSON reply is handed back in Error.Data
	/// </summary>
	public class RestClient
	{
		public static Error Post(string strUrl, string strBody, List<KeyValuePair<string, string>> headers)
		{
			return Send("POST", strUrl, strBody, headers);
		}

		public static Error Get(string strUrl, string strBody, List<KeyValuePair<string, string>> headers)
		{
			return Send("GET", strUrl, strBody, headers);
		}

		static Error Send(string strMethod, string strUrl, string strBody, List<KeyValuePair<string, string>> headers)
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strUrl);
				request.Method = strMethod;
				if (headers != null)
				{
					foreach (var header in headers)
					{
						// Content-Type is a restricted header of HttpWebRequest and must be set
						// through ContentType. The key is matched without regard to case.
						if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
							request.ContentType = header.Value;
						else
							request.Headers[header.Key] = header.Value;
					}
				}
				if (strBody != null)
				{
					byte[] body = Encoding.UTF8.GetBytes(strBody);
					using (Stream stream = request.GetRequestStream())
						stream.Write(body, 0, body.Length);
				}
				using (var response = (HttpWebResponse)request.GetResponse())
				using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
				{
					Error error = new Error(true);
					error.Data = JsonConvert.DeserializeObject(reader.ReadToEnd());
					return error;
				}
			}
			catch (WebException ex)
			{
				string message = ex.Message;
				// Response is set when the server answered with an error status, so its body
				// replaces the message. Only WebException is caught, so JSON parse errors
				// propagate to the caller.
				if (ex.Response != null)
				{
					using (var reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
						message = reader.ReadToEnd();
				}
				return new Error(false, message);
			}
		}
	}
}
