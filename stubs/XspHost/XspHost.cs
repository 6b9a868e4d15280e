// Stand-in for Mono's xsp4 web server: Debian's xsp4 (mono-xsp4 4.2 on Mono 6.8) stops at start with a
// TypeLoadException (its Server and XSPWebSource name Mono.Security.Protocol.Tls types this Mono no longer has).
// This host takes xsp4's own options (--address, --port, --root), creates the ASP.NET application of the root
// folder through System.Web.Hosting.ApplicationHost and hands each request of an HttpListener on that address to
// HttpRuntime, as xsp4 does. Loopback use only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace XspHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string address = "127.0.0.1", root = ".";
			int port = 8080;
			// Options are read in pairs, so a last option with no value after it is skipped
			// without a message; for example, the arguments "--port" alone leave the port at 8080.
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--address": address = args[i + 1]; break;
					// int.Parse throws on a value that is not a number, which ends the process
					// with that exception instead of exit code 2.
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--root": root = args[i + 1]; break;
					// An unknown option returns before anything is copied or started.
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			// The root becomes absolute so that the bin path below and the physical path given to
			// ApplicationHost do not depend on the current directory.
			root = Path.GetFullPath(root);
			// The application domain loads this host from the application's bin folder
			string self = typeof(Program).Assembly.Location;
			// The copy overwrites an older one and needs root/bin to exist already; File.Copy
			// throws when that folder is missing.
			File.Copy(self, Path.Combine(root, "bin", Path.GetFileName(self)), true);
			// CreateApplicationHost builds a new application domain for virtual path "/" over the
			// root folder and returns a proxy to an AppHost created there, which is why AppHost
			// derives from MarshalByRefObject.
			var host = (AppHost)ApplicationHost.CreateApplicationHost(typeof(AppHost), "/", root);
			host.Start(string.Format("http://{0}:{1}/", address, port));
			// This line is printed only after the listener has started, and it is the line that
			// the test harness's AppHost.Start reads before it begins polling.
			Console.WriteLine("Listening on address: {0}, port: {1}, root: {2}", address, port, root);
			// The listening thread is a background thread, so the main thread must stay alive; the
			// process ends only when it is killed.
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}

	/// <summary>
	/// Lives in the application's domain: listens and runs each request through HttpRuntime
	/// </summary>
	public class AppHost : MarshalByRefObject
	{
		HttpListener listener;

		/// <summary>
		/// Returning null gives the remoting lease no end, so the object in the other domain is not
		/// disconnected after the default idle time while Main still holds its proxy.
		/// </summary>
		public override object InitializeLifetimeService() { return null; }

		public void Start(string prefix)
		{
			listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			// GetContext blocks until a request arrives, so accepting runs on its own thread, and
			// each request goes to the thread pool so that one slow request does not hold up the
			// next.
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context = listener.GetContext();
					ThreadPool.QueueUserWorkItem(_ => Process(context));
				}
			}) { IsBackground = true }.Start();
		}

		/// <summary>
		/// The pool thread waits on Done, which Close sets once, after either EndOfRequest or a
		/// final flush, so the thread stays with its request until the response is closed.
		/// </summary>
		static void Process(HttpListenerContext context)
		{
			var worker = new ListenerWorkerRequest(context);
			HttpRuntime.ProcessRequest(worker);
			worker.Done.WaitOne();
		}
	}

	/// <summary>
	/// Adapts one HttpListener exchange to the HttpWorkerRequest calls that HttpRuntime makes;
	/// response bytes gather in output and reach the listener only in FlushResponse.
	/// </summary>
	class ListenerWorkerRequest : HttpWorkerRequest
	{
		readonly HttpListenerContext context;
		readonly HttpListenerRequest request;
		readonly HttpListenerResponse response;
		readonly MemoryStream output = new MemoryStream();
		public readonly ManualResetEvent Done = new ManualResetEvent(false);

		public ListenerWorkerRequest(HttpListenerContext context)
		{
			this.context = context;
			request = context.Request;
			response = context.Response;
		}

		public override string GetUriPath() { return request.Url.AbsolutePath; }
		/// <summary>
		/// HttpRuntime wants the query without its '?': "?a=1" becomes "a=1", and an empty query
		/// stays "".
		/// </summary>
		public override string GetQueryString() { return request.Url.Query.TrimStart('?'); }
		public override string GetRawUrl() { return request.RawUrl; }
		public override string GetHttpVerbName() { return request.HttpMethod; }
		/// <summary>
		/// ProtocolVersion is a Version, so 1.1 gives "HTTP/1.1".
		/// </summary>
		public override string GetHttpVersion() { return "HTTP/" + request.ProtocolVersion; }
		public override string GetRemoteAddress() { return request.RemoteEndPoint.Address.ToString(); }
		public override int GetRemotePort() { return request.RemoteEndPoint.Port; }
		public override string GetLocalAddress() { return request.LocalEndPoint.Address.ToString(); }
		public override int GetLocalPort() { return request.LocalEndPoint.Port; }
		public override string GetServerName() { return request.Url.Host; }
		public override string GetAppPath() { return HttpRuntime.AppDomainAppVirtualPath; }
		public override string GetAppPathTranslated() { return HttpRuntime.AppDomainAppPath; }
		public override string GetFilePath() { return request.Url.AbsolutePath; }
		public override string GetFilePathTranslated() { return MapPath(GetFilePath()); }
		/// <summary>
		/// Path info is always empty, so the whole URI path, such as "/Home/Login", serves as the
		/// file path.
		/// </summary>
		public override string GetPathInfo() { return ""; }
		public override string MapPath(string path)
		{
			// For example, "/Home/Login" under an application path of "/srv/site/" maps to
			// "/srv/site/Home/Login".
			return Path.Combine(HttpRuntime.AppDomainAppPath, path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
		}

		public override string GetKnownRequestHeader(int index)
		{
			return request.Headers[GetKnownRequestHeaderName(index)];
		}

		public override string GetUnknownRequestHeader(string name) { return request.Headers[name]; }

		public override string[][] GetUnknownRequestHeaders()
		{
			var headers = new List<string[]>();
			foreach (string name in request.Headers.AllKeys)
			{
				// GetKnownRequestHeaderIndex gives a negative index for names outside the known
				// table, so only those names are returned here; known names are served through
				// GetKnownRequestHeader.
				if (GetKnownRequestHeaderIndex(name) < 0)
					headers.Add(new[] { name, request.Headers[name] });
			}
			return headers.ToArray();
		}

		/// <summary>
		/// Nothing is preloaded, so HttpRuntime reads the whole body through ReadEntityBody from
		/// the listener's input stream.
		/// </summary>
		public override byte[] GetPreloadedEntityBody() { return new byte[0]; }
		public override bool IsEntireEntityBodyIsPreloaded() { return false; }
		public override int ReadEntityBody(byte[] buffer, int size) { return request.InputStream.Read(buffer, 0, size); }
		public override int ReadEntityBody(byte[] buffer, int offset, int size) { return request.InputStream.Read(buffer, offset, size); }

		public override void SendStatus(int statusCode, string statusDescription)
		{
			response.StatusCode = statusCode;
			response.StatusDescription = statusDescription;
		}

		public override void SendKnownResponseHeader(int index, string value)
		{
			SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
		}

		/// <summary>
		/// Content-Length becomes ContentLength64, and long.Parse throws on a value that is not a
		/// number; for Transfer-Encoding its value is ignored and only chunked sending is switched
		/// on; Connection and Keep-Alive are never copied, so the listener decides them.
		/// </summary>
		public override void SendUnknownResponseHeader(string name, string value)
		{
			if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase))
				response.ContentLength64 = long.Parse(value);
			else if (string.Equals(name, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
				response.SendChunked = true;
			else if (!string.Equals(name, "Connection", StringComparison.OrdinalIgnoreCase) && !string.Equals(name, "Keep-Alive", StringComparison.OrdinalIgnoreCase))
				response.Headers.Add(name, value);
		}

		public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

		public override void SendResponseFromFile(string filename, long offset, long length)
		{
			using (var file = File.OpenRead(filename))
				SendResponseFromFile(file.SafeFileHandle.DangerousGetHandle(), offset, length);
		}

		public override void SendResponseFromFile(IntPtr handle, long offset, long length)
		{
			// ownsHandle is false, so disposing this FileStream leaves the caller's handle open;
			// the caller's using closes that handle.
			using (var file = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(handle, false), FileAccess.Read))
			{
				file.Seek(offset, SeekOrigin.Begin);
				byte[] buffer = new byte[length];
				int read = file.Read(buffer, 0, buffer.Length);
				output.Write(buffer, 0, read);
			}
		}

		public override void FlushResponse(bool finalFlush)
		{
			if (output.Length > 0)
			{
				// GetBuffer can be longer than the data, so only Length bytes are written, and the
				// buffer is then emptied for the next flush.
				response.OutputStream.Write(output.GetBuffer(), 0, (int)output.Length);
				output.SetLength(0);
			}
			if (finalFlush)
				Close();
		}

		public override void EndOfRequest() { Close(); }

		void Close()
		{
			// Close can be reached twice, by a final flush and then by EndOfRequest; the
			// zero-timeout check makes the second call return at once.
			if (Done.WaitOne(0))
				return;
			// Errors from closing, for example when the client is gone, are swallowed so that Done
			// is always set and Process can return.
			try { response.OutputStream.Close(); response.Close(); } catch (Exception) { }
			Done.Set();
		}
	}
}
