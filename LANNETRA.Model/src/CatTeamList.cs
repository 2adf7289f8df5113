using System;

namespace LANNETRA.Model
{
    /// <summary>
    /// A summary of a crew entry joined with its activity. It holds only the leader's and the three
    /// people's names and phone numbers from Car_team.
    /// </summary>
    public class CatTeamList
    {
        /// <summary>
        /// 活动名称
        /// </summary>
        public string active_name { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime active_begin_time { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime active_end_time { get; set; }
        /// <summary>
        /// 活动图片路径
        /// </summary>
        public string img_path { get; set; }
        /// <summary>
        /// 姓名1
        /// </summary>
        public string name1 { get; set; }
        /// <summary>
        /// 手机号1
        /// </summary>
        public string mobile1 { get; set; }
        /// <summary>
        /// 姓名2
        /// </summary>
        public string name2 { get; set; }
        /// <summary>
        /// 手机号2
        /// </summary>
        public string mobile2 { get; set; }
        /// <summary>
        /// 领队姓名
        /// </summary>
        public string user_name { get; set; }
        /// <summary>
        /// 领队手机号
        /// </summary>
        public string telephone { get; set; }
        /// <summary>
        /// 姓名3
        /// </summary>
        public string name3 { get; set; }
        
        /// <summary>
        /// 手机号3
        /// </summary>
        public string mobile3 { get; set; }
        /// <summary>
        /// The activity times are non-null and read as DateTime.MinValue when unset.
        /// </summary>
        public CatTeamList()
        { }
    }
}
