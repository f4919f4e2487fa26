using System.Threading;

namespace Mobile.Core.Interfaces
{
    /// <summary>
    /// A file transfer that reports its progress.
    /// </summary>
    public interface IProgessable
    {
        string LocalPath { get; }
        CancellationToken CancellationToken { get; }
        /// <summary>Progress in percent (0..100).</summary>
        void SetProgress(int progress);
    }
}
