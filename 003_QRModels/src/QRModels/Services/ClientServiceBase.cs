/*
 * Each request is the base URL plus a method name, with query arguments or a JSON body. SendAsync
 * adds the headers, sends the request on one HttpClient shared by every instance with a 60-second
 * timeout, and returns the body as text, which typed calls then deserialize with Json.NET. Session
 * is static and set from outside, so the session it holds is used by all service instances at
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CalroVex.Models;
using Newtonsoft.Json;
using QRModels.Infrastructure;
using QRModels.ViewModels;

namespace ObvoRio.Services
{
    /// <summary>
    /// Calls the backend's JSON API below a base URL: GET with query arguments, POST with a JSON body,
    /// sending the signed-in session's credentials with each call. A failed call raises an exception
    /// with the server's message.
    /// </summary>
    public class ClientServiceBase
    {
        public static string PRODBASEURL => QREnvironment.Rebase("https://api.swamypublishers.example/api/enews/");

        /// <summary>The signed-in session whose credentials go with each call.</summary>
        public static AppSessionInfoModel Session { get; set; }

        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        /// <summary>
        /// Filled on the first send and reused afterwards. A null machine ID is kept as an empty
        /// string, so the device is not asked again.
        /// </summary>
        string _deviceID;

        protected IDevice Device { get; }
        protected ILoggingService Logger { get; }
        protected IDispatcher Dispatcher { get; }
        public string BaseUrl { get; }

        public ClientServiceBase(IDevice device, ILoggingService logger, IDispatcher dispatcher, string baseUrl)
        {
            Device = device;
            Logger = logger;
            Dispatcher = dispatcher;
            BaseUrl = baseUrl;
        }

        protected async Task<T> GetAsync<T>(string method, params (string name, object value)[] args)
        {
            // An empty response body gives default(T), null for reference types, rather than an
            // error.
            return Read<T>(await SendAsync(new HttpRequestMessage(HttpMethod.Get, BuildUrl(method, args))));
        }

        protected async Task GetAsync2(string method, params (string name, object value)[] args)
        {
            await SendAsync(new HttpRequestMessage(HttpMethod.Get, BuildUrl(method, args)));
        }

        protected async Task<TOut> PostAsync<TIn, TOut>(string method, TIn body)
        {
            return Read<TOut>(await SendAsync(Post(method, body)));
        }

        protected async Task PostAsync<TIn>(string method, TIn body)
        {
            await SendAsync(Post(method, body));
        }

        protected async Task PostAsync(string method, object body)
        {
            await SendAsync(Post(method, body));
        }

        string BuildUrl(string method, (string name, object value)[] args)
        {
            var query = new List<string>();
            foreach (var (name, value) in args)
            {
                // Null values are left out, and a sequence other than a string repeats the name
                // once per element: ("ids", new[] { 3, 7 }) yields ids=3&ids=7. Names are used as
                // given and only values are escaped; with no pairs left, no "?" is added.
                if (value is IEnumerable list && !(value is string))
                    query.AddRange(list.Cast<object>().Select(v => $"{name}={Uri.EscapeDataString(Format(v))}"));
                else if (value != null)
                    query.Add($"{name}={Uri.EscapeDataString(Format(value))}");
            }
            return BaseUrl + method + (query.Any() ? "?" + string.Join("&", query) : string.Empty);
        }

        /// <summary>
        /// Dates go out in round-trip "o" form, enums as their numeric value, and everything else
        /// through the invariant culture. So 1.5 stays "1.5" on any device locale, and true becomes
        /// "True".
        /// </summary>
        static string Format(object value) => value is DateTime d ? d.ToString("o") : value is Enum e ? Convert.ToInt64(e).ToString() : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

        HttpRequestMessage Post(string method, object body)
        {
            return new HttpRequestMessage(HttpMethod.Post, BaseUrl + method)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
        }

        async Task<string> SendAsync(HttpRequestMessage request)
        {
            // Read once into a local so the check and the header values see the same session even
            // if Session is replaced meanwhile.
            var session = Session;
            if (session?.Session?.AuthData != null)
            {
                request.Headers.TryAddWithoutValidation("X-Auth-Token", session.Session.AuthData);
                request.Headers.TryAddWithoutValidation("X-User-Email", session.Account?.UserEmail ?? string.Empty);
            }
            if (Device != null)
                request.Headers.TryAddWithoutValidation("X-Device-ID", _deviceID ?? (_deviceID = Device.GetMachineID() ?? string.Empty));

            Logger?.Debug("{0} {1}", request.Method, request.RequestUri);
            using (var response = await Http.SendAsync(request))
            {
                var text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    // The error text prefers the Message of a JSON error body. It falls back to
                    // the raw body when that is not JSON or has no Message, and to the reason
                    // phrase when the result is blank.
                    var message = text;
                    try { message = JsonConvert.DeserializeObject<ErrorResponse>(text)?.Message ?? text; } catch (JsonException) { }
                    throw new HttpRequestException(string.IsNullOrWhiteSpace(message) ? response.ReasonPhrase : message);
                }
                return text;
            }
        }

        static T Read<T>(string text) => string.IsNullOrEmpty(text) ? default(T) : JsonConvert.DeserializeObject<T>(text);

        class ErrorResponse
        {
            public string Message { get; set; }
        }
    }
}
