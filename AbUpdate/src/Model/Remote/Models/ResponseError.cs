/*
 * Plain holder for an error code and two message strings.
 */
namespace AbUpdate.Model.Remote.Models
{
    public class ResponseError
    {
        public int Code { get; set; }

        public string Message { get; set; }

        public string CustomerMessage { get; set; }
    }
}
