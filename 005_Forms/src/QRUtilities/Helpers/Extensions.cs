/*
 * Independent static helpers for strings, enums, money, random picks, type conversion and HTTP
 * downloads, sharing no state. EnumUtils routes any object through EnumExtensions. The non-waiting
 * DownloadStream overload wraps its callback and delegates to the async one, which streams a
 * response body into a caller-owned stream.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Utilities
{
    public static class StringExtensions
    {
        /// <summary>
        /// A plain static method, not an extension; null passes through, and a length at or above
        /// the text's length returns the same string.
        /// </summary>
        public static string Truncate(string text, int length)
            => text == null || text.Length <= length ? text : text.Substring(0, length);

        /// <summary>Truncates at a word boundary and marks the cut with an ellipsis.</summary>
        public static string TruncateEx(this string text, int length)
        {
            if (text == null || text.Length <= length) return text;
            // LastIndexOf searches backwards from index length: for "hello world foo" and length 8
            // it finds the space at 5 and gives "hello...". With no space past the first
            // character, the cut is made hard at length. The ellipsis makes the result up to three
            // characters longer than length.
            var cut = text.LastIndexOf(' ', length);
            return text.Substring(0, cut > 0 ? cut : length) + "...";
        }

        /// <summary>
        /// Input that is not valid base64 throws FormatException.
        /// </summary>
        public static string FromBase64(this string text) => Encoding.UTF8.GetString(Convert.FromBase64String(text));

        public static string ToBase64(this string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        /// <summary>
        /// '+' becomes a space before percent-unescaping, as in form-encoded query strings, so an
        /// encoded "%2B" still yields a literal plus; null gives an empty string.
        /// </summary>
        public static string UrlDecode(this string text) => Uri.UnescapeDataString((text ?? string.Empty).Replace('+', ' '));
    }

    public static class EnumExtensions
    {
        /// <summary>The enum value's [Description], or its name.</summary>
        public static string Enum2Description(this Enum value)
        {
            if (value == null) return string.Empty;
            // The field is looked up by the value's name, so a combined flags value ("A, B") or an
            // undefined number finds no field and falls back to ToString().
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }

    public static class EnumUtils
    {
        /// <summary>
        /// Anything that is not an enum, null included, gives an empty string.
        /// </summary>
        public static string Enum2Description(object value) => (value as Enum)?.Enum2Description() ?? string.Empty;

        public static string Enum2Description<T>(T value) => Enum2Description((object)value);
    }

    public static class MiscExtensions
    {
        /// <summary>
        /// Uses Indian digit grouping and two decimals, e.g. 1234567.5m gives "₹ 12,34,567.50".
        /// </summary>
        public static string ToCurrency(this decimal amount) => "₹ " + amount.ToString("N2", CultureInfo.GetCultureInfo("en-IN"));

        /// <summary>count distinct random indexes below max.</summary>
        public static IEnumerable<int> GenerateRandomSequence(this int count, int max)
        {
            // Shuffles 0..max-1 by sorting on random keys and takes the first count, so the
            // indexes are distinct; a count above max yields only max items.
            var random = new Random();
            return Enumerable.Range(0, max).OrderBy(_ => random.Next()).Take(count);
        }

        /// <summary>
        /// Converts with the invariant culture, so "1.5" becomes 1.5 whatever the current culture;
        /// an unconvertible value throws.
        /// </summary>
        public static T To<T>(this object value) => (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }
}

namespace QRUtilities.Extensions
{
    public static class HttpExtensions
    {
        /// <summary>As below, for a completion handler that does not wait.</summary>
        public static Task DownloadStream(this HttpClient client, string url, Stream output, Action<double> progress, Action<long> completed, CancellationToken token = default)
            => client.DownloadStream(url, output, progress, total => { completed(total); return Task.CompletedTask; }, token);

        /// <summary>Downloads url into output, reporting progress in percent, then calls completed with the byte count (0 if cancelled).</summary>
        public static async Task DownloadStream(this HttpClient client, string url, Stream output, Action<double> progress, Func<long, Task> completed, CancellationToken token = default)
        {
            long total = 0;
            try
            {
                // ResponseHeadersRead returns once the headers arrive, so the body is read in
                // chunks rather than buffered whole.
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    // Only cancellation is caught below: an error status or a network or write
                    // failure propagates, and completed is not called.
                    response.EnsureSuccessStatusCode();
                    var length = response.Content.Headers.ContentLength;
                    using (var input = await response.Content.ReadAsStreamAsync())
                    {
                        var buffer = new byte[81920];
                        int read;
                        while ((read = await input.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, read, token);
                            total += read;
                            // Progress needs a positive Content-Length: with 200000 bytes
                            // expected, a full first 81920-byte chunk reports 40.96.
                            if (length > 0) progress?.Invoke(total * 100.0 / length.Value);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Bytes already written stay in output; only the reported count is reset.
                total = 0;
            }
            await completed(total);
        }
    }
}
