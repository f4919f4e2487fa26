/*
 * API error payload holding only the server's message text.
 */
namespace Mobile.Core.Models.Api
{
    public class ErrorModel
    {
        public string Message { get; set; }
    }
}
