namespace LANNETRA.Model
{
    /// <summary>
    /// A dictionary entry for an activity type, pairing a value with its display text.
    /// </summary>
    public class ActiveType
    {
        /// <summary>
        /// 活动类型
        /// </summary>
        public int dict_value { get; set; }
        /// <summary>
        /// 活动类型名称
        /// </summary>
        public string dict_desc { get; set; }
        /// <summary>
        /// dict_value defaults to 0.
        /// </summary>
        public ActiveType()
        { }
    }
}
