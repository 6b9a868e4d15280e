using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Attachments.Expert.Tests
{
	/// <summary>
	/// The web application under the xsp4 stand-in on 127.0.0.1:16580, served from a copy of build/Attachments.Expert/site
	/// (so App_Data/License.dat starts empty), with a local-disk storage profile in a temporary folder
	/// </summary>
	public sealed class AppHost : IDisposable
	{
		public const string Org = "00D000000000001AAA";
		public const string Profile = "default";
		public readonly int Port;
		public readonly string BaseUrl;
		/// <summary>
		/// A GUID in "N" format gives every instance its own folder, so a fresh copy never meets
		/// files from an earlier run.
		/// </summary>
		public readonly string Root = Path.Combine(Path.GetTempPath(), "attexp-" + Guid.NewGuid().ToString("N"));
		public readonly string StorageFolder;
		/// <summary>
		/// Filled with random bytes in the constructor; the key both signs requests and, encrypted,
		/// becomes the storage profile's secret, so the application and the tests hold the same
		/// key.
		/// </summary>
		public readonly byte[] Key = new byte[64];
		public readonly CookieContainer Cookies = new CookieContainer();
		public readonly HttpClient Client;
		Process process;

		public AppHost(int port = 16580)
		{
			Port = port;
			BaseUrl = "http://127.0.0.1:" + port;
			// Redirects are not followed, so tests see a 302 Found itself, and the CookieContainer
			// carries the session between calls.
			Client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false });
			StorageFolder = Path.Combine(Root, "storage");
			new Random().NextBytes(Key);
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			// The search walks up from the test output folder; if no parent holds
			// ComponentPro.sln, GetDirectoryName eventually gives null and Path.Combine throws
			// ArgumentNullException.
			while (!File.Exists(Path.Combine(dir, "ComponentPro.sln")))
				dir = Path.GetDirectoryName(dir);
			Copy(Path.Combine(dir, "build", "Attachments.Expert", "site"), Path.Combine(Root, "site"));
			// the login page's token requests go to the sign-in stand-in (stubs/SalesforceOAuth) on 127.0.0.1:16581
			string config = Path.Combine(Root, "site", "Web.config");
			// The setting is inserted only if the file contains a literal "<appSettings>" tag;
			// otherwise the file is written back unchanged.
			File.WriteAllText(config, File.ReadAllText(config).Replace("<appSettings>", "<appSettings><add key=\"SalesforceTokenUrl\" value=\"http://127.0.0.1:16581/services/oauth2/token\" />"));
			RepoRoot = dir;
			Start();
		}

		static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach (string sub in Directory.GetDirectories(from))
				Copy(sub, Path.Combine(to, Path.GetFileName(sub)));
		}

		public readonly string RepoRoot;

		public string LicenseFile => Path.Combine(Root, "site", "App_Data", "License.dat");

		public void Start()
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XspHost.exe");
			process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" --address 127.0.0.1 --port {Port} --root \"{Path.Combine(Root, "site")}\"")
			{ UseShellExecute = false, RedirectStandardOutput = true });
			// This blocks until the host prints its "Listening" line, which it writes only after
			// its listener has started.
			process.StandardOutput.ReadLine();
			// the first request starts the application
			for (int i = 0; i < 60; i++)
			{
				// Errors from .Result arrive wrapped in AggregateException, and any HTTP status
				// counts as an answer; after 60 failures 500 ms apart (about 30 seconds) Start
				// returns without an error.
				try { Client.GetAsync(BaseUrl + "/Home/Login").Result.Dispose(); return; }
				catch (AggregateException) { Thread.Sleep(500); }
			}
		}

		public void Stop()
		{
			// Stop followed by Start restarts the server on the same copied site, so files written
			// under Root, such as License.dat, survive the restart.
			if (process != null && !process.HasExited)
			{
				process.Kill();
				process.WaitForExit();
			}
		}

		public void Dispose()
		{
			Stop();
			// An IOException during deletion is ignored, so a busy file does not fail the test.
			try { Directory.Delete(Root, true); } catch (IOException) { }
		}

		/// <summary>
		/// The application's own AES settings encryption (Code.Settings is internal)
		/// </summary>
		public static object Settings(string method, object value)
		{
			Type settings = typeof(Code.Storage).Assembly.GetType("Attachments.Expert.Code.Settings");
			// The method is looked up by the runtime type of value and called as a static method;
			// for example, Settings("Encrypt", "text") calls Encrypt(string). A null value throws
			// before the lookup.
			return settings.GetMethod(method, new[] { value.GetType() }).Invoke(null, new[] { value });
		}

		/// <summary>
		/// The admin settings as the Salesforce package posts them to ?test=true
		/// </summary>
		public string SettingsBody()
		{
			// Json.NET writes the anonymous object's property names exactly as they are spelled
			// here, and the storage secret inside it is itself encrypted before the whole JSON is
			// encrypted again.
			var body = new
			{
				Organization = new { Id = Org, Name = "Test org" },
				AttachmentSettings = new
				{
					Id = "a00000000000001",
					ATT_EXP__Package_Name__c = "ATT_EXP",
					ATT_EXP__Exclude_Extensions__c = "false",
					ATT_EXP__Extensions__c = "exe",
					ATT_EXP__List_Fields__c = "Name",
					ATT_EXP__On_Create_Fields__c = "",
					ATT_EXP__Fields_Show_On_Update__c = "true",
					ATT_EXP__Max_File_Size_MB__c = "10",
					ATT_EXP__File_Name_Append__c = "false",
					ATT_EXP__File_Name_Field_To_Append__c = "",
					ATT_EXP__Debug__c = "true"
				},
				StorageSettings = new
				{
					Name = Profile,
					ATT_EXP__Base_Folder__c = StorageFolder,
					ATT_EXP__Type__c = "localdisk",
					ATT_EXP__Secret_Key__c = (string)Settings("Encrypt", Convert.ToBase64String(Key))
				}
			};
			return (string)Settings("Encrypt", JsonConvert.SerializeObject(body));
		}

		/// <summary>
		/// A request signed as the API's "v1" scheme: HMAC-SHA512 over method, path, query, date and content MD5
		/// </summary>
		public HttpRequestMessage Signed(HttpMethod method, string pathAndQuery, HttpContent content = null, string md5 = null, string date = null)
		{
			var request = new HttpRequestMessage(method, BaseUrl + pathAndQuery) { Content = content };
			// With the "K" format, a UTC time writes "Z" as its zone.
			date = date ?? DateTime.UtcNow.ToString("ddd, d MMM yyyy HH:mm:ss K", System.Globalization.CultureInfo.InvariantCulture);
			request.Headers.Add("x-signature-date", date);
			if (md5 != null)
				request.Headers.Add("x-content-md5", md5);
			// HEAD is signed as GET, and the header is added without validation so that the "v1:"
			// value is not parsed as a scheme and a parameter.
			request.Headers.TryAddWithoutValidation("Authorization", "v1:" + Sign(Key, method == HttpMethod.Head ? "GET" : method.Method, pathAndQuery, date, md5));
			return request;
		}

		public static string Sign(byte[] key, string method, string pathAndQuery, string date, string md5)
		{
			string[] pq = pathAndQuery.Split(new[] { '?' }, 2);
			// For example, GET "/api/files?x=a%20b" with no MD5 signs "GET\n/api/files?x=a b\n"
			// followed by the date and then "\n\n". A null MD5 adds nothing to the string, and the
			// path and query are unescaped before signing.
			string toSign = method + "\n" + Uri.UnescapeDataString(pq[0]);
			if (pq.Length > 1)
				toSign += "?" + Uri.UnescapeDataString(pq[1]);
			toSign += "\n" + date + "\n" + md5 + "\n";
			using (var hmac = new HMACSHA512(key))
				return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign)));
		}

		public static string Md5(byte[] data)
		{
			using (var md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
		}
	}
}
