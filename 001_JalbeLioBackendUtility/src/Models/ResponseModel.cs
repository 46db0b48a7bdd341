/*
 * A generic reply envelope: a success flag, a status code, a message, and a typed payload in Data.
 */
namespace JalbeLioBackend.Utility.Models
{
    public class ResponseModel<T>
    {
        public bool IsSuccess { get; set; }
        public int StatusCode { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
