// Stand-in for the Java types of Mono.Android that the Android code names.
using System;

namespace Java.Lang
{
    /// <summary>Base of the Java-side objects; on the host there is no Java peer to release.</summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class SecurityException : Exception
    {
        public SecurityException(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    /// <summary>MainActivity imports this namespace; nothing of it is called.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Java.Util.Concurrent
{
    public enum TimeUnit
    {
        Minutes
    }
}
