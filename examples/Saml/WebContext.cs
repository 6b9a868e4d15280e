using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.SessionState;

namespace SamlExample
{
    /// <summary>
    /// The web side of the example: requests, responses and sessions in memory, handed to the library through its
    /// HttpContextBase/HttpRequestBase/HttpResponseBase overloads, and a loopback HTTP server (HttpListener) that
    /// carries them over real HTTP.
    /// </summary>
    class MemoryRequest : HttpRequestBase
    {
        readonly string method;
        readonly Uri url;
        /// <summary>
        /// Starts empty and is replaced in the constructor only for form-encoded bodies, so Form is
        /// never null.
        /// </summary>
        readonly NameValueCollection form = new NameValueCollection();
        readonly NameValueCollection headers = new NameValueCollection();
        readonly byte[] body;
        readonly string contentType;

        public MemoryRequest(string method, string url, string contentType, byte[] body)
        {
            this.method = method;
            this.url = new Uri(url);
            this.contentType = contentType ?? "";
            this.body = body ?? new byte[0];
            // The prefix test ignores case and anything after the type, so
            // "application/x-www-form-urlencoded; charset=utf-8" still has its body decoded as
            // UTF-8 into Form; any other content type leaves Form empty.
            if (this.contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(this.body));
        }

        public static MemoryRequest Get(string url)
        {
            return new MemoryRequest("GET", url, null, null);
        }

        public static MemoryRequest Post(string url, NameValueCollection fields)
        {
            StringBuilder sb = new StringBuilder();
            // Each key and value is URL-encoded and pairs are joined with '&': a field
            // "RelayState" with value "a b+c" becomes "RelayState=a+b%2bc".
            foreach (string key in fields)
                sb.Append(sb.Length == 0 ? "" : "&").Append(HttpUtility.UrlEncode(key)).Append('=').Append(HttpUtility.UrlEncode(fields[key]));
            return new MemoryRequest("POST", url, "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(sb.ToString()));
        }

        public override string HttpMethod { get { return method; } }
        public override string RequestType { get { return method; } set { } }
        public override Uri Url { get { return url; } }
        public override string RawUrl { get { return url.PathAndQuery; } }
        public override string Path { get { return url.AbsolutePath; } }
        public override string ApplicationPath { get { return "/"; } }
        /// <summary>
        /// Parsed from the URL on every access, so changes made to the returned collection are not
        /// kept.
        /// </summary>
        public override NameValueCollection QueryString { get { return HttpUtility.ParseQueryString(url.Query); } }
        public override NameValueCollection Form { get { return form; } }
        public override NameValueCollection Headers { get { return headers; } }
        public override NameValueCollection ServerVariables { get { return new NameValueCollection { { "SERVER_PROTOCOL", "HTTP/1.1" }, { "ALL_RAW", "" } }; } }
        /// <summary>
        /// A new read-only stream at position zero on each access, so every reader sees the whole
        /// body.
        /// </summary>
        public override Stream InputStream { get { return new MemoryStream(body, false); } }
        public override int ContentLength { get { return body.Length; } }
        public override string ContentType { get { return contentType; } set { } }
        public override bool IsSecureConnection { get { return url.Scheme == "https"; } }

        public override string this[string key]
        {
            // When both carry the key, the query string wins over the form.
            get { return QueryString[key] ?? form[key]; }
        }

        public override NameValueCollection Params
        {
            get
            {
                // Query values come first; NameValueCollection.Add merges same-named keys, so
                // "?x=1" with a form field x=2 gives Params["x"] == "1,2".
                NameValueCollection all = new NameValueCollection(QueryString);
                all.Add(form);
                return all;
            }
        }
    }

    class MemoryResponse : HttpResponseBase
    {
        /// <summary>
        /// Everything the handler writes lands in this buffer; BodyBytes reads it back after the
        /// handler returns.
        /// </summary>
        readonly MemoryStream output = new MemoryStream();
        readonly NameValueCollection headers = new NameValueCollection();
        TextWriter writer;
        int statusCode = 200;
        string redirectLocation, contentType = "text/html";

        public override Stream OutputStream { get { return output; } }
        /// <summary>
        /// The writer is created on first use over the same buffer and auto-flushes, so text
        /// written through Output or Write and bytes written to OutputStream land in call order.
        /// </summary>
        public override TextWriter Output { get { return writer ?? (writer = new StreamWriter(output) { AutoFlush = true }); } set { writer = value; } }
        public override NameValueCollection Headers { get { return headers; } }
        public override int StatusCode { get { return statusCode; } set { statusCode = value; } }
        /// <summary>
        /// Only the leading number of a status line is kept: "302 Found" sets StatusCode to 302.
        /// </summary>
        public override string Status { get { return statusCode.ToString(); } set { statusCode = int.Parse(value.Split(' ')[0]); } }
        public override string ContentType { get { return contentType; } set { contentType = value; } }
        public override string RedirectLocation { get { return redirectLocation; } set { redirectLocation = value; } }
        public override Encoding ContentEncoding { get { return Encoding.UTF8; } set { } }
        public override bool BufferOutput { get { return true; } set { } }
        public override HttpCachePolicyBase Cache { get { return null; } }

        public override void AddHeader(string name, string value) { headers.Add(name, value); }
        public override void AppendHeader(string name, string value) { headers.Add(name, value); }
        public override void Write(string s) { Output.Write(s); }
        /// <summary>
        /// Truncating the buffer empties the body; headers, status and redirect are left as they
        /// are.
        /// </summary>
        public override void Clear() { output.SetLength(0); }
        public override void ClearContent() { output.SetLength(0); }
        public override void ClearHeaders() { headers.Clear(); }
        /// <summary>
        /// End and Flush do nothing, so a handler keeps running after calling them or Redirect.
        /// </summary>
        public override void End() { }
        public override void Flush() { }
        public override void Redirect(string url) { Redirect(url, true); }

        /// <summary>
        /// Only records the 302 status and the location for LoopbackServer to send; endResponse has
        /// no effect and nothing is written to the body.
        /// </summary>
        public override void Redirect(string url, bool endResponse)
        {
            statusCode = 302;
            redirectLocation = url;
        }

        public string Body
        {
            get { return Encoding.UTF8.GetString(BodyBytes); }
        }

        public byte[] BodyBytes
        {
            get
            {
                // Pushes out any text still in the writer; the CanWrite test skips the flush once
                // the stream has been closed, since flushing into a closed stream throws, while
                // ToArray still returns the bytes.
                if (writer != null && output.CanWrite)
                    writer.Flush();
                return output.ToArray();
            }
        }
    }

    class MemorySession : HttpSessionStateBase
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();
        /// <summary>
        /// Thirty-two hex digits without dashes; LoopbackServer uses it both as its dictionary key
        /// and as the cookie value.
        /// </summary>
        readonly string id = Guid.NewGuid().ToString("N");

        public override object this[string name]
        {
            // A missing name reads as null rather than throwing.
            get { object value; return items.TryGetValue(name, out value) ? value : null; }
            set { items[name] = value; }
        }

        /// <summary>
        /// Add overwrites an existing value instead of throwing on a duplicate name.
        /// </summary>
        public override void Add(string name, object value) { items[name] = value; }
        public override void Remove(string name) { items.Remove(name); }
        public override void Clear() { items.Clear(); }
        /// <summary>
        /// Only empties the items; the session keeps its ID and stays in the server's dictionary.
        /// </summary>
        public override void Abandon() { items.Clear(); }
        public override int Count { get { return items.Count; } }
        public override string SessionID { get { return id; } }
        public override bool IsNewSession { get { return false; } }
        public override SessionStateMode Mode { get { return SessionStateMode.InProc; } }
        public override NameObjectCollectionBase.KeysCollection Keys { get { return new NameValueCollection().Keys; } }
    }

    class MemoryContext : HttpContextBase
    {
        readonly MemoryRequest request;
        /// <summary>
        /// Each context gets its own response, so nothing written during one request reaches the
        /// next.
        /// </summary>
        readonly MemoryResponse response = new MemoryResponse();
        readonly MemorySession session;
        readonly Hashtable items = new Hashtable();

        public MemoryContext(MemoryRequest request, MemorySession session)
        {
            this.request = request;
            this.session = session;
        }

        public override HttpRequestBase Request { get { return request; } }
        public override HttpResponseBase Response { get { return response; } }
        public override HttpSessionStateBase Session { get { return session; } }
        public override IDictionary Items { get { return items; } }
        public MemoryResponse MemoryResponse { get { return response; } }
    }

    /// <summary>
    /// A loopback HTTP server: each request becomes a MemoryContext (with a session kept by a cookie) for the handler
    /// of its path prefix, and the handler's response goes back over HTTP.
    /// </summary>
    class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Action<MemoryContext>> handlers = new Dictionary<string, Action<MemoryContext>>();
        readonly Dictionary<string, MemorySession> sessions = new Dictionary<string, MemorySession>();
        public readonly string BaseUrl;
        // Cookies do not tell ports apart: each server keeps its session under a name of its own.
        readonly string CookieName;

        public LoopbackServer(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            // Port 8080, for example, gives the cookie name "session8080".
            CookieName = "session" + port;
            // HttpListener prefixes must end with '/'; this one claims every path on the port.
            listener.Prefixes.Add(BaseUrl + "/");
        }

        /// <summary>
        /// Keys are compared with the request's exact absolute path, case-sensitively and without
        /// the query; mapping the same path again replaces the handler. The dictionary is read on
        /// the serving thread without a lock, so mapping before Start keeps it to one thread at a
        /// time.
        /// </summary>
        public void Map(string path, Action<MemoryContext> handler)
        {
            handlers[path] = handler;
        }

        public void Start()
        {
            // The listener must be running before the thread starts, because Serve's loop exits at
            // once while IsListening is false.
            listener.Start();
            // A single background thread serves requests one at a time, so handlers never run
            // concurrently and the thread does not keep the process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext http;
                try
                {
                    // Blocks until a request arrives; closing the listener in Dispose makes it
                    // throw, which ends the loop quietly.
                    http = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                Handle(http);
            }
        }

        void Handle(HttpListenerContext http)
        {
            try
            {
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    // The whole body is read into memory before the handler runs, since
                    // MemoryRequest works on a byte array.
                    http.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                Cookie cookie = http.Request.Cookies[CookieName];
                MemorySession session;
                lock (sessions)
                {
                    // A missing cookie, or one naming a session this server does not hold (for
                    // example from an earlier run), gets a fresh session.
                    if (cookie == null || !sessions.TryGetValue(cookie.Value, out session))
                    {
                        session = new MemorySession();
                        sessions[session.SessionID] = session;
                    }
                }
                // The URL is rebuilt from BaseUrl, so the handler always sees the loopback host
                // and port whatever Host header the client sent.
                MemoryRequest request = new MemoryRequest(http.Request.HttpMethod, BaseUrl + http.Request.RawUrl, http.Request.ContentType, body);
                MemoryContext context = new MemoryContext(request, session);
                Action<MemoryContext> handler;
                // Lookup uses the path only, so "/acs?SAMLResponse=..." reaches the handler mapped
                // at "/acs"; an unmapped path gets 404 with an empty body.
                if (handlers.TryGetValue(http.Request.Url.AbsolutePath, out handler))
                    handler(context);
                else
                    context.MemoryResponse.StatusCode = 404;

                MemoryResponse response = context.MemoryResponse;
                http.Response.StatusCode = response.StatusCode;
                http.Response.ContentType = response.ContentType;
                // The cookie goes out on every reply, so a session created just now is sent back
                // on the client's next request.
                http.Response.AppendHeader("Set-Cookie", CookieName + "=" + session.SessionID + "; path=/");
                foreach (string name in response.Headers)
                    http.Response.AppendHeader(name, response.Headers[name]);
                if (response.RedirectLocation != null)
                    http.Response.RedirectLocation = response.RedirectLocation;
                byte[] bytes = response.BodyBytes;
                // The length is set before writing, so the reply carries a Content-Length instead
                // of being chunked.
                http.Response.ContentLength64 = bytes.Length;
                http.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                // A failure while reading the request, in the handler or while copying the reply
                // becomes a 500 whose body is the exception text.
                Console.Error.WriteLine("server error on " + http.Request.RawUrl + ": " + e);
                http.Response.StatusCode = 500;
                byte[] bytes = Encoding.UTF8.GetBytes(e.ToString());
                http.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            // Closing sends the reply and releases the connection on both the success and the
            // failure path.
            http.Response.Close();
        }

        public void Dispose()
        {
            // Stopping the listener unblocks GetContext, so Serve's thread returns.
            listener.Close();
        }
    }

    static class HtmlForm
    {
        /// <summary>
        /// Reads the auto-post form a POST binding writes, as a browser would: its action and hidden fields.
        /// </summary>
        public static NameValueCollection Read(string html, out string action)
        {
            // Only the first form tag with a double-quoted action is read, and if none matches,
            // action is empty; HtmlDecode turns entities such as "&amp;" back into characters.
            action = HttpUtility.HtmlDecode(Regex.Match(html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            NameValueCollection fields = new NameValueCollection();
            // The pattern needs the attributes in the exact order type, name, value with double
            // quotes, so inputs written any other way are skipped; fields are collected in
            // document order, ready for MemoryRequest.Post.
            foreach (Match m in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]*)\" value=\"([^\"]*)\""))
                fields.Add(HttpUtility.HtmlDecode(m.Groups[1].Value), HttpUtility.HtmlDecode(m.Groups[2].Value));
            return fields;
        }

    }
}
