/*
 * Reply envelope that _Post parses: with status 0, the data is in msg, or in encryptmsg when
 * encrypt is set.
 */
namespace com.SoltaTra.Model
{
    public class QueryResult<T>
    {
        public QueryResult()
        {
        }

        public int status { get; set; }
        public string error { get; set; }
        public bool encrypt { get; set; }
        public string encryptmsg { get; set; }
        public T msg { get; set;}
    }
}
