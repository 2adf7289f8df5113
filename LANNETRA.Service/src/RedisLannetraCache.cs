/*
 * Keeps a process-wide singleton over one Redis connection for carousel pictures, user heartbeats
 * and daily prize counters. The static constructor connects once using the redisaddr app setting
 * with a 5000 ms synchronous timeout. If that fails, the error is logged and rethrown, so the type
 * cannot be used afterwards. Every method gets the database from the shared connection and issues
 * blocking commands.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace LANNETRA.Service
{
    public sealed class RedisLannetraCache
    {
        private static readonly RedisLannetraCache instance = new RedisLannetraCache();
        /// <summary>
        /// Redis client
        /// </summary>
        private static readonly ConnectionMultiplexer redis = null;

        /// <summary>
        /// Static field initializers run in textual order before this body, so the redis = null
        /// initializer cannot overwrite the connection made here.
        /// </summary>
        static RedisLannetraCache()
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
        private RedisLannetraCache()
        {
        }
        /// <summary>
        /// Redis实例
        /// </summary>
        public static RedisLannetraCache Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 获取轮播图
        /// </summary>
        /// <returns></returns>
        public string GetRollPicture()
        {
            IDatabase db = redis.GetDatabase();
            //获取rollPictures键对应的hash记录
            var keys = db.HashKeys("rollPictures").OrderBy(x => x).ToList();
            List<string> list = new List<string>();
            // Returns null when the hash is missing or has no fields. Otherwise each value is read
            // with its own HashGet in the sorted field order, and the list is serialized as a JSON
            // array of strings.
            if (keys.Count() ==0)
            {
                return null;
            }
            else
            {
                // A field removed between HashKeys and HashGet converts to a null string and
                // appears as null in the JSON.
                foreach (var key in keys)
                {
                    //获取哈希类型的元素
                    var value = db.HashGet("rollPictures", key);
                    list.Add(value);
                }
            }
            return JsonConvert.SerializeObject(list);
        }
        /// <summary>
        /// 记录用户心跳记录
        /// </summary>
        /// <param name="key"></param>
        public void AddHeartBitUser(int key)
        {
            IDatabase db = redis.GetDatabase();
            // Overwrites the user's field with the current Unix time in seconds, so the hash keeps
            // only the latest heartbeat per user.
            db.HashSet("HeartUserList", new[] { new HashEntry(key, UnixTimeNow()) });
        }
        /// <summary>
        /// 获取当前时间戳
        /// </summary>
        /// <returns></returns>
        public static long UnixTimeNow()
        {
            var timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
            return (long)timeSpan.TotalSeconds;
        }

        /// <summary>
        /// 转盘抽奖
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetLottery(string key)
        {
            IDatabase db = redis.GetDatabase();
            string date = DateTime.Now.ToString("yyyy-MM-dd");
            string value = "Prize_" + date;
            // HashIncrement by -1 atomically takes one from today's field for this key and returns
            // the new count. A missing field starts at 0, so the call returns -1. The day comes
            // from local time, so a new hash is used after local midnight.
            return Convert.ToInt32(db.HashIncrement(value, key, -1));
        }

        /// <summary>
        /// 加名额
        /// </summary>
        /// <param name="key"></param>
        public void ADDLottery(string key)
        {
            IDatabase db = redis.GetDatabase();
            string date = DateTime.Now.ToString("yyyy-MM-dd");
            string value = "Prize_" + date;
            // Adds one back to the same day's field that GetLottery decrements.
            db.HashIncrement(value, key, +1);
        }
    }
}
