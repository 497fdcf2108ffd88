/*
 * Wraps a REST API for an IoT platform. A client-credentials login stores an access token in a
 * Credentials object, and every later call takes that object so the shared SendAsync can send the
 * bearer token and the organization header, which means GetTokenAsync has to succeed first. The
 * list, create and time-series methods each build a path, pass it through SendAsync and turn its
 * (data, error) pair into a result with a message. One static HttpClient with a 30-second timeout
 * serves every request, and BaseUrl is read from the environment when the class is initialized,
 * can be set afterwards, and otherwise falls back to a fixed default. Network failures,
 * non-success statuses and unreadable JSON come back as message strings built from the exception
 * or by ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IoT_API
{
    /// <summary>
    /// Login credentials for the IoT platform: the client keys, the organization and the current access token
    /// </summary>
    public class Credentials
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string OrganizationId { get; set; }
        /// <summary>
        /// Null until RequestTokenAsync stores the token from a successful login; SendAsync sends
        /// whatever is here as the bearer token.
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// Printing the object shows only the organization, never the client id, the secret or the
        /// token.
        /// </summary>
        public override string ToString() => $"IoT credentials (organization {OrganizationId})";
    }

    /// <summary>
    /// A Thing of the IoT platform (a device or a group of sensors)
    /// </summary>
    public class Thing
    {
        /// <summary>
        /// Filled by Json.NET from the platform's answer; keys in the answer with no matching
        /// property are ignored.
        /// </summary>
        public string id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// A variable (property) of a Thing
    /// </summary>
    public class Variable
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    //time series answer of the platform: {"data": [{"time": "...", "value": ...}]}
    internal class TimeSeries
    {
        /// <summary>
        /// Null when the answer has no "data" key; GetVariableDataAsync then treats the series as
        /// empty.
        /// </summary>
        public List<TimePoint> data { get; set; }
    }

    internal class TimePoint
    {
        /// <summary>
        /// Kept as text because SendAsync turns off date parsing, so GetVariableDataAsync gets the
        /// platform's exact string, returns it unchanged and parses it separately for sorting.
        /// </summary>
        public string time { get; set; }
        /// <summary>
        /// Not nullable, so a JSON null value makes deserialization throw, and SendAsync turns that
        /// into a "Request error" message for the whole series.
        /// </summary>
        public double value { get; set; }
    }

    /// <summary>
    /// Client of the IoT platform REST API: client-credentials login, things, variables and their time series.
    /// Every call returns null plus a message when it fails, it never throws.
    /// </summary>
    public static class IoT
    {
        /// <summary>
        /// Base address of the IoT platform, from the MATCHFEM_IOT_URL environment variable when set
        /// </summary>
        public static string BaseUrl { get; set; } =
            string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("MATCHFEM_IOT_URL"))
                ? "https://api2.arduino.cc"
                : Environment.GetEnvironmentVariable("MATCHFEM_IOT_URL");

        /// <summary>
        /// Shared by all requests; a request running past 30 seconds is cancelled, and the catch
        /// blocks report that as an error message.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private static string Url(string path) => BaseUrl.TrimEnd('/') + path;

        //login with the client credentials of the organization
        public static async Task<(Credentials credentials, string message, string status)> GetTokenAsync(string clientId, string clientSecret, string organizationId)
        {
            // RequestTokenAsync writes the token into this object; on failure it is dropped and
            // the caller gets null credentials.
            var credentials = new Credentials { ClientId = clientId, ClientSecret = clientSecret, OrganizationId = organizationId };
            string error = await RequestTokenAsync(credentials);
            if (error != null)
            {
                return (null, error, "Fail");
            }
            return (credentials, "Login successful", "Success");
        }

        //list the things of the organization
        public static async Task<(List<Thing> things, string result)> GetThingsAsync(Credentials credentials)
        {
            // When error is null, things is never null, because SendAsync reports a null answer as
            // an error, so Count is safe here.
            var (things, error) = await SendAsync<List<Thing>>(credentials, HttpMethod.Get, "/iot/v2/things", null);
            if (error != null)
            {
                return (null, error);
            }
            return (things, $"Query successful: {things.Count} things found");
        }

        //list the variables of a thing
        public static async Task<(List<Variable> variables, string result)> GetVariablesAsync(Credentials credentials, string thingId)
        {
            // The id is escaped as one path segment ("a/b" becomes "a%2Fb"); a null id becomes an
            // empty segment, and the platform's answer then decides the error.
            var (variables, error) = await SendAsync<List<Variable>>(credentials, HttpMethod.Get, $"/iot/v2/things/{Uri.EscapeDataString(thingId ?? "")}/properties", null);
            if (error != null)
            {
                return (null, error);
            }
            return (variables, $"Query successful: {variables.Count} variables found");
        }

        //create a FLOAT, READ_ONLY variable in a thing
        public static async Task<(Variable variable, string result)> CreateVariable(Credentials credentials, string thingId, string variableName)
        {
            // The same name goes into both "name" and "variable_name"; the type, permission and
            // update strategy are fixed for every variable created here.
            var body = new JObject
            {
                ["name"] = variableName,
                ["variable_name"] = variableName,
                ["type"] = "FLOAT",
                ["permission"] = "READ_ONLY",
                ["update_strategy"] = "ON_CHANGE"
            };
            var (variable, error) = await SendAsync<Variable>(credentials, HttpMethod.Post, $"/iot/v2/things/{Uri.EscapeDataString(thingId ?? "")}/properties", body);
            if (error != null)
            {
                return (null, error);
            }
            // The name and id shown are the ones the platform returned, not the requested name.
            return (variable, $"variable '{variable.name}' created with ID {variable.id}");
        }

        //time series of a variable between two times (yyyy-MM-ddTHH:mm:ssZ); timeSeconds are counted from the first point
        public static async Task<(List<double> values, List<string> timestamps, List<double> timeSeconds, string result)> GetVariableDataAsync(
            Credentials credentials, string thingId, string variableId, string startTime, string endTime)
        {
            // The start and end times are escaped as query values, so ':' becomes %3A, and are not
            // checked here; the platform judges their format.
            string path = $"/iot/v2/things/{Uri.EscapeDataString(thingId ?? "")}/properties/{Uri.EscapeDataString(variableId ?? "")}/timeseries" +
                          $"?from={Uri.EscapeDataString(startTime ?? "")}&to={Uri.EscapeDataString(endTime ?? "")}";
            var (series, error) = await SendAsync<TimeSeries>(credentials, HttpMethod.Get, path, null);
            if (error != null)
            {
                return (null, null, null, error);
            }

            var points = new List<(DateTime time, string text, double value)>();
            // SendAsync never returns a null series without an error, so only a missing "data"
            // list falls back to the empty list.
            foreach (var point in series?.data ?? new List<TimePoint>())
            {
                // A time with no zone is taken as UTC and one with an offset is converted to UTC,
                // so sorting and subtracting compare every point on one clock; a single unreadable
                // timestamp fails the whole call.
                if (!DateTime.TryParse(point.time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime time))
                {
                    return (null, null, null, $"Invalid timestamp '{point.time}' in the platform response");
                }
                // The original text is kept beside the parsed time so the timestamps output shows
                // exactly what the platform sent.
                points.Add((time, point.time, point.value));
            }
            // OrderBy is stable, so points with equal times keep the platform's order.
            points = points.OrderBy(p => p.time).ToList();

            var values = points.Select(p => p.value).ToList();
            var timestamps = points.Select(p => p.text).ToList();
            // Seconds are counted from the earliest point: times 10:00:00 and 10:00:30 give 0 and
            // 30. On an empty list the lambda never runs, so points[0] is never read.
            var timeSeconds = points.Select(p => (p.time - points[0].time).TotalSeconds).ToList();
            // An empty series is still a successful result, with three empty lists rather than
            // nulls.
            string result = values.Count == 0
                ? $"No data points between {startTime} and {endTime}"
                : $"{values.Count} data points retrieved";
            return (values, timestamps, timeSeconds, result);
        }

        //client-credentials token request; returns null when the token is stored in the credentials, else the error
        private static async Task<string> RequestTokenAsync(Credentials credentials)
        {
            // Null client keys are sent as empty strings, and the audience is fixed whatever
            // BaseUrl points to.
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials",
                ["client_id"] = credentials.ClientId ?? "",
                ["client_secret"] = credentials.ClientSecret ?? "",
                ["audience"] = "https://api2.arduino.cc/iot"
            });
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, Url("/iot/v1/clients/token")) { Content = form })
                {
                    // The organization header is only added when one is set, while SendAsync
                    // always adds it, empty when the organization is null.
                    if (!string.IsNullOrEmpty(credentials.OrganizationId))
                    {
                        request.Headers.Add("X-Organization", credentials.OrganizationId);
                    }
                    using (var response = await client.SendAsync(request))
                    {
                        string text = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            return ErrorMessage(response, text);
                        }
                        // A success body that is not a JSON object makes Parse throw, which the
                        // catch reports as a login request error.
                        var token = JObject.Parse(text);
                        credentials.AccessToken = (string)token["access_token"];
                        // Null signals success to GetTokenAsync; a missing or empty access_token
                        // is reported as an error even with a success status.
                        return string.IsNullOrEmpty(credentials.AccessToken) ? "The platform returned no access token" : null;
                    }
                }
            }
            catch (Exception ex)
            {
                return $"Login request error: {ex.Message}";
            }
        }

        //authorized request: sends the bearer token and the organization, reads the JSON answer as T
        private static async Task<(T data, string error)> SendAsync<T>(Credentials credentials, HttpMethod method, string path, JObject body)
        {
            try
            {
                using (var request = new HttpRequestMessage(method, Url(path)))
                {
                    // The token is not checked here: without a login the request still goes out
                    // and the platform's status decides the result.
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", credentials.AccessToken);
                    request.Headers.Add("X-Organization", credentials.OrganizationId ?? "");
                    if (body != null)
                    {
                        // Only calls that pass a body (CreateVariable's POST) send content, as
                        // compact UTF-8 JSON.
                        request.Content = new StringContent(body.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");
                    }
                    using (var response = await client.SendAsync(request))
                    {
                        string text = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            return (default(T), ErrorMessage(response, text));
                        }
                        // Date parsing is turned off so date-like strings stay the platform's
                        // exact text, which TimePoint.time relies on.
                        var data = JsonConvert.DeserializeObject<T>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                        // A body of JSON null or an empty body deserializes to null and becomes an
                        // error, so callers can use data whenever error is null.
                        return data == null ? (default(T), "The platform returned an empty answer") : (data, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection failures, timeouts and JSON conversion errors all end here as one
                // message, so no exception reaches the caller.
                return (default(T), $"Request error: {ex.Message}");
            }
        }

        //"Request failed (404 Not Found): detail of the platform"
        private static string ErrorMessage(HttpResponseMessage response, string text)
        {
            string detail = null;
            try
            {
                var json = JObject.Parse(text);
                // The first non-null of detail, error_description and error is used: {"error":
                // "invalid_client"} with status 401 gives "Request failed (401 Unauthorized):
                // invalid_client".
                detail = (string)json["detail"] ?? (string)json["error_description"] ?? (string)json["error"];
            }
            catch (Exception) { }
            string message = $"Request failed ({(int)response.StatusCode} {response.ReasonPhrase})";
            return string.IsNullOrEmpty(detail) ? message : $"{message}: {detail}";
        }
    }
}
