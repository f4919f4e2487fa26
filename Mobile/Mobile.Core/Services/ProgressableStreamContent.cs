/*
 * Streams the source into the request body in chunks of up to 16 KB, reporting a percentage after
 * each chunk when the length is known, and 100 at the end when it is not. It owns the source and
 * disposes it with itself.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;

namespace Mobile.Core.Services
{
    /// <summary>
    /// Sends a stream and reports the percentage sent to the IProgessable; its cancellation token
    /// stops the upload.
    /// </summary>
    public class ProgressableStreamContent : HttpContent
    {
        private const int BufferSize = 16 * 1024;
        private readonly Stream _content;
        private readonly IProgessable _progress;

        public ProgressableStreamContent(Stream content, IProgessable progress)
        {
            _content = content;
            _progress = progress;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            var buffer = new byte[BufferSize];
            var token = _progress.CancellationToken;
            // Only a seekable source has a length; -1 marks it unknown.
            long total = _content.CanSeek ? _content.Length : -1;
            long sent = 0;
            int read;
            while ((read = await _content.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
            {
                await stream.WriteAsync(buffer, 0, read, token);
                sent += read;
                // Multiplying before dividing keeps precision: 40,960 of 102,400 bytes gives
                // 4,096,000 / 102,400 = 40.
                if (total > 0)
                    _progress.SetProgress((int)(sent * 100 / total));
            }
            // Covers unknown lengths and an empty source, which reported nothing in the loop.
            if (total <= 0)
                _progress.SetProgress(100);
        }

        protected override bool TryComputeLength(out long length)
        {
            length = _content.CanSeek ? _content.Length : -1;
            // A known length lets a Content-Length header be sent.
            return _content.CanSeek;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _content.Dispose();
            base.Dispose(disposing);
        }
    }
}
