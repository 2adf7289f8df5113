namespace LANNETRA.Model
{
    /// <summary>
    /// Minimal reply with a status code and a message. The code values are not fixed here.
    /// </summary>
    public class Show
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// 提示
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// code starts at 0 and message starts as null.
        /// </summary>
        public Show()
        { }
    }
}
