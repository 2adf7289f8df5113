/*
 * Backs web API caching, user login tokens and per-user daily activity counters in Redis through
 * one shared instance. That instance has its own connection, opened in the static constructor from
 * the redisaddr setting. Most per-user methods build a field of the form <user_id>:<yyyy-MM-dd>
 * from the local date, then read, overwrite or atomically increment it in a named hash, so each
 * user gets a fresh field each local day. The Universal variants use the same fields but append
 * :<active_id> to the hash name, which keeps each activity's counters apart. Control methods
 * increment and return the new total, while RelCount methods store or read a separate count.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using StackExchange.Redis;
using Newtonsoft.Json;

namespace LANNETRA.Service
{
    public sealed class RedisWebCache
    {
        private static readonly RedisWebCache instance = new RedisWebCache();
        /// <summary>
        /// Redis client
        /// </summary>
        private static readonly ConnectionMultiplexer redis = null;

        static RedisWebCache()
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
        private RedisWebCache()
        {
        }
        /// <summary>
        /// Redis实例
        /// </summary>
        public static RedisWebCache Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 获取接口缓存值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetFromCache(string key)
        {
            IDatabase db = redis.GetDatabase();
            // Returns null when the key is missing or has expired.
            return db.StringGet(key);
        }
        /// <summary>
        /// 保存接口到缓存
        /// </summary>
        /// <param name="key"></param>
        /// <param name="content"></param>
        /// <param name="expiry"></param>
        public void SaveToCache(string key, string content, int expiry)
        {
            IDatabase db = redis.GetDatabase();
            // The value and its expiry in seconds are written in one SET, replacing any earlier
            // value and lifetime.
            db.StringSet(key, content, TimeSpan.FromSeconds(expiry));
        }

        /// <summary>
        /// 添加用户token
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public void AddUserToken(int user_id, string token)
        {
            var expiry = 1200;
            string key = string.Format("user_token:{0}", user_id);
            IDatabase db = redis.GetDatabase();
            // Each user holds one token under user_token:<user_id>. A new token replaces the old
            // one, which then fails VerifyTokenInfo. The 1200-second lifetime is set by a second
            // command.
            db.StringSet(key, token);
            db.KeyExpire(key, TimeSpan.FromSeconds(expiry));
        }
        /// <summary>
        /// 校验TOKEN是否过期
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public bool VerifyTokenInfo(int user_id, string token)
        {
            IDatabase db = redis.GetDatabase();
            var expiry = 1200;
            string key = string.Format("user_token:{0}", user_id);
            var oldValue = db.StringGet(key);
            // A missing or expired key reads as null and fails verification without touching Redis
            // further.
            if (string.IsNullOrEmpty(oldValue))
            {
                return false;
            }
            else
            {
                if(oldValue==token)
                {
                    // A match renews the lifetime to 1200 seconds, so the token stays valid while
                    // it is checked at least once every 20 minutes. A mismatch leaves the expiry
                    // unchanged.
                    db.KeyExpire(key, TimeSpan.FromSeconds(expiry));
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// 分享控制(一次一人，当天只能操作一次)
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public long GetUserShareControl(int user_id, int value)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            // Adds value to the user's field for today and returns the new total. A missing field
            // starts at 0, so with value 1 the first call of the day returns 1 and a second
            // returns 2. No expiry is set on this hash.
            return db.HashIncrement("user_share_control", detail, value);
        }

        public long GetUserSignRelCount(int user_id, int value)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            // Shares hash and field with AddUserSignRelCount. Passing 0 reads the current count as
            // a number (0 if unset), so after AddUserSignRelCount(id, 5) a call with 0 returns 5
            // and a call with 1 returns 6.
            return db.HashIncrement("user_sign_info", detail, value);
        }
        public void AddUserSignRelCount(int user_id, int count)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            // The value is overwritten, not increased. This is unlike
            // AddUserFabulousRelCountUniversal, which increments.
            db.HashSet("user_sign_info", new[] { new HashEntry(detail, count) });
        }
        public string GetUserShareRelCount(int user_id)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            // Returns null when the user has no entry for today.
            return db.HashGet("user_share_info", detail);
        }
        public void AddUserShareRelCount(int user_id, int count)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            // Replaces today's count instead of adding to it.
            db.HashSet("user_share_info", new[] { new HashEntry(detail, count) });
        }

        /// <summary>
        /// 获取当前时间戳
        /// </summary>
        /// <returns></returns>
        public long UnixTimeNow()
        {
            var timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
            return (long)timeSpan.TotalSeconds;
        }


        public string GetWechatJsapiTicket()
        {
            IDatabase db = redis.GetDatabase();
            // Reads the same key as RedisSMSStatusQueue.GetWechatJsapiTicket and returns null when
            // it is missing.
            return db.StringGet("dyh:wechat:jsapi_ticket");
        }


        public long GetUserFabulousControl(int user_id,int value)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            // Same increment-and-return pattern as GetUserShareControl, in the
            // user_Fabulous_control hash.
            return db.HashIncrement("user_Fabulous_control", detail, value);
        }
        public string GetUserFabulousRelCount(int user_id)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            return db.HashGet("user_Fabulous_info", detail);
        }
        public void AddUserFabulousRelCount(int user_id, int count)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            // Overwrites today's count in user_Fabulous_info.
            db.HashSet("user_Fabulous_info", new[] { new HashEntry(detail, count) });
        }


        public void SetUserLimit(int user_id)
        {
            IDatabase db = redis.GetDatabase();
            var expiry = 1;
            // The format yields keys such as family-:42.
            string key = string.Format("{0}:{1}", "family-", user_id);
            db.StringSet(key, 1);
            // With GetUserLimit this forms a one-second marker: within a second of SetUserLimit
            // the getter returns "1", and afterwards it returns null. The set and the expiry are
            // two separate commands.
            db.KeyExpire(key, TimeSpan.FromSeconds(expiry));
        }

        public string GetUserLimit(int user_id)
        {
            IDatabase db = redis.GetDatabase();
            string key = string.Format("{0}:{1}", "family-", user_id);
            var oldValue = db.StringGet(key);
            return oldValue;
        }

        public bool CheckBanIp(string user_ip)
        {
            IDatabase db = redis.GetDatabase();
            var result = db.HashGet("ban_ip", user_ip);
            
            // An IP counts as banned only when its field in ban_ip exists with a non-empty value.
            if (!string.IsNullOrEmpty(result))
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        public long GetFabulousCount(int user_id)
        {
            IDatabase db = redis.GetDatabase();
            string key = string.Format("Fabulous:{0}", DateTime.Now.ToString("yyyy-MM-dd"));
            // Counts calls per user in a daily hash named Fabulous:<yyyy-MM-dd>. Here the date
            // sits in the hash name and the field is the bare user id.
            return db.HashIncrement(key, user_id,1);
        }



        /// <summary>
        /// 分享控制(一次一人，当天只能操作一次)
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public long GetUserShareControlUniversal(int user_id, int value, int active_id)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            // Per-activity form of GetUserShareControl. A different active_id gives an independent
            // total for the same user and day.
            return db.HashIncrement(string.Format("user_share_control:{0}",active_id), detail, value);
        }
        public void AddUserShareRelCountUniversal(int user_id, int count, int active_id)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            // Overwrites the count, like AddUserShareRelCount.
            db.HashSet(string.Format("user_share_info:{0}", active_id), new[] { new HashEntry(detail, count) });
        }
        public string GetUserShareRelCountUniversal(int user_id, int active_id)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            return db.HashGet(string.Format("user_share_info:{0}", active_id), detail);
        }


        public long GetUserFabulousControlUniversal(int user_id, int value, int active_id)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            return db.HashIncrement(string.Format("user_Fabulous_control:{0}", active_id), detail, value);
        }

        public void AddUserFabulousRelCountUniversal(int user_id, int count, int active_id)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            db.HashIncrement(string.Format("user_Fabulous_info:{0}", active_id), detail, count);
        }
        public string GetUserFabulousRelCountUniversal(int user_id, int active_id)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            return db.HashGet(string.Format("user_Fabulous_info:{0}", active_id), detail);
        }
        public void AddFirstUser(int user_id, int active_id)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            // Marks the user for today with value 1. Repeated calls on the same day rewrite the
            // same field.
            db.HashSet(string.Format("first_user_List:{0}", active_id), new[] { new HashEntry(detail, 1) });
        }
        public string GetFirstUser(int user_id, int active_id)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            var value = db.HashGet(string.Format("first_user_List:{0}", active_id), detail);
            if (value.IsNullOrEmpty)
                return null;
            // Returns <user_id>:<yyyy-MM-dd>|1 when today's mark exists and null otherwise, so a
            // mark from an earlier day is not seen.
            return string.Join("|", detail, value);
        }


        public void AddUser(int user_id, int active_id)
        {
            IDatabase db = redis.GetDatabase();
            // Unlike AddFirstUser, the field is the bare user id, so the mark does not change with
            // the day.
            db.HashSet(string.Format("user_list:{0}", active_id), new[] { new HashEntry(user_id, 1) });
        }
        public string GetUser(int user_id, int active_id)
        {
            IDatabase db = redis.GetDatabase();
            var value = db.HashGet(string.Format("user_list:{0}", active_id), user_id);
            if (value.IsNullOrEmpty)
                return null;
            // Returns <user_id>|1 when the mark exists, otherwise null.
            return string.Join("|", user_id, value);
        }
        

        public long AddUserCardControl(int user_id, int value, int active_id)
        {
            IDatabase db = redis.GetDatabase();
            string detail = string.Format("{0}:{1}", user_id, DateTime.Now.ToString("yyyy-MM-dd"));
            // Increment-and-return counter per user and local day in Send_Card_info:<active_id>.
            // The first call of the day with value 1 returns 1.
            return db.HashIncrement(string.Format("Send_Card_info:{0}", active_id), detail, value);
        }
    }
}
