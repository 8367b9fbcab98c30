/*
 * Response metadata: a status flag, optional paging counts and an error record, which the
 * constructor creates so Error starts out non-null.
 */
namespace AbUpdate.Model.Remote.Models
{
    public class ResponseMeta
    {
        public bool Status { get; set; }

        public int? Count { get; set; }

        public int? Page { get; set; }

        public int? PerPage { get; set; }

        public ResponseError Error { get; set; }

        public ResponseMeta()
        {
            Error = new ResponseError();
        }
    }
}
