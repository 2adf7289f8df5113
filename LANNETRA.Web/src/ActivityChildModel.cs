/*
 * Plain data holder for one activity record, with snake_case properties for names, type, place,
 * image and text paths, enrolment quotas, and the creation, update, enrolment and activity times.
 * The DateTime and quota properties are nullable so absent values stay null, while active_id,
 * active_type, del_flag and enroll_type default to zero.
 */
using System;
using System.Web;

namespace LANNETRA.Web
{
    public class ActivityChildModel
    {
        public int active_id { set; get; }
        public string active_name { set; get; }
        public string sub_name { set; get; }
        public int active_type { set; get; }
        public DateTime? create_time { set; get; }
        public DateTime? active_begin_time { set; get; }
        public DateTime? active_end_time { set; get; }
        public DateTime? enroll_begin_time { set; get; }
        public DateTime? enroll_end_time { set; get; }
        public int? group_enroll_amt { set; get; }
        public int? personal_enroll_amt { set; get; }
        public DateTime? last_update_time { set; get; }
        public string active_place { set; get; }
        public string unit_id_list { set; get; }
        public int? up_active_id { set; get; }
        public string active_keyword { set; get; }
        public string active_info { set; get; }
        public string img_path { set; get; }
        public int del_flag { set; get; }
        public string active_text_path { set; get; }
        public int enroll_type { set; get; }
        public string dict_desc { set; get; }
        public string actStatus { get; set; }
        public int? day { get; set; }
        public string out_http { set; get; }


    }
}
