namespace LANNETRA.Model
{
    /// <summary>
    /// One row of the donation ranking. rownum is a string, while sumMoney is a non-null int.
    /// </summary>
    public class LoveRanking
    {
        /// <summary>
        /// 排名
        /// </summary>
        public string rownum { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string u_name { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public string headimgurl { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public int sumMoney { get; set; }
        /// <summary>
        /// sumMoney defaults to 0.
        /// </summary>
        public LoveRanking()
        { }
    }
}
