/*
 * Copies 100,000 bytes through ProgressableStreamContent into a memory stream. The test then
 * checks that the bytes arrive unchanged and that the last progress reported to the IProgessable
 * is 100.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;
using Xunit;

namespace LannoTix.Tests.Mobile
{
    public class ProgressableStreamContentTests
    {
        private class Upload : IProgessable
        {
            public string LocalPath => "scan.pdf";
            public CancellationToken CancellationToken => CancellationToken.None;
            /// <summary>
            /// Keeps only the latest value reported, which is the one the test checks.
            /// </summary>
            public int LastProgress { get; private set; }
            public void SetProgress(int progress) => LastProgress = progress;
        }

        [Fact]
        public async Task SendsTheWholeStreamAndReportsCompletion()
        {
            var data = new byte[100_000];
            // A non-zero last byte shows that the final chunk is copied, not just that the length
            // matches.
            data[99_999] = 7;
            var upload = new Upload();
            var sent = new MemoryStream();

            await new ProgressableStreamContent(new MemoryStream(data), upload).CopyToAsync(sent);

            Assert.Equal(data, sent.ToArray());
            Assert.Equal(100, upload.LastProgress);
        }
    }
}
