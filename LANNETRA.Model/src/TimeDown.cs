namespace LANNETRA.Model
{
    /// <summary>
    /// Countdown data. All three times are strings, so whoever builds this object decides the
    /// format, and the client compares them in that same format.
    /// </summary>
    public class TimeDown
    {
        /// <summary>
        /// 活动开始时间
        /// </summary>
        public string active_begin_time { get; set; }
        /// <summary>
        /// 活动结束时间
        /// </summary>
        public string active_end_time { get; set; }
        /// <summary>
        /// 当前时间
        /// </summary>
        public string currentTime { get; set; }
        /// <summary>
        /// Every field starts as null.
        /// </summary>
        public TimeDown()
        { }
    }
}
