namespace LANNETRA.Model
{
    /// <summary>
    /// A dictionary entry for an activity place, with the same shape as ActiveType.
    /// </summary>
    public class ActivePlace
    {
        /// <summary>
        /// 活动地点
        /// </summary>
        public int dict_value { get; set; }
        /// <summary>
        /// 活动地点名称
        /// </summary>
        public string dict_desc { get; set; }
        /// <summary>
        /// dict_value defaults to 0 and dict_desc to null.
        /// </summary>
        public ActivePlace()
        { }
    }
}
