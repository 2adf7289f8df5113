using System;
using System.Collections.Generic;
using LANNETRA.Service;
using LANNETRA.Model;
using Newtonsoft.Json;

namespace LANNETRA.FrontProxy
{
    /// <summary>
    /// UserProxy fronts user operations: the token methods pair VerifyService with RedisWebCache,
    /// and the rest post form fields to a path under the "Interface" config item and hand back the
    /// reply's Result.Message, either raw or converted to int.
    /// </summary>
    public class UserProxy : DBProxy
    {
        #region  主要方法
        /// <summary>
        /// The token is returned even when storing it in Redis fails, because that exception is
        /// only logged. Such a token will then fail VerifyTokenInfo, which also requires
        /// RedisWebCache to accept it.
        /// </summary>
        public string BuildNewToken(UserTokenInfo user_token_info)
        {
            //构造tokenInfo
            string token = new VerifyService().BuildNewToken(user_token_info);
            // A null or empty token skips the cache and is returned unchanged to the caller.
            if (!String.IsNullOrEmpty(token))
            {
                try
                {


                    RedisWebCache.Instance.AddUserToken(user_token_info.user_id, token);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("redis:add_user_token" + "\n" + ex.ToString());
                }
            }
            return token;
        }

        /// <summary>
        /// Checking takes two stages: VerifyService must turn the token into user info, then
        /// RedisWebCache must accept the pair of that user_id and the token. Null is returned if
        /// either stage rejects it.
        /// </summary>
        public UserTokenInfo VerifyTokenInfo(string token)
        {
            UserTokenInfo user_info = new VerifyService().VerifyTokenInfo(token);
            if (user_info == null)
            {
                return user_info;
            }
            try
            {
                if (RedisWebCache.Instance.VerifyTokenInfo(user_info.user_id, token))
                {
                    return user_info;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // A Redis failure counts as a rejection, so an outage makes every token check
                // return null rather than letting tokens through unchecked.
                LogHelper.Error("redis:verify_token_info\n" + ex.ToString());
                return null;
            }

        }



        /// <summary>
        /// A reply message of "0" means no match, and the method returns null. Any other message is
        /// parsed as the user id, so "125" yields a UserTokenInfo with user_id 125. A non-numeric
        /// message makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public UserTokenInfo FindWechatUserID(string openid)
        {
            UserTokenInfo user_info = null;
            // The service reads the lookup key from the form field "openid".
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"openid", openid }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/FindWechatUserID", paramInfo, 6000000, null, "utf-8",null,"err_no","err_msg");
            if (Result.Message != "0")
            {
                user_info = new UserTokenInfo();
                user_info.user_id = Convert.ToInt32(Result.Message);
            }
            return user_info;
        }

        /// <summary>
        /// The whole WechatUsers object goes as JSON in one form field, "wechatUserStr", and the
        /// reply message is converted to int. A non-numeric reply throws rather than returning a
        /// default.
        /// </summary>
        public int AddWechatUser(WechatUsers wechat_user)
        {
            string wechatUserStr = JsonConvert.SerializeObject(wechat_user);

            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"wechatUserStr", wechatUserStr }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/AddWechatUser", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Convert.ToInt32(Result.Message);
        }

        /// <summary>
        /// The request has the same shape as AddWechatUser and differs only in the endpoint path.
        /// </summary>
        public int UpdateWechatInfo(WechatUsers wechat_user)
        {
            string wechatUserStr = JsonConvert.SerializeObject(wechat_user);

            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"wechatUserStr", wechatUserStr }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/UpdateWechatInfo", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Convert.ToInt32(Result.Message);
        }

        /// <summary>
        /// The openid argument must not be null, because calling ToString on it would throw
        /// NullReferenceException before any request is sent.
        /// </summary>
        public string QueryWechatUsersByOpenid(string openid)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"openid", openid.ToString() }
           };
            // The raw reply string is returned unparsed, so decoding it is left to the caller.
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/QueryWechatUsersByOpenid", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");

            return Result.Message;
        }

        /// <summary>
        /// The user id goes as its decimal string under the key "userid". Note that
        /// QueryMainUsersByUserId uses the key "userId" for the same kind of value.
        /// </summary>
        public string QueryWechatUsersByUserID(int userid)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"userid", userid.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/QueryWechatUsersByUserID", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");

            return Result.Message;
        }

        /// <summary>
        /// The phone argument must not be null, for the same reason as openid above.
        /// </summary>
        public string QueryMainUsersByPhone(string phone)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"phone", phone.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/QueryMainUsersByPhone", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");

            return Result.Message;
        }

        public string QueryMainUsersByUserId(int userId)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"userId", userId.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/QueryMainUsersByUserId", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");

            return Result.Message;
        }


        /// <summary>
        /// The Main_users object is serialized to JSON under "mainUserStr", and the int returned is
        /// the converted reply message.
        /// </summary>
        public int UpdateMainUsers(Main_users mainuser)
        {
            string mainUserStr = JsonConvert.SerializeObject(mainuser);

            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"mainUserStr", mainUserStr }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/UpdateMainUsers", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Convert.ToInt32(Result.Message);
        }



        /// <summary>
        /// The request has the same shape as UpdateMainUsers, so a Main_users object goes as JSON
        /// under "mainUserStr". The caller gets back whatever integer the endpoint replies with.
        /// </summary>
        public int GetUserIDbyInsert(Main_users mainuser)
        {
            string mainUserStr = JsonConvert.SerializeObject(mainuser);

            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"mainUserStr", mainUserStr }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetUserIDbyInsert", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Convert.ToInt32(Result.Message);
        }


        /// <summary>
        /// Returns 1 once the heartbeat is recorded in RedisLannetraCache and -1 on any exception.
        /// The exception is swallowed without being logged.
        /// </summary>
        public int HeatBit(int user_id)
        {
            try
            {
                
                RedisLannetraCache.Instance.AddHeartBitUser (user_id);
            }
            catch(Exception)
            {
                return -1;
            }
            return 1;
            
        }
        #endregion
    }
}
