namespace Mobile.Core.Models.Enums
{
    /// <summary>
    /// State of a file transfer; stored in the database, so values are appended only.
    /// </summary>
    public enum UploadStatus
    {
        NotInitialize,
        Waiting,
        WaitingForNetwork,
        Processing,
        Sending,
        Uploading,
        Sent,
        Done,
        Success,
        Error,
        ErrorDuringSend,
        SendLater,
        CancelRequested,
        Canceled,
        Cancelled,
        Aborted,
        // Queued to be sent now: what the upload loop sends.
        Pending = NotInitialize
    }
}
