using System;

namespace LANNETRA.Model
{
    /// <summary>
    /// One payment order. trade_pay_status uses 0 for paid and 1 for pending, so a newly built
    /// object reads as paid until the field is set.
    /// </summary>
    public class ordersModel
    {
        /// <summary>
        /// 订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 对账单号
        /// </summary>		
        public string transaction_id { get; set; }
        /// <summary>
        /// 内部账户
        /// </summary>		
        public int user_id { get; set; }
        /// <summary>
        /// 金额（精确到分）
        /// </summary>		
        public decimal total_fee { get; set; }
        /// <summary>
        /// 订单创建时间
        /// </summary>		
        public DateTime trade_create_time { get; set; }
        /// <summary>
        /// 订单被关闭或者支付时间
        /// </summary>		
        public DateTime? time_end { get; set; }
        /// <summary>
        /// 0-已支付，1-待支付，2-支付失败，3-已退款
        /// </summary>		
        public int trade_pay_status { get; set; }
        /// <summary>
        /// 生成账单的时间
        /// </summary>		
        public DateTime? bill_last_time { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        public int order_type { get; set; }
        /// <summary>
        /// 产品名
        /// </summary>
        public string product_name { get; set; }
        /// <summary>
        /// 领取人
        /// </summary>
        public string u_name { get; set; }
        /// <summary>
        /// 领取地址
        /// </summary>
        public string product_address { get; set; }
        /// <summary>
        /// 领取电话
        /// </summary>
        public string product_tel { get; set; }
        /// <summary>
        /// 领取描述
        /// </summary>
        public string product_desc { get; set; }
        /// <summary>
        /// The field comment says total_fee is accurate to the fen. Whether it holds yuan or fen is
        /// not fixed by the type, because it is a decimal. time_end and bill_last_time stay null
        /// until the order is closed or billed.
        /// </summary>
        public ordersModel()
        { }
    }
}
