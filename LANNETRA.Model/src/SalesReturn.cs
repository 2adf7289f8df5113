namespace LANNETRA.Model
{
    /// <summary>
    /// A return request tied to an order through out_trade_no.
    /// </summary>
    public class SalesReturn
    {
        /// <summary>
        /// The user who submitted the return.
        /// </summary>
        public int user_id { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string product_name { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string out_trade_no { get; set; }
        
        /// <summary>
        /// 描述
        /// </summary>
        public string description { get; set; }
        
        /// <summary>
        /// 图片路径
        /// </summary>
        public string img_path { get; set; }

        /// <summary>
        /// 收件人
        /// </summary>
        public string u_name { get; set; }

        /// <summary>
        /// 联系方式
        /// </summary>
        public string phone { get; set; }
    }
}
