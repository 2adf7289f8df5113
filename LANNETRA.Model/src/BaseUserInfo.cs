namespace LANNETRA.Model
{
    /// <summary>
    /// The public profile fields shown for a team member.
    /// </summary>
    public class BaseUserInfo
    {
        /// <summary>
        /// 头像路径
        /// </summary>
        public string headimgurl { get; set; }
        /// <summary>
        /// 个人姓名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 个人电话
        /// </summary>
        public string phone { get; set; }
        /// <summary>
        /// Every field starts as null.
        /// </summary>
        public BaseUserInfo()
        { }
    }
}
