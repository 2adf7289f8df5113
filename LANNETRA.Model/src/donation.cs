namespace LANNETRA.Model
{
    /// <summary>
    /// One donation to a fund. money is a decimal, but sumMoney is a nullable int, so a total with
    /// fractions cannot be carried in it.
    /// </summary>
    public class donation
    {
        /// <summary>
        /// 捐赠人
        /// </summary>
        public int user_id { get; set; }
        /// <summary>
        /// 基金ID
        /// </summary>
        public int fund_id { get; set; }
        /// <summary>
        /// 捐赠人姓名
        /// </summary>
        public string u_name { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal money { get; set; }
        /// <summary>
        /// 捐赠时间
        /// </summary>
        public string donation_time { get; set; }
        /// <summary>
        /// 是否匿名
        /// </summary>
        public int? anonymity { get; set; }
        /// <summary>
        /// 次数
        /// </summary>
        public int? number { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string headimgurl { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public int? sumMoney { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// donation_time is a string, and anonymity and number may be null.
        /// </summary>
        public donation()
        { }
    }
}
