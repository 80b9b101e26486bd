/*
 * Copies an HTTP request so it can be sent again. Method, URI, version, properties and headers are
 * carried over, and the body is read fully into memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PelteMex.Services
{
    public static class HttpExtensions
    {
        public static async Task<HttpRequestMessage> CloneAsync(this HttpRequestMessage request)
        {
            // the following is not a very reliable way to clone the http request message.

            var clone = new HttpRequestMessage(request.Method, request.RequestUri)
            {
                Content = await CloneAsync(request.Content).ConfigureAwait(false),
                Version = request.Version
            };

            foreach (KeyValuePair<string, object> prop in request.Properties)
                clone.Properties.Add(prop);

            // Request headers use TryAddWithoutValidation, so a header the clone rejects is
            // dropped without throwing.
            foreach (KeyValuePair<string, IEnumerable<string>> header in request.Headers)
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);

            return clone;
        }

        public static async Task<HttpContent> CloneAsync(this HttpContent content)
        {
            if (content == null)
                return null;

            var ms = new MemoryStream();
            // The whole body is buffered in a MemoryStream. Position is reset to 0 so the new
            // StreamContent reads it from the start.
            await content.CopyToAsync(ms).ConfigureAwait(false);
            ms.Position = 0;

            var clone = new StreamContent(ms);
            // Content headers are re-added with Add, which validates them.
            foreach (KeyValuePair<string, IEnumerable<string>> header in content.Headers)
                clone.Headers.Add(header.Key, header.Value);

            return clone;
        }
    }
}
