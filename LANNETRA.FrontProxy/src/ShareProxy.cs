/*
 * Forwards share, vote, lottery, activity and order calls to a remote service whose base address
 * is the ShareInterface setting, read through the inherited getConfigItem. Each public method
 * packs its arguments into a string dictionary, posts it to that base address plus a path named
 * after the method, and returns the reply's Message either as text or parsed with Convert.ToInt32.
 * Model objects and lists are sent as a single JSON string field. AddActiveInfo first checks the
 * Redis cache for a user record, and AddUserFabulousRelCountUniversal works on that cache alone,
 * with no HTTP call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using LANNETRA.Model;
using LANNETRA.Service;

namespace LANNETRA.FrontProxy
{
   /// <summary>
   /// The inherited constructor creates the settings reader, so getConfigItem works as soon as an
   /// instance exists. The ShareInterface setting is looked up again on every request.
   /// </summary>
   public class ShareProxy:DBProxy
    {
        /// <summary>
        /// 签到
        /// </summary>
        /// <param name="user_id">用户ID</param>
        /// <param name="active_id">活动ID</param>
        /// <param name="record_type">签到类型 1=手机端轮播活动；2=其他弹出轮播活动；3=门户网站右侧轮播活动</param>
        /// <returns></returns>
        public String Sign(int user_id,int active_id,int record_type)
        {
            // record_type is not checked here; any integer is sent as decimal text, and the remote
            // side decides what it means.
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"user_id", user_id.ToString() },
                {"active_id", active_id.ToString() },
                {"record_type", record_type.ToString() }
            };

            // getConfigItem throws if ShareInterface is missing from appSettings, so in that case
            // no request is made.
            HttpResult signResult = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/Sign", paramlist);

            return signResult.Message;
        }


        /// <summary>
        /// 添加活动对象信息（目标适用对象、集团采购活动对象）
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="ai"></param>
        /// <returns></returns>
        public int AddActiveInfo(int user_id, AddActiveInfo ai)
        {
            // The cache lookup uses both user_id and ai.active_id; user_id serves only this check
            // and is not part of the posted data. ai must not be null, because ai.active_id is
            // read here first.
            string userInfo = RedisWebCache.Instance.GetUser(user_id, ai.active_id);
            if (string.IsNullOrEmpty(userInfo))
            {
                // -1 means no cached user record exists for this user and activity; no request is
                // sent.
                return -1;
            }

            // The whole AddActiveInfo object goes out as one JSON string under the content key, so
            // the remote side must deserialise it with matching property names.
            string str = JsonConvert.SerializeObject(ai);
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                { "content", str }
            };

            // Convert.ToInt32 returns 0 for a null Message and throws FormatException for text
            // that is not an integer, so a non-numeric reply reaches the caller as an exception.
            return Convert.ToInt32(HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/AddActiveInfo", paramlist).Message);
        }


        /// <summary>
        /// 活动投票自身信息(集团采购通用)
        /// </summary>
        /// <param name="active_id"></param>
        /// <returns></returns>
        public String GetEndActiveTimeUniversal(int active_id)
        {
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"active_id", active_id.ToString() }
            };

            // The reply text is returned unparsed; the caller interprets it.
            HttpResult result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/GetEndActiveTimeUniversal", paramlist);

            return result.Message;
        }

        /// <summary>
        /// 获取活动列表（集团采购支持）
        /// </summary>
        /// <param name="active_id"></param>
        /// <returns></returns>
        public String GetActiveList(int active_id, int author_type, int group_com_type)
        {
            // All three integers are forwarded as decimal text with no range check.
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"active_id", active_id.ToString() },
                {"author_type", author_type.ToString() },
                {"group_com_type", group_com_type.ToString() }
            };

            HttpResult signResult = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/GetActiveList", paramlist);

            return signResult.Message;
        }


        /// <summary>
        /// 分享活动判断首次
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="active_id"></param>
        /// <returns></returns>
        public int CheckFirstOneByDay(int user_id,int active_id)
        {
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"user_id", user_id.ToString() },
                {"active_id", active_id.ToString() }
            };

            // The reply must be integer text, parsed under the same rules as AddActiveInfo: 0 on
            // null, an exception on other non-numeric text.
            return Convert.ToInt32(HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/CheckFirstOneByDay", paramlist).Message);
        }

        /// <summary>
        /// 获取产品投票信息
        /// </summary>
        /// <param name="product_no"></param>
        /// <returns></returns>
        public string GetActiveInfo(int product_no,int active_id)
        {
            // product_no and active_id together select which product's vote data is requested.
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"product_no", product_no.ToString() },
                {"active_id", active_id.ToString() }
            };

            HttpResult result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/GetActiveInfo", paramlist);

            return result.Message;
        }


        /// <summary>
        /// 分享活动（集团采购通用）
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="active_id"></param>
        /// <returns></returns>
        public string ShareUniversal(int user_id, int active_id)
        {
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"user_id", user_id.ToString() },
                {"active_id", active_id.ToString() }
            };

            HttpResult result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/ShareUniversal", paramlist);

            return result.Message;
        }

        /// <summary>
        /// 点赞（投票公用）
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="active_id"></param>
        /// <param name="product_no"></param>
        /// <returns></returns>
        public string FabulousUniversal(int user_id, int active_id, int product_no)
        {
            // Nothing is validated locally, so a repeat like is only refused if the remote service
            // refuses it.
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"user_id", user_id.ToString() },//用户id
                {"active_id", active_id.ToString() },//活动id
                {"product_no", product_no.ToString() }//产品编号
            };

            HttpResult result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/FabulousUniversal", paramlist);

            return result.Message;
        }

        /// <summary>
        /// 获取抽奖次数（3+1）
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="active_id"></param>
        /// <returns></returns>
        public int GetLotteryCount(int user_id, int active_id)
        {
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"user_id", user_id.ToString() },//用户id
                {"active_id", active_id.ToString() }//活动id
            };

            // The count is parsed from the reply text: a reply of 4 yields 4, while an empty
            // string throws FormatException.
            return Convert.ToInt32(HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/GetLotteryCount", paramlist).Message);
        }


        /// <summary>
        /// 获取订单流水号
        /// </summary>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public string GetOrdersList(int user_id)
        {
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"user_id", user_id.ToString() }
            };

            // The order list comes back as raw reply text.
            HttpResult result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/GetOrdersList", paramlist);

            return result.Message;
        }


        /// <summary>
        /// 获取订单详情
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <returns></returns>
        public string GetOrderInfo(string out_trade_no)
        {
            // Calling ToString on out_trade_no throws NullReferenceException for a null order
            // number, before any request is made.
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"out_trade_no", out_trade_no.ToString() }
            };

            HttpResult result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/GetOrderInfo", paramlist);

            return result.Message;
        }

        /// <summary>
        /// 生成订单
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public string AddOrders(ordersModel order)
        {
            // The order is serialised with Json.NET defaults under orderStr. UpdateOrders uses the
            // same key, so only the path tells the remote side whether to create or update.
            string str = JsonConvert.SerializeObject(order);
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                { "orderStr", str }
            };

            return HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/AddOrders", paramlist).Message;
        }


        /// <summary>
        /// 订单状态修改
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public string UpdateOrders(ordersModel order)
        {
            // The full order object is posted, not just the changed status, so every property of
            // order is sent.
            string str = JsonConvert.SerializeObject(order);
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                { "orderStr", str }
            };

            return HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/UpdateOrders", paramlist).Message;
        }


        /// <summary>
        /// 员工福利投票
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="active_id"></param>
        /// <param name="product_no"></param>
        /// <returns></returns>
        public string SetWelfareVote(int voteType, int user_id, int active_id, int product_no)
        {
            // voteType chooses between liking and cancelling, per its inline note; its value is
            // not checked here.
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"voteType", Convert.ToString(voteType) },//点赞 or 取消
                {"user_id", Convert.ToString(user_id) },//用户id
                {"active_id", Convert.ToString(active_id) },//活动id
                {"product_no", Convert.ToString(product_no) }//投票编号
            };
            return HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/SetWelfareVote", paramlist).Message;

        }

        /// <summary>
        /// 会省定制退货
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <returns></returns>
        public int ReturnGoods(string out_trade_no, string phone, string u_name)
        {
            // The three strings are posted as given, including null or empty values. Nothing here
            // dereferences them, so unlike GetOrderInfo a null order number does not throw at this
            // point.
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"out_trade_no", out_trade_no },//订单号
                {"phone", phone },//手机号
                {"u_name", u_name }//复函人姓名
            };
            // The remote result is parsed as an integer, with the same null and format behaviour
            // as the other integer-returning calls.
            return Convert.ToInt32(HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/ReturnGoods", paramlist).Message);
        }

        /// <summary>
        /// 获取失效的订单
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public string GetDiscardedOrdersList(DateTime time)
        {
            // Convert.ToString on a DateTime uses the current thread culture's default format, so
            // the text sent depends on the server's culture settings, and the remote side must
            // parse that same format.
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"time", Convert.ToString(time) }
            };
            return HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/GetDiscardedOrdersList", paramlist).Message;
        }

        /// <summary>
        /// 删除失效的订单
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public string DeleteDiscardedOrdersList(List<string> list)
        {
            // The list is sent as one JSON array string under the key str; for example, two order
            // numbers become a single field holding ["a","b"]. A null list serialises as the text
            // null.
            string str = JsonConvert.SerializeObject(list);
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"str", str }
            };
            return HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/DeleteDiscardedOrdersList", paramlist).Message;

        }




        /// <summary>
        /// 获取活动截止时间
        /// </summary>
        /// <param name="active_id"></param>
        /// <returns></returns>
        public string GetActiveEndTime(int active_id)
        {
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"active_id", active_id.ToString() }
            };

            // The end time comes back as raw reply text, not a parsed DateTime.
            HttpResult result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/GetActiveEndTime", paramlist);

            return result.Message;
        }

        /// <summary>
        /// 会省定制预热活动添加或减少投票
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public int AddUserFabulousRelCountUniversal(int user_id, int count,int active_id)
        {
            // No HTTP call is made here; the count change is written straight to the Redis cache
            // for this user and activity.
            try
            {
                RedisWebCache.Instance.AddUserFabulousRelCountUniversal(user_id, count,active_id);
            }
            catch (Exception)
            {
                // Any exception from the cache is swallowed and reported only as -1; its details
                // are not logged.
                return -1;
            }
            // 1 means the cache call returned without throwing.
            return 1;
        }

        /// <summary>
        /// 时间判断100  弹出300
        /// </summary>
        /// <param name="active_id"></param>
        /// <returns></returns>
        public int CheckTPtime(int active_id)
        {
            Dictionary<string, string> paramlist = new Dictionary<string, string>
            {
                {"active_id", active_id.ToString() }
            };

            // Returns whatever integer the remote side sends; this method does not map or check
            // it.
            return Convert.ToInt32(HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("ShareInterface") + "/CheckTPtime", paramlist).Message);
        }
    }
}
