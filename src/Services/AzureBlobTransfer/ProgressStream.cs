/*
 * Wraps a stream, which it owns and disposes, forwarding every member to it while keeping one
 * running byte count for reads and writes together. After each Read or Write it raises
 * ProgressChanged with that count and the inner stream's length. Seeking never resets the count.
 */
namespace PelteMex.Services.AzureBlobTransfer
{
    using System;
    using System.IO;

    /// <summary>
    /// Passes reads and writes through to the wrapped stream and raises ProgressChanged after each
    /// one with the bytes moved so far against the stream's length.
    /// </summary>
    internal class ProgressStream : Stream
    {
        private readonly Stream stream;
        private long bytesTransferred;

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public ProgressStream(Stream stream)
        {
            this.stream = stream;
        }

        public override bool CanRead => stream.CanRead;
        public override bool CanSeek => stream.CanSeek;
        public override bool CanWrite => stream.CanWrite;
        public override long Length => stream.Length;

        public override long Position
        {
            get { return stream.Position; }
            set { stream.Position = value; }
        }

        public override void Flush()
        {
            stream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            stream.SetLength(value);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = stream.Read(buffer, offset, count);
            // The count actually returned is added, so a read at end of stream adds 0 but still
            // raises the event.
            OnProgress(read);
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
            // Write returns nothing, so the requested count is taken as moved.
            OnProgress(count);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                stream.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnProgress(int count)
        {
            bytesTransferred += count;
            // Length is read on every event, so the inner stream must support it; Stream.Length
            // throws NotSupportedException on a stream that doesn't.
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(bytesTransferred, Length));
        }
    }
}
