// Stand-in for the game's web server: the listener, the routing of paths to handlers, and the reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace DogServer
{
	/// <summary>
	/// Runs a loopback HTTP server for tests that hands each request to a method carrying a Path
	/// attribute; the constructor finds these methods by reflection and matches paths without
	/// regard to case. Each incoming context is served on the thread pool. Parse gathers the query
	/// string and either a urlencoded or a multipart body into one Req. A path that ServeFile knows
	/// is answered as PNG bytes. Other paths go to Answer, which runs handlers one at a time under
	/// a single lock and sets the user from session_id. It wraps the handler's data as status 0,
	/// turns a Fail into status 1 with its text, and gives 404 for an unknown path.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class PathAttribute : Attribute
	{
		public string Path;
		public PathAttribute(string path) { Path = path; }
	}

	// A refusal: answered with status 1 and this text as info.
	public class Fail : Exception
	{
		public Fail(string info) : base(info) { }
	}

	// One request: its form fields (urlencoded or multipart), the uploaded file, and the user of its session.
	public class Req
	{
		public string Path;
		public Dictionary<string, string> Form = new Dictionary<string, string>();
		public byte[] File;
		public User User;
		public string Info = ""; // the info text of a success reply, when a handler sets one

		public bool Has(string key) { return Form.ContainsKey(key); }

		public string S(string key)
		{
			string v;
			if (!Form.TryGetValue(key, out v))
				throw new Fail("missing " + key);
			return v;
		}

		public int I(string key)
		{
			int v;
			if (!int.TryParse(S(key), out v))
				throw new Fail("bad " + key);
			return v;
		}
	}

	public partial class Server
	{
		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, MethodInfo> handlers = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
		readonly object gate = new object();
		public int Port;
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 0;
			if (port == 0)
				port = FreePort();
			Server server = new Server(args.Length > 1 ? args[1] : null);
			server.Start(port);
			Console.WriteLine("DogServer listening on " + server.BaseUrl);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		// tablesDir: the game's Text/database folder (its item and race tables); found from the program's folder when null.
		public Server(string tablesDir = null)
		{
			foreach (MethodInfo m in typeof(Server).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				foreach (PathAttribute p in m.GetCustomAttributes<PathAttribute>())
					handlers[p.Path] = m;
			Tables.Load(tablesDir);
			Seed();
		}

		public void Start(int port)
		{
			Port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(Loop) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		// A free loopback port.
		public static int FreePort()
		{
			var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch { return; }
				ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			byte[] body;
			string type = "application/json";
			try
			{
				Req r = Parse(ctx.Request);
				byte[] file = ServeFile(r.Path);
				if (file != null)
				{
					body = file;
					type = "image/png";
				}
				else
					body = Encoding.UTF8.GetBytes(Answer(r).ToString(Newtonsoft.Json.Formatting.None));
			}
			catch (KeyNotFoundException)
			{
				ctx.Response.StatusCode = 404;
				body = Encoding.UTF8.GetBytes("not found");
			}
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = body.Length;
			try
			{
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch { }
		}

		// The reply to one request: {"status":0,"info":"","data":{...}}, or status 1 with the refusal's text.
		public JObject Answer(Req r)
		{
			MethodInfo m;
			if (!handlers.TryGetValue(r.Path, out m))
				throw new KeyNotFoundException(r.Path);
			lock (gate)
			{
				try
				{
					if (r.Form.ContainsKey("session_id"))
						r.User = UserBySession(r.Form["session_id"]);
					JObject data = (JObject)m.Invoke(this, new object[] { r });
					return new JObject { ["status"] = 0, ["info"] = r.Info, ["data"] = data ?? new JObject() };
				}
				catch (TargetInvocationException e) when (e.InnerException is Fail)
				{
					return new JObject { ["status"] = 1, ["info"] = e.InnerException.Message, ["data"] = new JObject() };
				}
				catch (Fail e)
				{
					return new JObject { ["status"] = 1, ["info"] = e.Message, ["data"] = new JObject() };
				}
			}
		}

		static Req Parse(HttpListenerRequest q)
		{
			Req r = new Req();
			r.Path = q.Url.AbsolutePath;
			foreach (string k in q.QueryString.AllKeys)
				if (k != null)
					r.Form[k] = q.QueryString[k];
			if (!q.HasEntityBody)
				return r;
			byte[] raw;
			using (MemoryStream ms = new MemoryStream())
			{
				q.InputStream.CopyTo(ms);
				raw = ms.ToArray();
			}
			string ct = q.ContentType ?? "";
			if (ct.StartsWith("multipart/form-data"))
				ParseMultipart(r, raw, ct.Substring(ct.IndexOf("boundary=") + 9).Trim('"'));
			else
				foreach (string pair in Encoding.UTF8.GetString(raw).Split('&'))
				{
					if (pair.Length == 0)
						continue;
					int eq = pair.IndexOf('=');
					string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
					r.Form[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
			return r;
		}

		static void ParseMultipart(Req r, byte[] raw, string boundary)
		{
			byte[] mark = Encoding.ASCII.GetBytes("--" + boundary);
			List<int> cuts = new List<int>();
			for (int i = 0; i + mark.Length <= raw.Length; i++)
			{
				int j = 0;
				while (j < mark.Length && raw[i + j] == mark[j]) j++;
				if (j == mark.Length) { cuts.Add(i); i += mark.Length - 1; }
			}
			for (int c = 0; c + 1 < cuts.Count; c++)
			{
				int start = cuts[c] + mark.Length + 2, end = cuts[c + 1] - 2;
				int head = -1;
				for (int i = start; i + 3 < end; i++)
					if (raw[i] == 13 && raw[i + 1] == 10 && raw[i + 2] == 13 && raw[i + 3] == 10) { head = i; break; }
				if (head < 0)
					continue;
				string headers = Encoding.UTF8.GetString(raw, start, head - start);
				int ni = headers.IndexOf("name=\"") + 6;
				string name = headers.Substring(ni, headers.IndexOf('"', ni) - ni);
				byte[] value = new byte[end - head - 4];
				Array.Copy(raw, head + 4, value, 0, value.Length);
				if (headers.Contains("filename="))
				{
					r.File = value;
					r.Form[name] = "";
				}
				else
					r.Form[name] = Encoding.UTF8.GetString(value);
			}
		}
	}
}
