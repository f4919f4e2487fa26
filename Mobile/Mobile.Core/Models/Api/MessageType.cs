namespace Mobile.Core.Models.Api
{
    /// <summary>
    /// Kind of a message shown to the user. The seven first values are distinct; the others are
    /// other names for them.
    /// </summary>
    public enum MessageType
    {
        None = 0,
        Information,
        Success,
        Warning,
        Danger,
        WorkInProgress,
        PushNotification,

        Info = Information,
        Warn = Warning,
        Load = Warning,
        Waiting = Warning,
        Error = Danger,
        TopError = Danger,
        BottomError = Danger,
        Pending = WorkInProgress
    }
}
