namespace LANNETRA.Model
{
    /// <summary>
    /// Per-user car activity status. cardstatus holds "1" or "0" as a string, while submitstatus
    /// holds the same kind of flag as an int.
    /// </summary>
    public class bjcar
    {
        /// <summary>
        /// 可参与活动数
        /// </summary>
        public int have_count { get; set; }
        /// <summary>
        /// 有无证件 1有 0无
        /// </summary>
        public string cardstatus { get; set; }
        /// <summary>
        /// 提交状态 1已提交 0未提交
        /// </summary>
        public int submitstatus { get; set; }
        /// <summary>
        /// Nothing is set, so cardstatus starts as null, not "0".
        /// </summary>
        public bjcar()
        { }
    }   
}
