// Stand-in for the IoT platform: an HTTP server on 127.0.0.1 answering the REST calls of the IoT_API client.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IoTPlatform
{
    /// <summary>
    /// The IoT platform stand-in. It issues tokens to the one client it is configured with (client id, secret
    /// and organization, read from the data file's "client" or set through the properties), lists the things
    /// and variables of the data file, creates variables (kept in memory) and serves the readings as time series.
    /// Routes:
    ///   POST /iot/v1/clients/token                                        form: grant_type=client_credentials, client_id, client_secret, audience; header X-Organization
    ///   GET  /iot/v2/things                                               bearer token + X-Organization on every /iot/v2 call
    ///   GET  /iot/v2/things/{id}/properties
    ///   POST /iot/v2/things/{id}/properties                               JSON: name, variable_name, type, permission, update_strategy
    ///   GET  /iot/v2/things/{id}/properties/{pid}/timeseries?from=…&to=…
    /// </summary>
    public sealed class PlatformServer : IDisposable
    {
        private readonly object sync = new object();
        private readonly List<ThingData> things = new List<ThingData>();
        private readonly Dictionary<string, DateTime> tokens = new Dictionary<string, DateTime>();
        private HttpListener listener;

        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string OrganizationId { get; set; }
        public int TokenLifetimeSeconds { get; set; } = 3600;

        /// <summary>Port it listens on, once started</summary>
        public int Port { get; private set; }

        /// <summary>Base address to give the client (IoT.BaseUrl), e.g. http://127.0.0.1:5050</summary>
        public string Url => $"http://127.0.0.1:{Port}";

        /// <summary>Loads the things, variables, readings and client of a data file (null: an empty platform)</summary>
        public PlatformServer(string dataFile)
        {
            if (dataFile == null) return;
            JObject data;
            using (var reader = new JsonTextReader(new StreamReader(dataFile)) { DateParseHandling = DateParseHandling.None })
            {
                data = JObject.Load(reader);
            }
            var client = data["client"];
            if (client != null)
            {
                ClientId = (string)client["client_id"];
                ClientSecret = (string)client["client_secret"];
                OrganizationId = (string)client["organization_id"];
            }
            foreach (var thing in (data["things"] as JArray) ?? new JArray())
            {
                var thingData = new ThingData { Id = (string)thing["id"], Name = (string)thing["name"] };
                foreach (var property in (thing["properties"] as JArray) ?? new JArray())
                {
                    var propertyData = new PropertyData
                    {
                        Id = (string)property["id"],
                        Name = (string)property["name"],
                        VariableName = (string)property["variable_name"] ?? (string)property["name"],
                        Type = (string)property["type"] ?? "FLOAT",
                        Permission = (string)property["permission"] ?? "READ_ONLY",
                        UpdateStrategy = (string)property["update_strategy"] ?? "ON_CHANGE"
                    };
                    foreach (var reading in (property["readings"] as JArray) ?? new JArray())
                    {
                        DateTime time = ParseTime((string)reading["time"]) ?? throw new FormatException($"{dataFile}: bad reading time '{reading["time"]}'");
                        propertyData.Readings.Add((time, (double)reading["value"]));
                    }
                    propertyData.Readings.Sort((a, b) => a.time.CompareTo(b.time));
                    thingData.Properties.Add(propertyData);
                }
                things.Add(thingData);
            }
        }

        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free port</summary>
        public PlatformServer Start(int port = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                int candidate = port != 0 ? port : FreePort();
                var http = new HttpListener();
                http.Prefixes.Add($"http://127.0.0.1:{candidate}/");
                try
                {
                    http.Start();
                }
                catch (Exception) when (port == 0 && attempt < 10)
                {
                    http.Close();
                    continue;
                }
                listener = http;
                Port = candidate;
                break;
            }
            var current = listener;
            Task.Run(() => Serve(current));
            return this;
        }

        public void Stop()
        {
            var current = listener;
            listener = null;
            if (current == null) return;
            try { current.Stop(); current.Close(); } catch (ObjectDisposedException) { }
        }

        public void Dispose() => Stop();

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Serve(HttpListener http)
        {
            while (http.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await http.GetContextAsync();
                }
                catch (Exception)
                {
                    return;   // stopped
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status;
            JToken body;
            try
            {
                (status, body) = Route(context.Request);
            }
            catch (Exception ex)
            {
                (status, body) = (500, Error(ex.Message));
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception) { }   // the client went away
        }

        private (int, JToken) Route(HttpListenerRequest request)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            string method = request.HttpMethod;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            if (path.SequenceEqual(new[] { "iot", "v1", "clients", "token" }))
            {
                return method == "POST" ? Token(ParseForm(body), request.Headers["X-Organization"]) : (405, Error("method not allowed"));
            }
            if (path.Length < 3 || path[0] != "iot" || path[1] != "v2" || path[2] != "things")
            {
                return (404, Error("not found"));
            }

            // every /iot/v2 call needs a valid token and the organization it was issued to
            string authorization = request.Headers["Authorization"] ?? "";
            string token = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : null;
            lock (sync)
            {
                if (token == null || !tokens.TryGetValue(token, out DateTime expires) || expires <= DateTime.UtcNow)
                {
                    return (401, Error("invalid or expired token"));
                }
            }
            if (!SameId(request.Headers["X-Organization"], OrganizationId))
            {
                return (403, Error("the organization is not the one of the token"));
            }

            lock (sync)
            {
                if (path.Length == 3)
                {
                    return method == "GET" ? (200, new JArray(things.Select(ThingJson))) : (405, Error("method not allowed"));
                }
                var thing = things.FirstOrDefault(t => SameId(t.Id, path[3]));
                if (thing == null)
                {
                    return (404, Error($"thing {path[3]} not found"));
                }
                if (path.Length == 5 && path[4] == "properties")
                {
                    if (method == "GET") return (200, new JArray(thing.Properties.Select(p => PropertyJson(thing, p))));
                    if (method == "POST") return CreateProperty(thing, body);
                    return (405, Error("method not allowed"));
                }
                if (path.Length == 7 && path[4] == "properties" && path[6] == "timeseries")
                {
                    var property = thing.Properties.FirstOrDefault(p => SameId(p.Id, path[5]));
                    if (property == null)
                    {
                        return (404, Error($"property {path[5]} not found"));
                    }
                    return method == "GET" ? TimeSeries(property, request.QueryString) : (405, Error("method not allowed"));
                }
                return (404, Error("not found"));
            }
        }

        private (int, JToken) Token(Dictionary<string, string> form, string organization)
        {
            form.TryGetValue("grant_type", out string grantType);
            form.TryGetValue("client_id", out string clientId);
            form.TryGetValue("client_secret", out string clientSecret);
            if (grantType != "client_credentials")
            {
                return (400, new JObject { ["error"] = "unsupported_grant_type", ["error_description"] = "grant_type must be client_credentials" });
            }
            if (string.IsNullOrEmpty(ClientId) || clientId != ClientId || clientSecret != ClientSecret || !SameId(organization, OrganizationId))
            {
                return (401, new JObject { ["error"] = "invalid_client", ["error_description"] = "unknown client id, secret or organization" });
            }
            string token = Guid.NewGuid().ToString("N");
            lock (sync)
            {
                tokens[token] = DateTime.UtcNow.AddSeconds(TokenLifetimeSeconds);
            }
            return (200, new JObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = TokenLifetimeSeconds });
        }

        private (int, JToken) CreateProperty(ThingData thing, string body)
        {
            JObject request;
            try
            {
                request = JObject.Parse(body);
            }
            catch (JsonException)
            {
                return (400, Error("the body is not a JSON object"));
            }
            string name = (string)request["name"];
            string type = (string)request["type"];
            string permission = (string)request["permission"];
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(type) || string.IsNullOrEmpty(permission))
            {
                return (400, Error("name, type and permission are required"));
            }
            string variableName = (string)request["variable_name"] ?? name;
            if (thing.Properties.Any(p => p.Name == name || p.VariableName == variableName))
            {
                return (409, Error($"a property named {name} already exists in thing {thing.Id}"));
            }
            var property = new PropertyData
            {
                Id = Guid.NewGuid().ToString(),
                Name = name,
                VariableName = variableName,
                Type = type,
                Permission = permission,
                UpdateStrategy = (string)request["update_strategy"] ?? "ON_CHANGE"
            };
            thing.Properties.Add(property);
            return (201, PropertyJson(thing, property));
        }

        // readings with from <= time <= to, oldest first
        private (int, JToken) TimeSeries(PropertyData property, System.Collections.Specialized.NameValueCollection query)
        {
            DateTime? from = ParseTime(query["from"]);
            DateTime? to = ParseTime(query["to"]);
            if (from == null || to == null)
            {
                return (400, Error("from and to must be RFC 3339 times"));
            }
            if (from > to)
            {
                return (400, Error("from must be before to"));
            }
            var points = property.Readings.Where(r => r.time >= from && r.time <= to);
            return (200, new JObject
            {
                ["data"] = new JArray(points.Select(p => new JObject { ["time"] = FormatTime(p.time), ["value"] = p.value }))
            });
        }

        private static JObject ThingJson(ThingData thing) => new JObject
        {
            ["id"] = thing.Id,
            ["name"] = thing.Name
        };

        private static JObject PropertyJson(ThingData thing, PropertyData property) => new JObject
        {
            ["id"] = property.Id,
            ["name"] = property.Name,
            ["variable_name"] = property.VariableName,
            ["type"] = property.Type,
            ["permission"] = property.Permission,
            ["update_strategy"] = property.UpdateStrategy,
            ["thing_id"] = thing.Id
        };

        private static JObject Error(string detail) => new JObject { ["detail"] = detail };

        private static bool SameId(string a, string b) =>
            a != null && b != null && (Guid.TryParse(a, out Guid ga) && Guid.TryParse(b, out Guid gb) ? ga == gb : a == b);

        private static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                form[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return form;
        }

        private static DateTime? ParseTime(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime time)
                ? time : (DateTime?)null;
        }

        private static string FormatTime(DateTime time) =>
            time.ToString(time.Millisecond == 0 ? "yyyy-MM-dd'T'HH:mm:ss'Z'" : "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);

        private class ThingData
        {
            public string Id, Name;
            public List<PropertyData> Properties = new List<PropertyData>();
        }

        private class PropertyData
        {
            public string Id, Name, VariableName, Type, Permission, UpdateStrategy;
            public List<(DateTime time, double value)> Readings = new List<(DateTime time, double value)>();
        }
    }
}
