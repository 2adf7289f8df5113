/*
 * Holds the Redis state behind SMS verification: per-IP lookup results, short-lived phone and IP
 * throttling keys, daily statistics counters, and each phone's pending code with its failure
 * count. It opens its own connection in the static constructor from the redisaddr setting and
 * exposes one shared instance. Throttling uses plain string keys named by the raw phone or IP with
 * a 60-second expiry. Statistics go into hashes whose names end in the local date as yyyyMMdd. A
 * phone's entry in smsList and its counter in smsFailList are written separately and removed
 * together by DelSms.
 */
using System;
using System.Configuration;
using System.Linq;
using Newtonsoft.Json;
using StackExchange.Redis;
using System.Collections.Generic;

namespace LANNETRA.Service
{
    public sealed class RedisSMSStatusQueue
    {
        private static readonly RedisSMSStatusQueue instance = new RedisSMSStatusQueue();
        /// <summary>
        /// Redis client
        /// </summary>
        private static readonly ConnectionMultiplexer redis = null;

        static RedisSMSStatusQueue()
        {
            try
            {
                // 初始化Redis客户端
                redis = ConnectionMultiplexer.Connect(ConfigurationManager.AppSettings["redisaddr"] + ",syncTimeout=5000");
            }
            catch (Exception ex)
            {
                LogHelper.Error("redis：" + ex.Message + ex.StackTrace);
                throw;
            }
        }
        /// <summary>
        /// 私有构造方法
        /// </summary>
        private RedisSMSStatusQueue()
        {
        }
        /// <summary>
        /// Redis实例
        /// </summary>
        public static RedisSMSStatusQueue Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 获取ip对应北京区域信息
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="bj_flag"></param>
        /// <returns></returns>
        public string GetSmsIpInfo(string ip, bool bj_flag)
        {
            IDatabase db = redis.GetDatabase();
            // The flag selects between two separate hashes, so one IP can hold an entry in each.
            // An empty stored value is treated like a missing one and returns null.
            if (bj_flag)
            {
                var value = db.HashGet("sms_ip_info_beijing", ip);
                if (value.IsNullOrEmpty)
                    return null;
                return value;
            }
            else
            {
                var value = db.HashGet("sms_ip_info_other", ip);
                if (value.IsNullOrEmpty)
                    return null;
                return value;
            }
        }

        /// <summary>
        /// 设置ip对应的北京区域信息
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="ip_content"></param>
        /// <param name="bj_flag"></param>
        /// <returns></returns>
        public void SetSmsIpInfo(string ip, string ip_content, bool bj_flag)
        {
            IDatabase db = redis.GetDatabase();
            if (bj_flag)
            {

                db.HashSet("sms_ip_info_beijing", ip, ip_content);
            }
            else
            {

                db.HashSet("sms_ip_info_other", ip, ip_content);
            }
        }

        /// <summary>
        /// 获取手机缓存信息
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        public string GetPhoneInfo(string phone)
        {
            IDatabase db = redis.GetDatabase();
            var value = db.StringGet(phone);
            if (value.IsNullOrEmpty)
                return null;
            return value;
        }

        /// <summary>
        /// 设置手机缓存
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="ip"></param>
        public void SetPhoneInfo(string phone, string ip)
        {
            IDatabase db = redis.GetDatabase();
            db.StringSet(phone, ip);
            // Each call resets the expiry to 60 seconds, so the key lives 60 seconds after the
            // most recent set. The value and the expiry are written with two separate commands.
            db.KeyExpire(phone, TimeSpan.FromSeconds(60));
        }

        /// <summary>
        /// 按天统计ip和phone数量
        /// </summary>
        /// <param name="ip"></param>
        public void SetDateIpPhoneInfo(string ip, string phone)
        {
            // ip plus 1 phone plus 1
            IDatabase db = redis.GetDatabase();
            // Counts per local day. ip:<ip> counts all calls from that address, and
            // phone:<ip>:<phone> counts one phone from that address. The same phone seen from two
            // IPs therefore gets two fields.
            string now_data = "sms_info_" + DateTime.Now.ToString("yyyyMMdd");

            db.HashIncrement(now_data, string.Format("ip:{0}", ip), 1);
            db.HashIncrement(now_data, string.Format("phone:{0}:{1}", ip, phone), 1);
        }
        /// <summary>
        /// 按天统计拦截信息
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="phone"></param>
        public void SetDenyDateIpPhoneInfo(string ip, string phone)
        {
            // ip plus 1 phone plus 1
            IDatabase db = redis.GetDatabase();
            // Same two counters as SetDateIpPhoneInfo, kept in the separate sms_deny_info_ daily
            // hash.
            string now_data = "sms_deny_info_" + DateTime.Now.ToString("yyyyMMdd");

            db.HashIncrement(now_data, string.Format("ip:{0}", ip), 1);
            db.HashIncrement(now_data, string.Format("phone:{0}:{1}", ip, phone), 1);
        }
        /// <summary>
        /// 按天统计超量信息
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="phone"></param>
        public void SetOverCountDateIpPhoneInfo(string ip, string phone)
        {
            // ip plus 1 phone plus 1
            IDatabase db = redis.GetDatabase();
            // Same two counters, kept in the sms_over_count_info_ daily hash.
            string now_data = "sms_over_count_info_" + DateTime.Now.ToString("yyyyMMdd");

            db.HashIncrement(now_data, string.Format("ip:{0}", ip), 1);
            db.HashIncrement(now_data, string.Format("phone:{0}:{1}", ip, phone), 1);
        }
        /// <summary>
        /// 按天统计发送成功信息
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="phone"></param>
        public void SetSuccessDateIpPhoneInfo(string ip, string phone)
        {
            // ip plus 1 phone plus 1
            IDatabase db = redis.GetDatabase();
            // Same two counters, kept in the sms_success_info_ daily hash.
            string now_data = "sms_success_info_" + DateTime.Now.ToString("yyyyMMdd");

            db.HashIncrement(now_data, string.Format("ip:{0}", ip), 1);
            db.HashIncrement(now_data, string.Format("phone:{0}:{1}", ip, phone), 1);
        }

        /// <summary>
        /// 按天统计验证码错误信息
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="phone"></param>
        public void SetYzmFailDateIpPhoneInfo(string ip, string phone,string message)
        {
            // ip plus 1 phone plus 1
            IDatabase db = redis.GetDatabase();
            string now_data = "sms_yzm_fail_info_" + DateTime.Now.ToString("yyyyMMdd");

            db.HashIncrement(now_data, string.Format("ip:{0}", ip), 1);
            // The returned per-phone count doubles as a sequence number for the message log below.
            // For example, the third failure today for that ip and phone stores its message under
            // phone:<ip>:<phone>:3, so earlier messages are kept.
            var sms_yzm_fail_count = db.HashIncrement(now_data, string.Format("phone:{0}:{1}", ip, phone), 1);

            //验证码错误记录
            string now_message_data = "sms_yzm_fail_message_" + DateTime.Now.ToString("yyyyMMdd");
            db.HashSet(now_message_data, string.Format("phone:{0}:{1}:{2}", ip, phone, sms_yzm_fail_count), message);
        }

        /// <summary>
        /// 计数
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public long GetIpCount(string ip)
        {
            IDatabase db = redis.GetDatabase();
            // Increments a string key named by the raw IP and returns the new total. A missing key
            // starts at 0, so the first call returns 1. No expiry is set here; UpdateIpExpire
            // supplies it.
            var result = db.StringIncrement(ip, 1);
            return result;
        }

        /// <summary>
        /// 更新ip过期时间
        /// </summary>
        /// <param name="ip"></param>
        public void UpdateIpExpire(string ip)
        {
            IDatabase db = redis.GetDatabase();
            // Resets the IP counter's lifetime to 60 seconds from now. If called after every
            // GetIpCount, the window slides instead of running from the first request.
            db.KeyExpire(ip, TimeSpan.FromSeconds(60));
        }

        /// <summary>
        /// 保存状态值
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="yzm"></param>
        /// <param name="status"></param>
        /// <param name="count"></param>
        public void AddSMSStatus(string phone, string yzm, int status, int count)
        {
            IDatabase db = redis.GetDatabase();
            // Stores yzm|status|count|unixSeconds, for example 1234|0|1|<seconds>, and replaces
            // any earlier entry for the phone.
            string value = string.Join("|", yzm, status, count, UnixTimeNow());
            db.HashSet("smsList", new[] { new HashEntry(phone, value) });
        }

        /// <summary>
        /// 获取指定状态值
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        public string GetSms(string phone)
        {
            IDatabase db = redis.GetDatabase();
            var value = db.HashGet("smsList", phone);
            if (value.IsNullOrEmpty)
                return null;
            // Prefixes the phone to the stored value, giving phone|yzm|status|count|time, the same
            // shape GetAllSmsList returns for each entry.
            return string.Join("|", phone, value);
        }

        /// <summary>
        /// 获取所有状态值
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllSmsList()
        {
            IDatabase db = redis.GetDatabase();
            //获取smsList键对应的hash记录
            var smses = db.HashGetAll("smsList");
            // Builds one string per field, in the order Redis returns them. A missing or empty
            // hash gives an empty list.
            var list = smses.Select(x => string.Join("|", x.Name, x.Value)).ToList();
            return list;
        }

        /// <summary>
        /// 删除状态值
        /// </summary>
        /// <param name="phone"></param>
        public void DelSms(string phone)
        {
            IDatabase db = redis.GetDatabase();
            db.HashDelete("smsList", phone);
            // Also removes the failure counter, so the next AddSmsFailCount for this phone starts
            // again at 1.
            db.HashDelete("smsFailList", phone);
        }

        /// <summary>
        /// 验证码错误次数加1，返回错误次数（DelSms时清零）
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        public long AddSmsFailCount(string phone)
        {
            IDatabase db = redis.GetDatabase();
            // Atomic increment. The first failure for a new phone, or after DelSms, returns 1.
            return db.HashIncrement("smsFailList", phone, 1);
        }

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC, truncated toward zero.
        /// </summary>
        public long UnixTimeNow()
        {
            var timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
            return (long)timeSpan.TotalSeconds;
        }


        public string GetWechatJsapiTicket()
        {
            IDatabase db = redis.GetDatabase();
            // Returns null when the key is missing. This class only reads the value and never
            // writes it.
            return db.StringGet("dyh:wechat:jsapi_ticket");
        }


    }
}
