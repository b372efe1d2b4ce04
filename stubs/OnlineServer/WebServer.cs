// Stand-in for the game's web server: a small HTTP server on 127.0.0.1 that answers each route the
// game calls (http://127.0.0.1:<port>/<service>/<method or file>) from what it was sent: server
// status, the CDN's environment file, sign-in, the server-driven settings, the current event, and through its parts the
// matchmaking, the leaderboards and EgoNet analytics. Requests are XML (EgoNet: its binary encoding)
// and replies are XML named like the game's contract classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace OnlineServer
{
    public struct Reply
    {
        public int Status;
        public string Body;

        public Reply(int status, string body)
        {
            Status = status;
            Body = body;
        }

        public static Reply Ok(XElement xml)
        {
            return new Reply(200, xml.ToString(SaveOptions.DisableFormatting));
        }
    }

    /// <summary>
    /// The server: listens from construction until Dispose. Its parts can be read by tests.
    /// </summary>
    public sealed class WebServer : IDisposable
    {
        private static readonly string[] s_dlcPlatforms = { "Steam", "PS4_SCEE", "PS4_SCEA", "XboxOne" };

        private readonly HttpListener m_listener = new HttpListener();
        private readonly bool m_logRequests;
        private readonly object m_lock = new object();
        private readonly Dictionary<string, string> m_sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, int> m_values = new Dictionary<string, int>();
        private readonly Dictionary<string, string> m_cdnFiles = new Dictionary<string, string>();

        /// <summary>
        /// Starts listening on 127.0.0.1 at the port, or at a free one for 0.
        /// </summary>
        public WebServer(int port = 0, bool logRequests = false)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            m_logRequests = logRequests;
            Matchmaking = new Matchmaker();
            Leaderboards = new Leaderboards();
            Egonet = new Egonet();

            // The environment the CDN redirects this build to: this server's own.
            m_cdnFiles["redirect_steam_submission2.txt"] = "SIT";
            m_values["Config_MatchmakingTimeout_Soft"] = (int)(Matchmaking.Timeout.TotalSeconds / 2);
            m_values["Config_MatchmakingTimeout_Hard"] = (int)Matchmaking.Timeout.TotalSeconds;
            // The skins are paid content: unavailable on every platform, unless a test's own call
            // (SetValue) says otherwise.
            foreach (string platform in s_dlcPlatforms)
            {
                for (int skin = 1; skin <= 6; skin++)
                {
                    m_values["Config_DLCSkin" + skin + "Available_" + platform] = 0;
                }
            }

            m_listener.Prefixes.Add(BaseAddress);
            m_listener.Start();
            Task.Run(AcceptLoop);
        }

        public int Port { get; private set; }

        public string BaseAddress
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public Matchmaker Matchmaking { get; private set; }

        public Leaderboards Leaderboards { get; private set; }

        public Egonet Egonet { get; private set; }

        /// <summary>
        /// What the server status file says: the service is reachable, and EgoNet is on.
        /// </summary>
        public bool Accessible = true;

        public bool EgonetEnabled = true;

        /// <summary>
        /// A message for the players (maintenance...), shown when set.
        /// </summary>
        public string Message = null;

        /// <summary>
        /// For tests only: the current-event request fails.
        /// </summary>
        public bool CurrentEventFails = false;

        /// <summary>
        /// For tests only: sets a server-driven setting.
        /// </summary>
        public void SetValue(string name, int value)
        {
            lock (m_lock)
            {
                m_values[name] = value;
            }
        }

        /// <summary>
        /// The platform id of a signed-in session, or null.
        /// </summary>
        private string PlayerOf(string sessionToken)
        {
            lock (m_lock)
            {
                string player;
                return sessionToken != null && m_sessions.TryGetValue(sessionToken, out player) ? player : null;
            }
        }

        public void Dispose()
        {
            Matchmaking.Stop();
            m_listener.Close();
        }

        private async Task AcceptLoop()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            Reply reply;
            string[] route = context.Request.Url.AbsolutePath.Trim('/').Split(new[] { '/' }, 2);
            string service = route[0];
            string method = route.Length > 1 ? Uri.UnescapeDataString(route[1]) : "";
            try
            {
                byte[] body;
                using (MemoryStream buffer = new MemoryStream())
                {
                    await context.Request.InputStream.CopyToAsync(buffer).ConfigureAwait(false);
                    body = buffer.ToArray();
                }
                reply = await Route(context.Request.HttpMethod, service, method, body).ConfigureAwait(false);
            }
            catch (Exception e) when (e is XmlException || e is InvalidDataException || e is FormatException)
            {
                reply = new Reply(400, "Malformed request: " + e.Message);
            }
            if (m_logRequests)
            {
                Console.WriteLine("OnlineServer: " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> " + reply.Status);
            }
            try
            {
                byte[] text = Encoding.UTF8.GetBytes(reply.Body ?? "");
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.Body != null && reply.Body.StartsWith("<") ? "application/xml" : "text/plain";
                context.Response.ContentLength64 = text.Length;
                await context.Response.OutputStream.WriteAsync(text, 0, text.Length).ConfigureAwait(false);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away (a request cancelled by the game).
            }
        }

        private Task<Reply> Route(string httpMethod, string service, string method, byte[] body)
        {
            if (httpMethod == "GET")
            {
                return Task.FromResult(Get(service, method));
            }
            if (service == "Egonet")
            {
                return Task.FromResult(Egonet.Call(method, body));
            }
            XElement request = XElement.Parse(Encoding.UTF8.GetString(body));
            string player = PlayerOf((string)request.Element("SessionToken"));
            if (service == "Account" && method == "SignIn")
            {
                return Task.FromResult(SignIn(request));
            }
            if (player == null)
            {
                return Task.FromResult(new Reply(401, "Invalid session token"));
            }
            switch (service)
            {
                case "Configuration":
                    return Task.FromResult(method == "GetServerValues" ? ServerValues() : NotFound(service, method));
                case "GameProgression":
                    if (method == "GetCurrentEvent")
                    {
                        return Task.FromResult(CurrentEventFails ? new Reply(500, "The current event is unavailable") : Reply.Ok(Matchmaker.CurrentEvent()));
                    }
                    return Task.FromResult(Leaderboards.Call(method, player, request));
                case "Leaderboard":
                    return Task.FromResult(Leaderboards.Call(method, player, request));
                case "Matchmaking":
                    return Matchmaking.Call(method, player, request);
            }
            return Task.FromResult(NotFound(service, method));
        }

        private Reply Get(string service, string file)
        {
            if (service == "ServerStatus" && file == "ServerStatus.xml")
            {
                return Reply.Ok(new XElement("OnlineServiceStatus",
                    new XElement("Message",
                        new XElement("display", Message != null),
                        new XElement("localize", false),
                        new XElement("Value", Message ?? "")),
                    new XElement("ServerStatus", new XElement("accessible", Accessible)),
                    new XElement("Egonet", new XElement("enabled", EgonetEnabled))));
            }
            string text;
            if (service == "CDN" && m_cdnFiles.TryGetValue(file, out text))
            {
                return new Reply(200, text);
            }
            return NotFound(service, file);
        }

        /// <summary>
        /// A session for the platform id, when the platform token holds a ticket (the part before
        /// "^^^^"): without Steam the game sends none.
        /// </summary>
        private Reply SignIn(XElement request)
        {
            string platformId = (string)request.Element("PlatformId");
            string token = (string)request.Element("PlatformToken") ?? "";
            int end = token.IndexOf("^^^^", StringComparison.Ordinal);
            string ticket = end >= 0 ? token.Substring(0, end) : token;
            if (string.IsNullOrEmpty(platformId) || ticket.Length == 0 || !ticket.All(Uri.IsHexDigit))
            {
                return new Reply(401, "Platform token refused");
            }
            string sessionToken = Guid.NewGuid().ToString("N");
            lock (m_lock)
            {
                m_sessions[sessionToken] = platformId;
            }
            return Reply.Ok(new XElement("SignInResult", new XElement("SessionToken", sessionToken)));
        }

        private Reply ServerValues()
        {
            lock (m_lock)
            {
                return Reply.Ok(new XElement("ServerValues", new XElement("Entries",
                    m_values.Select(v => new XElement("GameConfigEntry", new XElement("Name", v.Key), new XElement("Value", v.Value))))));
            }
        }

        internal static Reply NotFound(string service, string method)
        {
            return new Reply(404, "No such route: " + service + "/" + method);
        }
    }
}
