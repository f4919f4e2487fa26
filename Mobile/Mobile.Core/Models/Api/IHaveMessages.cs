namespace Mobile.Core.Models.Api
{
    /// <summary>
    /// An API result that carries a message for the user.
    /// </summary>
    public interface IHaveMessages
    {
        bool IsSuccess { get; }
        string Message { get; }
    }
}
