namespace Mobile.Core.Models.Api
{
    /// <summary>
    /// An API result: the outcome, its message and the data (JSON keys IsSuccess, Message, Model).
    /// </summary>
    public class SuccessModel<T> : IHaveMessages
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public T Model { get; set; }
    }
}
