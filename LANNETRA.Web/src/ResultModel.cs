/*
 * Holds an integer code and a message string, with no behaviour.
 */
namespace LANNETRA.Web
{
    public class ResultModel
    {
        public int code { get; set; }
        public string message { get; set; }
    }
}
