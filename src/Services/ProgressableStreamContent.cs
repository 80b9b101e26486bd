/*
 * Wraps another HttpContent so that an upload reports progress. It copies the inner headers; while
 * sending, it reads the inner stream in buffer-sized chunks and calls the progress callback with
 * the running byte count and total before writing each chunk. Disposing it disposes the inner
 * content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace PelteMex.Services
{
    internal class ProgressableStreamContent : HttpContent
    {
        const int defaultBufferSize = 20480;

        HttpContent content;
        int bufferSize;
        Action<long, long> progress;

        public ProgressableStreamContent(HttpContent content, Action<long, long> progress)
            : this(content, defaultBufferSize, progress)
        {

        }

        public ProgressableStreamContent(HttpContent content, int bufferSize, Action<long, long> progress)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            if (bufferSize <= 0)
            {
                throw new ArgumentOutOfRangeException("bufferSize");
            }

            this.content = content;
            this.bufferSize = bufferSize;
            this.progress = progress;

            // Copying the headers keeps the inner content's type and other header values on the
            // request.
            foreach (var h in content.Headers)
            {
                Headers.Add(h.Key, h.Value);
            }
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            var buffer = new Byte[this.bufferSize];
            long size;
            // When the inner length is unknown, size stays 0 and every callback reports a total of
            // 0.
            TryComputeLength(out size);
            var uploaded = 0;

            using (var sinput = await content.ReadAsStreamAsync())
            {
                while (true)
                {
                    var length = await sinput.ReadAsync(buffer, 0, buffer.Length);
                    if (length <= 0) break;

                    uploaded += length;
                    // Example: when each read fills the buffer, 10000 bytes with a 4096-byte
                    // buffer report (4096, 10000), (8192, 10000), then (10000, 10000).
                    progress?.Invoke(uploaded, size);

                    await stream.WriteAsync(buffer, 0, length);
                }
            }
            stream.Flush();
        }

        protected override Boolean TryComputeLength(out long length)
        {
            // Claims a length only when the inner content has one; otherwise length is 0.
            length = content.Headers.ContentLength.GetValueOrDefault();
            return content.Headers.ContentLength.HasValue;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The wrapper owns the inner content, so that content must not also be disposed
                // separately.
                content.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
