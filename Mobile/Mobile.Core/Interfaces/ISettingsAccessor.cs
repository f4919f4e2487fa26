namespace Mobile.Core.Interfaces
{
    /// <summary>
    /// Persistent key/value settings; a missing key reads as 0 or false.
    /// </summary>
    public interface ISettingsAccessor
    {
        void Add(string key, int value);
        void Add(string key, bool value);
        int ReadInt(string key);
        bool ReadBoolean(string key);
    }
}
