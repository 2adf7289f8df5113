using System;

namespace LANNETRA.Model
{
    /// <summary>
    /// One feedback entry. phone_mail holds either a phone number or an email in a single string.
    /// </summary>
    public class Opinion
    {
        /// <summary>
        /// 用户ID
        /// </summary>
       public int user_id { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>
       public DateTime? opinion_time { get; set; }
        /// <summary>
        /// 意见
        /// </summary>
       public string memo { get; set; }

        /// <summary>
        /// 联系电话或mail
        /// </summary>
       public string phone_mail { get; set; }
    }
}
