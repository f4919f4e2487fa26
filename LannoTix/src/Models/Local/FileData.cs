/*
 * Wraps a file name, a path and a delegate that opens the file's content stream, with an optional
 * callback run on disposal. GetStream and DataArray call the delegate on each use, so the content
 * is reread rather than cached. After disposal or finalization, every name, path and stream access
 * throws ObjectDisposedException.
 */
using System;
using System.IO;

namespace LannoTix.Models.Local
{
    public class FileData : IDisposable
    {
        public FileData()
        {
        }

        /// <summary>
        /// The dispose callback is optional; when null, disposal only marks the object as disposed.
        /// </summary>
        public FileData(string filePath, string fileName, Func<Stream> streamGetter, Action<bool> dispose = null)
        {
            _filePath = filePath;
            _fileName = fileName;
            this._dispose = dispose;
            this._streamGetter = streamGetter;
        }

        /// <summary>
        /// Reads the whole stream into an array sized from stream.Length, so the stream must report
        /// its length. The stream is disposed once the read finishes.
        /// </summary>
        public byte[] DataArray
        {
            get
            {
                using (var stream = GetStream())
                {
                    var data = new byte[stream.Length];
                    var offset = 0;
                    int read;
                    // Read may return fewer bytes than asked, so the loop advances the offset
                    // until the array is full. If the stream ends early, the remaining bytes stay
                    // zero.
                    while (offset < data.Length && (read = stream.Read(data, offset, data.Length - offset)) > 0)
                        offset += read;
                    return data;
                }
            }
        }

        private string _fileName;

        public string FileName
        {
            get
            {
                return _isDisposed ? throw new ObjectDisposedException(null) : _fileName;
            }
            set
            {
                if (_isDisposed)
                    throw new ObjectDisposedException(null);
                _fileName = value;
            }
        }

        private string _filePath;

        public string FilePath
        {
            get
            {
                return _isDisposed
                    ? throw new ObjectDisposedException(null)
                    : _filePath;
            }
            set
            {
                if (_isDisposed)
                    throw new ObjectDisposedException(null);
                _filePath = value;
            }
        }

        public Stream GetStream()
        {
            // A fresh stream comes from the delegate on each call, and the caller owns it and must
            // dispose it.
            return _isDisposed ? throw new ObjectDisposedException(null) : _streamGetter();
        }

        #region IDisposable Support

        private bool _isDisposed;
        private readonly Action<bool> _dispose;
        private readonly Func<Stream> _streamGetter;

        #endregion

        /// <summary>
        /// Dispose the specified disposing.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Later calls return at once, so the callback runs at most once even if Dispose is
            // called repeatedly.
            if (_isDisposed)
                return;
            _isDisposed = true;
            // The callback receives true when called through Dispose() and false when called from
            // the finalizer.
            _dispose?.Invoke(disposing);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="FileData"/> class.
        /// </summary>
        ~FileData()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Once disposed, the finalizer is skipped because the callback has already run.
            GC.SuppressFinalize(this);
        }
    }
}
