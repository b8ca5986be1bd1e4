// Stand-in for the wallbox device. The management tool reaches a wallbox over HTTP on port 80
// (src/Wallbox.cs); no real one can be reached here, so this program plays one: it serves one
// wallbox on port 80 of a loopback address, keeps its settings, whitelist and charging sessions
// in memory, and answers mDNS questions for "_http._tcp.local" with its serial number.
//
// Usage: mono WallboxStandIn.exe <ip> <serial> <password> <datafile>
//   e.g. mono WallboxStandIn.exe 127.0.0.2 123456-789 secret wallbox-data.json (run as root: port 80)
//
// The data file (see wallbox-data.json) is one JSON object: "settings" (the groups/sub_groups/
// fields tree GET /v1/settings answers), "map" (key/value map, with "wallbox_name"), "rebootKeys"
// (settings whose change asks for a reboot), "ambientTemp", "messages", "whitelist" (local tags),
// "transactions" (finished sessions) and optionally "activeSession" (tagId, runningForSeconds at
// start, endsAfterSeconds, requestedCurrent per phase in A).
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace WallboxStandIn
{
    /// <summary>
    /// A refused request: its HTTP status and the cause sent back as {"success":false,"cause":...}.
    /// </summary>
    internal class HttpError : Exception
    {
        public HttpError(int status, string cause) : base(cause)
        {
            Status = status;
        }

        public int Status { get; }
    }

    internal static class Program
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private static WallboxState _state;

        private static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Usage: WallboxStandIn.exe <ip> <serial> <password> <datafile>");
                return 1;
            }

            IPAddress address = IPAddress.Parse(args[0]);
            _state = new WallboxState(args[2], File.ReadAllText(args[3]));
            new MdnsResponder(address, args[1]).Start();

            var listener = new HttpListener();
            listener.Prefixes.Add("http://" + args[0] + ":80/");
            listener.Start();
            Console.WriteLine("Wallbox stand-in " + args[1] + " listening on http://" + args[0] + ":80/ and mDNS (data: " + args[3] + ")");

            // One request at a time, so the state needs no locks.
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Answers one request and logs it in one line: time, caller, method, URL, status and the
        /// request body (shortened).
        /// </summary>
        private static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            int status = 200;
            JsonNode reply;
            try
            {
                JsonNode json = null;
                if (body.Trim().Length > 0)
                {
                    try
                    {
                        json = JsonNode.Parse(body);
                    }
                    catch (JsonException)
                    {
                        throw new HttpError(400, "body is no valid JSON");
                    }
                }
                reply = Route(request, json);
            }
            catch (Exception ex)
            {
                // Anything else thrown here comes from a body of an unexpected shape.
                status = ex is HttpError error ? error.Status : 400;
                reply = new JsonObject { ["success"] = false, ["cause"] = ex.Message };
            }

            // The log line is made before answering: once the answer is out, the caller may have
            // closed the connection and the request no longer knows its remote end.
            string shortBody = body.Replace("\r", "").Replace("\n", "");
            if (shortBody.Length > 200)
            {
                shortBody = shortBody.Substring(0, 200) + "...";
            }
            string line = DateTime.Now.ToString("HH:mm:ss") + " " + request.RemoteEndPoint.Address + " " + request.HttpMethod + " "
                + request.RawUrl + " -> " + status + (shortBody.Length > 0 ? " body " + shortBody : "");

            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(JsonOptions));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
            Console.WriteLine(line);
        }

        private static JsonNode Route(HttpListenerRequest request, JsonNode json)
        {
            string method = request.HttpMethod;
            string path = request.Url.AbsolutePath.TrimEnd('/');

            if (method == "GET" && path == "/v1/login")
            {
                return _state.NewToken();
            }
            if (method == "POST" && path == "/json/login")
            {
                return _state.Login(json);
            }
            // The session id is the whole Authorization header, without a scheme.
            if (!_state.IsSession(request.Headers["Authorization"]))
            {
                throw new HttpError(401, "not logged in");
            }

            switch (method + " " + path)
            {
                case "GET /v1/system_state":
                    return _state.SystemState();
                case "GET /v1/messages":
                    return _state.Messages();
                case "GET /v1/users":
                    return _state.Users();
                case "GET /v1/map":
                    return _state.Map();
                case "GET /v1/settings":
                    return _state.GetSettings(ParameterNames(request, json));
                case "PUT /v1/settings":
                    return _state.PutSettings(json);
                case "POST /v1/settings":
                    return _state.PostSettings(json);
                case "GET /v1/whitelist":
                    return _state.GetWhitelist(request.QueryString["type"]);
                case "POST /v1/whitelist":
                    return _state.PostWhitelist(json);
                case "GET /v1/transactions":
                    return _state.Transactions(request.QueryString["from"], request.QueryString["to"]);
                case "GET /v1/transactions/active":
                    return _state.ActiveTransaction();
                case "GET /v1/transactions/summary":
                    return _state.Summary(request.QueryString["from"], request.QueryString["to"]);
            }
            if (path.StartsWith("/v1/map/"))
            {
                string key = path.Substring("/v1/map/".Length);
                if (method == "GET")
                {
                    return _state.GetMapValue(key);
                }
                if (method == "PUT")
                {
                    return _state.PutMapValue(key, json);
                }
            }
            throw new HttpError(404, "unknown resource " + method + " " + path);
        }

        /// <summary>
        /// The settings asked for: ?params=A,B or a JSON body {"params":["A","B"]}. Null when
        /// neither is given, which asks for the whole settings tree.
        /// </summary>
        private static List<string> ParameterNames(HttpListenerRequest request, JsonNode json)
        {
            string query = request.QueryString["params"];
            if (query != null)
            {
                return query.Split(',').Select(name => name.Trim()).ToList();
            }
            if (json?["params"] is JsonArray names)
            {
                return names.Select(name => name?.ToString()).ToList();
            }
            return null;
        }
    }
}
