/*
 * Handles the WeChat OAuth callback: when code and state are present and state equals the
 * wechat_state cookie, it exchanges the code for a user token through WechatProxy, loads the
 * WeChat profile and looks up the local account by openid through UserProxy. New users get a
 * main-user row and a WeChat row; known users have both refreshed from the profile. On success it
 * sets the ticket_token cookie that LANNETRADefault verifies and redirects there with the query
 * decoded from mypath. Any exception is logged at debug level, and then no cookie is set and no
 * redirect is made.
 */
using LANNETRA.FrontProxy;
using LANNETRA.Model;
using Newtonsoft.Json;
using System;
using System.Web;
using System.Web.UI;


namespace LANNETRA.Web
{
    public partial class OAuth : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HttpResponse myResponse = HttpContext.Current.Response;
            try
            {
                String code = Request.QueryString["code"];
                String state = Request.QueryString["state"];
                // Defaults to empty so Base64Decode gets a string; an empty mypath decodes to
                // empty, the redirect goes to /LANNETRADefault.aspx?, and that page then redirects
                // to ?index=1.
                String mypath = Request.QueryString["mypath"] ?? "";
                // A missing wechat_state cookie gives null through ?. and so fails the comparison.
                if (!String.IsNullOrEmpty(code) && !String.IsNullOrEmpty(state) && state == Request.Cookies["wechat_state"]?.Value)
                {

                    WechatProxy wechat_proxy = new WechatProxy();
                    UserProxy userProxy = new UserProxy();

                    //获取微信用户openid access_token refresh_token
                    WechatUserToken wutoken = wechat_proxy.GetWechatUserToken(code);
                    if (wutoken != null)
                    {
                        //获取微信公众号用户信息
                        WechatUsers wechat_users = wechat_proxy.GetWechatUserInfo_wzg(wutoken.openid, wutoken.access_token);
                        if (wechat_users != null)
                        {
                            //检查数据库中是否已有该微信用户的信息
                            WechatUsers dbWechatInfo = null;
                            string queryResult = userProxy.QueryWechatUsersByOpenid(wechat_users.openid);
                            // An empty reply or "-1" is treated as no stored WeChat user.
                            if (!string.IsNullOrEmpty(queryResult) && !queryResult.Equals("-1"))
                            {
                                dbWechatInfo = JsonConvert.DeserializeObject<WechatUsers>(queryResult);
                            }
                            UserTokenInfo userInfo = null;
                            //数据库中没有该微信用户的用户数据
                            if (dbWechatInfo == null)
                            {
                                //创建用户主表的数据
                                Main_users new_main_user = new Main_users();
                                // The user name is generated from the current time in milliseconds
                                // by GetUser_Name.
                                new_main_user.user_name = GetUser_Name();
                                new_main_user.nickname = String.IsNullOrEmpty(wechat_users.nickname) ? null : wechat_users.nickname;
                                new_main_user.sex = wechat_users.sex;
                                new_main_user.country = String.IsNullOrEmpty(wechat_users.country) ? null : wechat_users.country;
                                new_main_user.province = String.IsNullOrEmpty(wechat_users.province) ? null : wechat_users.province;
                                new_main_user.city = String.IsNullOrEmpty(wechat_users.city) ? null : wechat_users.city;
                                new_main_user.cur_point = 0;
                                new_main_user.headimgurl = String.IsNullOrEmpty(wechat_users.headimgurl) ? null : wechat_users.headimgurl;
                                new_main_user.create_time = DateTime.Now;
                                new_main_user.user_level = 1;
                                // user_id is -1 before the insert; the assigned id comes back from
                                // GetUserIDbyInsert.
                                new_main_user.user_id = -1;
                                //插入主用户表的数据
                                int my_user_id_int = userProxy.GetUserIDbyInsert(new_main_user);
                                // Any id of zero or more counts as a successful insert; otherwise
                                // userInfo stays null, so no cookie is set and no redirect is
                                // made.
                                if (my_user_id_int > -1)
                                {
                                    //主用户表数据插入成功,用获取到的主用户表userid组织微信信息表的数据
                                    wechat_users.user_id = my_user_id_int;
                                    //插入微信用户表的数据
                                    userProxy.AddWechatUser(wechat_users);
                                    userInfo = new UserTokenInfo();
                                    userInfo.user_id = my_user_id_int;


                                }

                            }
                            else
                            {
                                // For a known openid, the stored user_id is reused for the token
                                // and copied onto the fresh profile before the WeChat row is
                                // updated.
                                userInfo = new UserTokenInfo();
                                userInfo.user_id = dbWechatInfo.user_id;
                                //数据库中有该微信用户的数据
                                wechat_users.user_id = dbWechatInfo.user_id;
                                //更新微信数据库中的微信信息
                                userProxy.UpdateWechatInfo(wechat_users);
                                Main_users main_userInfo = null;
                                queryResult = userProxy.QueryMainUsersByUserId(dbWechatInfo.user_id);
                                // If the main-user lookup fails, the error is logged and the token
                                // is still issued; the main-user refresh is skipped.
                                if (!string.IsNullOrEmpty(queryResult) && !queryResult.Equals("-1"))
                                {
                                    main_userInfo = JsonConvert.DeserializeObject<Main_users>(queryResult);
                                }
                                else
                                {
                                    LogHelper.Error("根据userid查询主用户表错误");
                                }

                                //更新主表信息
                                if (main_userInfo != null)
                                {
                                    main_userInfo.nickname = String.IsNullOrEmpty(wechat_users.nickname) ? null : wechat_users.nickname;
                                    main_userInfo.sex = wechat_users.sex;
                                    main_userInfo.country = String.IsNullOrEmpty(wechat_users.country) ? null : wechat_users.country;
                                    main_userInfo.province = String.IsNullOrEmpty(wechat_users.province) ? null : wechat_users.province;
                                    main_userInfo.city = String.IsNullOrEmpty(wechat_users.city) ? null : wechat_users.city;
                                    main_userInfo.headimgurl = String.IsNullOrEmpty(wechat_users.headimgurl) ? null : wechat_users.headimgurl;
                                    userProxy.UpdateMainUsers(main_userInfo);
                                }

                            }
                            if (userInfo != null)
                            {
                                // The token built from userInfo goes into the ticket_token cookie,
                                // which LANNETRADefault.VerifyTokenInfo reads on later requests.
                                string ticketToken = userProxy.BuildNewToken(userInfo);
                                Response.Cookies.Add(new HttpCookie("ticket_token", ticketToken));
                                Response.Redirect("/LANNETRADefault.aspx?" + CommonClass.Base64Decode(mypath));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Debug(ex.Message + "|" + ex.Source + "|" + ex.StackTrace);
                return;
            }


        }

        /// <summary>
        /// Clears buffered output, writes a script that alerts result, and ends the response.
        /// </summary>
        private void MyTestAjaxResponse(HttpResponse myResponse, string result)
        {
            string script = "<script>alert('" + result + "')</script>";
            myResponse.Clear();
            myResponse.Buffer = true;
            myResponse.Write(script);
            myResponse.End();
        }
        /// <summary>
        /// Returns "name_" plus the milliseconds since the Unix epoch taken in local time; e.g. 1.5
        /// s after that origin the tick difference is 15,000,000, and dividing by 10,000 gives
        /// name_1500.
        /// </summary>
        public string GetUser_Name()
        {
            DateTime start = DateTime.Now;
            DateTime origin = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            long timestamp = (start.Ticks - origin.Ticks) / 10000;
            return "name_" + timestamp.ToString();
        }
    }
}
