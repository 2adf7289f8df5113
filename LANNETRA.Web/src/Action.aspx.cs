/*
 * Serves the AJAX calls of one ASP.NET page. Page_Load first works out who the caller is: a user
 * id from the testUserID setting, or the ticket_token cookie checked by UserProxy. Without either,
 * it redirects to WeChat sign-in, with the current query string Base64-encoded as the way back. It
 * then compares the posted Action field against a fixed chain of names and runs the one matching
 * branch, which reads form fields, calls SmsProxy, UserProxy, SportsProxy, ShareProxy or
 * WechatProxy, and writes a text or JSON reply through AjaxResponse. Helpers in the NetHelper
 * region turn stored image paths into public URLs before lists are serialized. Donation and
 * purchase branches store an order before building WeChat Pay JSAPI parameters, and enrollment
 * branches move earlier uploads into per-activity folders.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Timers;
using System.IO;
using System.Net;
using System.Text;
using System.Drawing;
using LANNETRA.FrontProxy;
using LANNETRA.Model;
using WxPayAPI;
using Newtonsoft.Json;
using System.Configuration;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace LANNETRA.Web
{
    public partial class Action : System.Web.UI.Page
    {
        #region 参数赋值
        /// <summary>
        /// These static fields are read once from appSettings when the class is first used and are
        /// shared by every request. imgServiceForIntranet is used only as the base for fetching
        /// article HTML in QueryHtmlDesc. imgServiceForPublic either replaces the /uploadfile
        /// prefix or is put in front of stored image paths in replies. Both are joined to other
        /// text as raw strings, so their trailing slashes decide the exact URLs produced.
        /// </summary>
        public static string imgServiceForIntranet = ConfigurationManager.AppSettings["imgServiceForIntranet"];
        public static string imgServiceForPublic = ConfigurationManager.AppSettings["imgServiceForPublic"];
        /// <summary>
        /// Number and Chance stay strings here and are converted with Convert.ToInt32 on each
        /// awardRotate call. A missing setting therefore reaches LuckDraw as 0, and a non-numeric
        /// one fails only inside that branch, not when the class loads.
        /// </summary>
        public static string Number = ConfigurationManager.AppSettings["Number"];//每天发送免费抽奖码上限
        public static string Chance = ConfigurationManager.AppSettings["Chance"];//用户一天中参与抽奖次数
        /// <summary>
        /// product1 and product2 are parsed with int.Parse in the static initializer. A missing or
        /// non-numeric setting makes the type fail to initialize, so every request to this page
        /// fails. BuyProduct compares total_fee against each value times 100: with product1 set to
        /// 100, a total_fee of 9999 is refused with -2 and 10000 is accepted.
        /// </summary>
        public static int product1 = int.Parse(ConfigurationManager.AppSettings["product1"]);//茅台最低金额
        public static int product2 = int.Parse(ConfigurationManager.AppSettings["product2"]);//洁面乳最低金额
        /// <summary>
        /// uploadfilePath is the application base directory plus userimg and a literal backslash.
        /// Enrollment branches append subfolder names built with backslashes and use this path as
        /// the root for IsInsideFolder checks. Base64StringToImage swaps the backslash for the
        /// platform separator before saving.
        /// </summary>
        public static string basePath = AppDomain.CurrentDomain.BaseDirectory;
        public static string uploadfilePath = basePath + "userimg"+"\\";
        #endregion

        /// <summary>
        /// Holds the caller's identity for this request only, since ASP.NET creates a new page
        /// instance per request. Page_Load fills it before any branch runs: in test mode only
        /// user_id is set, otherwise VerifyTokenInfo stores whatever UserProxy returns. Branches
        /// read user_id from it, and SendMsgByNet may change user_id and reissue the cookie from
        /// it.
        /// </summary>
        private UserTokenInfo user_token_info;

        /// <summary>
        /// Acts as the dispatcher for every request: identity first, then exactly one Action
        /// branch. Writing a reply through AjaxResponse does not stop this method, which is why
        /// many branches return right after it. Branches near the end of the chain need no return
        /// because no code follows the else-if chain.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            HttpResponse myResponse = HttpContext.Current.Response;

            // When a testUserID setting is present, cookie checks and WeChat sign-in are bypassed
            // for every request and each caller acts as that user. Convert.ToInt32 throws if the
            // setting is not a number.
            if (ConfigurationManager.AppSettings["testUserID"] != null)
            {
                if (user_token_info == null)
                {
                    user_token_info = new UserTokenInfo();
                    // The test identity carries only user_id; every other token field keeps its
                    // default value.
                    user_token_info.user_id = Convert.ToInt32(ConfigurationManager.AppSettings["testUserID"]);
                }
            }
            else
            {
                if (!VerifyTokenInfo())
                {
                    // Url.Query keeps its leading question mark, which is cut off before encoding,
                    // so ?id=5&t=2 becomes id=5&t=2. An empty query stays empty and is encoded as
                    // it is.
                    string returnUrl = HttpContext.Current.Request.Url.Query;
                    if (returnUrl.Length > 0)
                    {
                        returnUrl = returnUrl.Substring(1, returnUrl.Length - 1);
                    }

                    // Response.Redirect with a single argument ends the response, so the Action
                    // dispatch below is not reached for callers without a valid token.
                    WechatSignIn(CommonClass.Base64Encode(returnUrl));

                }
            }

            // Action is compared with exact, case-sensitive equality, one test per branch in
            // order, and an absent or unknown value ends in the final else. Fields read with
            // ToString must be present, because a missing form field gives null and throws
            // NullReferenceException. Convert.ToInt32, by contrast, turns a missing field into 0
            // and throws FormatException only for non-numeric text.
            if (Request.Form["Action"] == "GetVerificationCode")
            {
                string phone = Request.Form["phone"].ToString();
                string csessionid = Request.Form["csessionid"];
                string sig= Request.Form["sig"];
                string token = Request.Form["token"];
                string scene = Request.Form["scene"];
                SmsProxy smsProxy = new SmsProxy();
                // The client address sent to the SMS service prefers the X-Forwarded-For header
                // and falls back to REMOTE_ADDR when the header is absent. A header listing
                // several addresses is passed on unchanged.
                string userIp = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (userIp == null)
                {
                    userIp = Request.ServerVariables["REMOTE_ADDR"];
                }
                string identifyCode = "";
                try
                {
                    // On success the reply is the proxy's integer as text; if the call throws, the
                    // reply is the exception message itself. The client therefore gets a number on
                    // success and free text on failure, in the same plain-text body.
                    int returnValue = smsProxy.GetVerificationCode(phone, userIp, csessionid, sig, token, scene);
                    identifyCode = returnValue.ToString();
                }
                catch (Exception ex)
                {
                    identifyCode = ex.Message;
                }

                AjaxResponse(myResponse, identifyCode);

            }
            else if (Request.Form["Action"] == "SendMsgByNet")
            {
                string phone = Request.Form["phone"].ToString();
                // A missing validateCode becomes 0 and non-numeric text throws FormatException,
                // which this branch does not catch.
                int validateCode = Convert.ToInt32(Request.Form["validateCode"]);
                int returnResult = -2;
                SmsProxy smsProxy = new SmsProxy();
                // A result of 1 means the code was accepted, and the phone is then bound to an
                // account below. Any other value is sent back unchanged and no account is touched.
                // returnResult starts at -2 but both paths overwrite it before the reply.
                int queryCheck = smsProxy.SendMsgByNet(phone, validateCode);
                if (queryCheck == 1)
                {
                    UserProxy userProxy = new UserProxy();

                    // oldUser is the account currently signed in, found by the token's user id.
                    // Its fields supply the values used to fill gaps if the phone already belongs
                    // to another account.
                    Main_users oldUser = JsonConvert.DeserializeObject<Main_users>(userProxy.QueryMainUsersByUserId(user_token_info.user_id));

                    // 首次注册，原账号合并信息
                    Main_users newUser = JsonConvert.DeserializeObject<Main_users>(userProxy.QueryMainUsersByPhone(phone));

                    // When the verified phone already belongs to an account, that account wins.
                    // Its empty fields are filled from the signed-in account, the WeChat binding
                    // moves to it, and the caller's cookie is reissued for it. For example, if
                    // newUser.city is empty and oldUser.city has a value, that value is copied; a
                    // non-empty newUser.city is kept. When no account has the phone, the phone is
                    // simply written to the signed-in account.
                    if (newUser != null)
                    {
                        // String fields count as missing when null or empty; the other fields
                        // count as missing only when null, so a stored 0 is kept. unit_name is
                        // likewise tested only for null, so an empty unit_name on the phone's
                        // account is kept.
                        if (newUser.birthday == null)
                            newUser.birthday = oldUser.birthday;

                        if (String.IsNullOrEmpty(newUser.city))
                            newUser.city = oldUser.city;

                        if (String.IsNullOrEmpty(newUser.country))
                            newUser.country = oldUser.country;

                        if (newUser.create_time == null)
                            newUser.create_time = oldUser.create_time;

                        if (newUser.cur_point == null)
                            newUser.cur_point = oldUser.cur_point;

                        if (String.IsNullOrEmpty(newUser.email))
                            newUser.email = oldUser.email;

                        if (String.IsNullOrEmpty(newUser.headimgurl))
                            newUser.headimgurl = oldUser.headimgurl;

                        if (String.IsNullOrEmpty(newUser.identity_no))
                            newUser.identity_no = oldUser.identity_no;

                        if (newUser.identity_type == null)
                            newUser.identity_type = oldUser.identity_type;

                        if (String.IsNullOrEmpty(newUser.name))
                            newUser.name = oldUser.name;

                        if (String.IsNullOrEmpty(newUser.nickname))
                            newUser.nickname = oldUser.nickname;

                        if (String.IsNullOrEmpty(newUser.passwd))
                            newUser.passwd = oldUser.passwd;

                        if (String.IsNullOrEmpty(newUser.province))
                            newUser.province = oldUser.province;

                        if (newUser.sex == null)
                            newUser.sex = oldUser.sex;

                        if (newUser.unit_name == null)
                            newUser.unit_name = oldUser.unit_name;


                        if (newUser.user_level == null)
                            newUser.user_level = oldUser.user_level;

                        if (String.IsNullOrEmpty(newUser.user_name))
                            newUser.user_name = oldUser.user_name;

                        // The merged record is saved before the WeChat record is repointed, so the
                        // account the binding moves to already carries the filled-in profile.
                        userProxy.UpdateMainUsers(newUser);

                        // The WeChat record still bound to the signed-in user id is loaded, and
                        // its user_id is switched to the phone's account.
                        WechatUsers oldWechatUsers = JsonConvert.DeserializeObject<WechatUsers>(userProxy.QueryWechatUsersByUserID(user_token_info.user_id));
                        oldWechatUsers.user_id = newUser.user_id;
                        userProxy.UpdateWechatInfo(oldWechatUsers);

                        // The in-memory identity is switched first because BuildNewToken receives
                        // user_token_info. The ticket_token cookie is then overwritten so that
                        // VerifyTokenInfo on later requests yields the phone's account. The cookie
                        // gets no Expires value, so it lasts only for the browser session.
                        user_token_info.user_id = newUser.user_id;
                        string newCookie=(new UserProxy()).BuildNewToken(user_token_info);                        
                        HttpCookie updateCookie = new HttpCookie("ticket_token", newCookie);
                        Response.Cookies.Add(updateCookie);
                    }
                    else
                    {
                        // No account has this phone yet, so the signed-in account takes it and
                        // keeps all its other fields.
                        oldUser.phone = phone;
                        userProxy.UpdateMainUsers(oldUser);
                    }

                    

                    returnResult = 1;
                }
                else
                {
                    returnResult = queryCheck;
                }
                AjaxResponse(myResponse, returnResult.ToString());
            }
            else if (Request.Form["Action"] == "GetDatumList")
            {
                // SqlChecker runs its Check on the request and response before any form field of
                // this branch is read; no other branch creates one.
                SqlChecker sqlCheck = new SqlChecker(Request, Response);
                sqlCheck.Check();

                int datum_type = Convert.ToInt32(Request.Form["datum_type"]);
                // character is required, since it is read with ToString, and is passed to
                // GetDatumList together with datum_type, page and count.
                string character = Request.Form["character"].ToString();
                int page = Convert.ToInt32(Request.Form["page"]);
                int count = Convert.ToInt32(Request.Form["count"]);
                SportsProxy sportsProxy = new SportsProxy();
          
                string returnResult = sportsProxy.GetDatumList(datum_type,character, page, count);
  
                if (String.IsNullOrEmpty(returnResult))
                {
                    AjaxResponse(myResponse, "");
                    return;
                }
      
                // datum_type picks how the list is read. 1 is read as activities and gets img_path
                // rewritten. 3 gets a preview of detail images per item. Every other value is read
                // as news, and InfomationNewsList4ImgPath prefixes its title_img_path.
                if (datum_type == 1)
                {
                    //活动新闻
                    List<ActivityModel> activityList = JsonConvert.DeserializeObject<List<ActivityModel>>(returnResult);
                    // This calls the List of ActivityModel overload of ActiveList4ImgPath, which
                    // splits img_path on semicolons.
                    AjaxResponse(myResponse, ActiveList4ImgPath(activityList));
                    return;
                }
                else
                {
                    //资讯，赛事
                    List<InfomationNews> infomationNewsList = JsonConvert.DeserializeObject<List<InfomationNews>>(returnResult);

                    if (datum_type == 3)
                    {
                        //赛事

                        for (int i = 0; i < infomationNewsList.Count; i++)
                        {
                            InfomationNews news = infomationNewsList[i];
                            // One extra GetDatumDetail call is made for each item in the list, so
                            // this branch makes count plus one proxy calls for a full page.
                            string detailStr = sportsProxy.GetDatumDetail(news.datum_id);
                     
                            if (!String.IsNullOrEmpty(detailStr))
                            {

                                List<Datum_detailModel> Datum_detailModelList = JsonConvert.DeserializeObject<List<Datum_detailModel>>(detailStr);
                                List<string> imgList = new List<string>();

                                // title_img_path is rebuilt as up to three public image URLs
                                // joined with commas, followed by @ and the total number of detail
                                // records. Five records give url1,url2,url3@5, and two records
                                // give url1,url2@2. A null entry stops the loop early, but the
                                // number after @ still counts every record, nulls included.
                                int count_3 = 3;
                                if (Datum_detailModelList.Count < 3)
                                {
                                    count_3 = Datum_detailModelList.Count;
                                }
                                for (int j = 0; j < count_3; j++)
                                {
     
                                    if (Datum_detailModelList[j] == null)
                                        break;
                                    
                                    // The /uploadfile part of origin_path is swapped for
                                    // imgServiceForPublic. A null origin_path throws here, and
                                    // nothing in this branch catches it.
                                    imgList.Add(Datum_detailModelList[j].origin_path.Replace("/uploadfile", imgServiceForPublic));
                                }

                                news.title_img_path = string.Join(",", imgList.ToArray()) + "@" + Datum_detailModelList.Count;

                                
                            }else
                            {
                                // Items without detail records get an empty title_img_path instead
                                // of keeping the value from the list.
                                news.title_img_path = "";
                            }
                            
                            infomationNewsList[i] = news;

                        }
                        // The list is serialized directly rather than through
                        // InfomationNewsList4ImgPath, so the URLs composed above are not prefixed
                        // a second time.
                        AjaxResponse(myResponse, JsonConvert.SerializeObject(infomationNewsList));
                        return;
                    }
                    else
                    {
                        //资讯
                        AjaxResponse(myResponse, InfomationNewsList4ImgPath(infomationNewsList));
                        return;
                    }
                }
                
            }
            else if (Request.Form["Action"] == "GetRollPicture")
            {
                SportsProxy sportsProxy = new SportsProxy();
                // GetRollPicture's reply is handled as text, not parsed as JSON. Square brackets
                // are deleted, the rest is split on commas, and each item must have at least three
                // ^-separated parts. The middle part becomes imgServiceForPublic plus
                // /lannetraImgs/ plus that part, and the first and third parts are kept. An item
                // with fewer parts throws IndexOutOfRangeException, which is not caught, and a
                // comma inside any value splits that item in two.
                string returnResult = sportsProxy.GetRollPicture();
                if (String.IsNullOrEmpty(returnResult))
                {
                    AjaxResponse(myResponse, "");
                    return;
                }
                returnResult = returnResult.Replace("[", "");
                returnResult = returnResult.Replace("]", "");
                string[] imgList = returnResult.Split(',');
                List<string> outputList = new List<string>();
                for (int i = 0; i < imgList.Length;i++)
                {
                    string[] jsonItem = imgList[i].Split('^');
                    outputList.Add(jsonItem[0] + "^" + imgServiceForPublic + "/lannetraImgs/" + jsonItem[1] + "^" + jsonItem[2]);
                }
                string outputStr = string.Join(",", outputList.ToArray());
                // Double quotes are removed only after rebuilding, so the JSON quotes around each
                // item vanish from its first and third parts. For example, ["a^b.jpg^c"] ends as
                // a^, then imgServiceForPublic, then /lannetraImgs/b.jpg^c.
                outputStr = outputStr.Replace("\"", "");
                AjaxResponse(myResponse, outputStr);
                return;

            }else if (Request.Form["Action"] == "QueryHtmlDesc")
            {
                string html_path = Request.Form["html_path"].ToString();
                // The article file name comes from the client and is joined to
                // imgServiceForIntranet under cesahtmls. It is refused when its URL-decoded form
                // contains two dots. Otherwise it is fetched only after CheckNet gets HTTP 200 for
                // the same URL, so each successful call makes two GET requests.
                string url = imgServiceForIntranet+"cesahtmls//" + html_path;

                //只读cesahtmls目录下的正文
                if (!Uri.UnescapeDataString(html_path).Contains("..") && CheckNet(url))
                {
                    // ProcessItemToString returns null on any error or non-200 status, and null
                    // turns into the same error text as the refused case. Otherwise, /uploadfile
                    // links inside the HTML are pointed at imgServiceForPublic.
                    string valueStr = ProcessItemToString(url) ?? "error:正文加载失败！";
                    valueStr=valueStr.Replace("/uploadfile", imgServiceForPublic);
                    AjaxResponse(myResponse, valueStr);

                }else
                {
                    AjaxResponse(myResponse, "error:正文加载失败！");

                }
                return;

            }
            else if (Request.Form["Action"] == "ActiveTypeAndPlace")
            {
                //获取活动类型和地点
                SportsProxy sportsProxy = new SportsProxy();
                // The proxy's reply is passed through unchanged; a null reply reaches
                // AjaxResponse, which writes it as an empty body.
                string returnResult = sportsProxy.GetActiveTypeAndPlace();
                AjaxResponse(myResponse, returnResult);
                return;
            }
            else if (Request.Form["Action"] == "ActiveList")
            {
                int type = Convert.ToInt32(Request.Form["type"]);
                int page = Convert.ToInt32(Request.Form["page"]);
                int count = Convert.ToInt32(Request.Form["count"]);
                string activeType = Request.Form["activeType"].ToString();
                string activePlace = Request.Form["activePlace"].ToString();
                string activeTime = Request.Form["activeTime"].ToString();
       
                // activeTime is a day offset from now, and an empty value means no date filter. It
                // becomes a whole-day range written as start|end, ordered so start is never later
                // than end. For example, 7 gives today 00:00:00 to seven days ahead 23:59:59, and
                // -3 gives three days ago 00:00:00 to today 23:59:59. int.Parse throws for
                // non-numeric input.
                if (activeTime.Length>0)
                {
                    int days = int.Parse(activeTime);
                    DateTime now = DateTime.Now;
                    DateTime daysLater = DateTime.Now.AddDays(days);
                    DateTime start;
                    DateTime end;
                    if (now > daysLater)
                    {
                        start = daysLater;
                        end = now;
                    }else
                    {
                        start = now;
                        end = daysLater;
                    }

                    activeTime = start.ToString("yyyy-MM-dd 00:00:00") + "|" + end.ToString("yyyy-MM-dd 23:59:59");
                }
               

                SportsProxy sportsProxy = new SportsProxy();
                // activeType and activePlace are required text fields and are passed on unchanged,
                // together with type, paging and the built range.
                string returnResult = sportsProxy.GetActivities(type, page, count, activeType,activeTime,activePlace);
                if (String.IsNullOrEmpty(returnResult))
                {
                    AjaxResponse(myResponse, "");
                    return;
                }

                List<ActivityChildModel> activityList = JsonConvert.DeserializeObject<List<ActivityChildModel>>(returnResult);

                if (activityList != null && activityList.Count > 0)
                {
                    for (int i = 0; i < activityList.Count; i++)
                    {
                        ActivityChildModel item = activityList[i];

                        // Each activity gets an actStatus as text. It is -22 when any of the four
                        // enrollment or activity times is null, 55 while the current time is
                        // before enrollment opens, and -55 in every other case.
                        string status = "-22";

                        if (item.enroll_begin_time != null && item.enroll_end_time != null && item.active_begin_time != null && item.active_end_time != null)
                        {
     
                            if (DateTime.Now < item.enroll_begin_time)
                            {
                                status = "55";
                            }
                            else if (DateTime.Now > item.enroll_begin_time)
                            {
                                status = "-55";
                            }
                            else if (DateTime.Now > item.enroll_end_time)
                            {
                                status = "-55";
                            }
                            else
                            {
                                status = "-55";
                            }
                        }
                        activityList[i].actStatus = status;
                    }
                }else
                {
                    // An empty or null list gives an empty body, the same reply as when the proxy
                    // returned nothing.
                    AjaxResponse(myResponse, "");
                    return;
                }

                // The child-activity list goes through ActiveChildList4ImgPath, which rewrites
                // img_path and serializes it along with the actStatus just set.
                AjaxResponse(myResponse, ActiveChildList4ImgPath(activityList));
                return;


            }
            else if (Request.Form["Action"] == "NewsList")
            {
                // NewsList follows the same steps as the news and datum_type 3 paths of
                // GetDatumList. It fetches through GetInformationNews instead and does not run
                // SqlChecker.
                int page = Convert.ToInt32(Request.Form["page"]);
                int count = Convert.ToInt32(Request.Form["count"]);
                int datum_type = Convert.ToInt32(Request.Form["datum_type"]);
                SportsProxy sportsProxy = new SportsProxy();
                string returnResult = sportsProxy.GetInformationNews(datum_type,page, count);

                if (String.IsNullOrEmpty(returnResult))
                {
                    AjaxResponse(myResponse, "");
                    return;
                }

                List<InfomationNews> infomationNewsList = JsonConvert.DeserializeObject<List<InfomationNews>>(returnResult);

                if (datum_type == 3)
                {
                    // This builds the same preview as in GetDatumList: up to three detail image
                    // URLs joined by commas, then @ and the full detail count, or an empty value
                    // when there are no details.
                    for (int i = 0; i < infomationNewsList.Count; i++)
                    {
                        InfomationNews news = infomationNewsList[i];
                        string detailStr = sportsProxy.GetDatumDetail(news.datum_id);

                        if (!String.IsNullOrEmpty(detailStr))
                        {

                            List<Datum_detailModel> Datum_detailModelList = JsonConvert.DeserializeObject<List<Datum_detailModel>>(detailStr);
                            List<string> imgList = new List<string>();

                            int count_3 = 3;
                            if (Datum_detailModelList.Count < 3)
                            {
                                count_3 = Datum_detailModelList.Count;
                            }
                            for (int j = 0; j < count_3; j++)
                            {

                                if (Datum_detailModelList[j] == null)
                                    break;

                                imgList.Add(Datum_detailModelList[j].origin_path.Replace("/uploadfile", imgServiceForPublic));
                            }

                            news.title_img_path = string.Join(",", imgList.ToArray()) + "@" + Datum_detailModelList.Count;


                        }
                        else
                        {
                            news.title_img_path = "";
                        }

                        infomationNewsList[i] = news;

                    }
                    AjaxResponse(myResponse, JsonConvert.SerializeObject(infomationNewsList));
                    return;
                }

                // Any datum_type other than 3 gets its title_img_path prefixed as one whole string
                // by InfomationNewsList4ImgPath.
                AjaxResponse(myResponse, InfomationNewsList4ImgPath(infomationNewsList));
                return;
            }
            else if (Request.Form["Action"] == "GetDatumByIDAndType")
            {
                // GetDatumByIDAndType limits the list to one activity and otherwise repeats the
                // NewsList handling, including the three-image preview for datum_type 3.
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                int datum_type = Convert.ToInt32(Request.Form["datum_type"]);
                int page = Convert.ToInt32(Request.Form["page"]);
                int count = Convert.ToInt32(Request.Form["count"]);
                SportsProxy sportsProxy = new SportsProxy();
                string returnResult = sportsProxy.GetDatumByIDAndType(active_id, datum_type, page, count);

                if (String.IsNullOrEmpty(returnResult))
                {
                    AjaxResponse(myResponse, "");
                    return;
                }

                List<InfomationNews> infomationNewsList = JsonConvert.DeserializeObject<List<InfomationNews>>(returnResult);

                if (datum_type == 3)
                {
                    for (int i = 0; i < infomationNewsList.Count; i++)
                    {
                        InfomationNews news = infomationNewsList[i];
                        string detailStr = sportsProxy.GetDatumDetail(news.datum_id);

                        if (!String.IsNullOrEmpty(detailStr))
                        {

                            List<Datum_detailModel> Datum_detailModelList = JsonConvert.DeserializeObject<List<Datum_detailModel>>(detailStr);
                            List<string> imgList = new List<string>();

                            int count_3 = 3;
                            if (Datum_detailModelList.Count < 3)
                            {
                                count_3 = Datum_detailModelList.Count;
                            }
                            for (int j = 0; j < count_3; j++)
                            {

                                if (Datum_detailModelList[j] == null)
                                    break;

                                imgList.Add(Datum_detailModelList[j].origin_path.Replace("/uploadfile", imgServiceForPublic));
                            }

                            news.title_img_path = string.Join(",", imgList.ToArray()) + "@" + Datum_detailModelList.Count;


                        }
                        else
                        {
                            news.title_img_path = "";
                        }

                        infomationNewsList[i] = news;

                    }
                    AjaxResponse(myResponse, JsonConvert.SerializeObject(infomationNewsList));
                    return;
                }
                AjaxResponse(myResponse, InfomationNewsList4ImgPath(infomationNewsList));
                return;

            }
            else if (Request.Form["Action"] == "GetSubActivityByID")
            {
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                int page = Convert.ToInt32(Request.Form["page"]);
                int count = Convert.ToInt32(Request.Form["count"]);
                SportsProxy sportsProxy = new SportsProxy();
                string returnResult = sportsProxy.GetSubActivityByID(active_id, page, count);
                if (String.IsNullOrEmpty(returnResult))
                {
                    AjaxResponse(myResponse, "");
                    return;
                }

                List<ActivityChildModel> activityList = JsonConvert.DeserializeObject <List<ActivityChildModel>>(returnResult);
               
                if (activityList != null && activityList.Count > 0)
                {
                    for (int i = 0; i < activityList.Count; i++)
                    {
                        ActivityChildModel item = activityList[i];

                        // Status codes follow the full timeline, checked against the current time.
                        // The code is -2 when any of the four times is null, 0 before enrollment
                        // opens, 1 from enrollment open until enrollment close, 2 from enrollment
                        // close until the activity starts, 3 while it runs, and 4 from its end
                        // onward. Each start bound is inclusive and each end bound exclusive. With
                        // enrollment on days 1 to 10 and the activity on days 15 to 16, a moment
                        // on day 12 gives 2.
                        string status = "-2";

                        if (item.enroll_begin_time != null && item.enroll_end_time != null && item.active_begin_time != null && item.active_end_time != null)
                        {
                            if (DateTime.Now < item.enroll_begin_time)
                            {
                                status="0";
                            }
                            else if (DateTime.Now >= item.enroll_begin_time && DateTime.Now < item.enroll_end_time)
                            {
                                status="1";
                            }
                            else if (DateTime.Now >= item.enroll_end_time && DateTime.Now < item.active_begin_time)
                            {
                                status="2";
                            }
                            else if (DateTime.Now >= item.active_begin_time && DateTime.Now < item.active_end_time)
                            {
                                status="3";
                            }
                            else if (DateTime.Now >= item.active_end_time)
                            {
                                status="4";
                            }
                            else
                            {
                                status="-1";
                            }
                        }
                        activityList[i].actStatus = status;
                    }
                }else
                {
                    AjaxResponse(myResponse, "");
                    return;
                }

                AjaxResponse(myResponse, ActiveChildList4ImgPath(activityList));
                return;
            }



            //我的
            //我的报名列表
            else if (Request.Form["Action"] == "GetMyEnrollList")
            {

                SportsProxy sportsProxy = new SportsProxy();
                int page = Convert.ToInt32(Request.Form["page"]);
                int count = Convert.ToInt32(Request.Form["count"]);

                // The enrollment list is fetched for the signed-in user only; page and count
                // become 0 when absent.
                string returnResult = sportsProxy.GetEnrollList(user_token_info.user_id, page, count);

                if (String.IsNullOrEmpty(returnResult))
                {
                    AjaxResponse(myResponse, "");
                    return;
                }

                MyandMyCarEnroll myandMyCarEnroll = null;

                if (!String.IsNullOrEmpty(returnResult))
                    myandMyCarEnroll = JsonConvert.DeserializeObject<MyandMyCarEnroll>(returnResult);

                // Only the Mylist part of the reply gets its img_path values turned into URLs; the
                // rest of MyandMyCarEnroll is serialized as received. An empty Mylist gives the
                // literal text null, flagged as JSON, rather than an empty body.
                if (myandMyCarEnroll.Mylist.Count > 0)
                {
                    for (int i = 0; i < myandMyCarEnroll.Mylist.Count; i++)
                    {
                        MyEnroll myEnroll = myandMyCarEnroll.Mylist[i];
                        myEnroll.img_path = ImgStrToURLPath(myEnroll.img_path);

                        myandMyCarEnroll.Mylist[i] = myEnroll;
                    }

                    AjaxResponse(myResponse, JsonConvert.SerializeObject(myandMyCarEnroll), true);
                    return;
                }
                AjaxResponse(myResponse, "null", true);
                return;
            }
            //我的报名详情
            else if (Request.Form["Action"] == "GetMyEnrollInfo")
            {
                SportsProxy sportsProxy = new SportsProxy();
                int activeId = Convert.ToInt32(Request.Form["active_id"]);
                int teamId = Convert.ToInt32(Request.Form["team_id"]);
                String mobile = Request.Form["phone"].ToString();
                // The proxy receives the signed-in user id together with the activity id, team id
                // and the phone from the form.
                String returnResult = sportsProxy.GetMyEnrollInfo(activeId, user_token_info.user_id, teamId, mobile);

                if (String.IsNullOrEmpty(returnResult))
                {
                    AjaxResponse(myResponse, "", true);
                    return;
                }

                MyEnrollInfo myEnrollInfo = null;

                if (!String.IsNullOrEmpty(returnResult))
                    myEnrollInfo = JsonConvert.DeserializeObject<MyEnrollInfo>(returnResult);

                if (myEnrollInfo != null)
                {
                    myEnrollInfo.img_path = ImgStrToURLPath(myEnrollInfo.img_path);

                    AjaxResponse(myResponse, JsonConvert.SerializeObject(myEnrollInfo),true);
                    return;
                }

                AjaxResponse(myResponse, "", true);
                return;

            }
            else if (Request.Form["Action"] == "GetMyTeamList")
            {
                //个人参赛。我的团队
                SportsProxy sportsProxy = new SportsProxy();
                int page = Convert.ToInt32(Request.Form["page"]);
                int count = Convert.ToInt32(Request.Form["count"]);
                string returnResult = sportsProxy.GetMyTeamList(user_token_info.user_id, page, count);

                if (String.IsNullOrEmpty(returnResult))
                {
                    AjaxResponse(myResponse, "");
                    return;
                }

                List<MyTeam> myTeamInfoList = null;

                if (!String.IsNullOrEmpty(returnResult))
                    myTeamInfoList = JsonConvert.DeserializeObject<List<MyTeam>>(returnResult);

                // Each team's img_path is rewritten in place. A list that deserializes to null, as
                // the reply text null does, gives an empty plain-text body.
                if (myTeamInfoList != null)
                {
                    for (int i = 0; i < myTeamInfoList.Count; i++)
                    {
                        MyTeam myTeam = myTeamInfoList[i];
                        myTeam.img_path = ImgStrToURLPath(myTeam.img_path);

                        myTeamInfoList[i] = myTeam;
                    }

                    AjaxResponse(myResponse, JsonConvert.SerializeObject(myTeamInfoList), true);
                    return;
                }

                AjaxResponse(myResponse, "");
                return;

            }
            else if (Request.Form["Action"] == "GetMyTeamInfoByTeamID")
            {
                //我的团队 详情
                SportsProxy sportsProxy = new SportsProxy();
                int team_id = Convert.ToInt32(Request.Form["team_id"]);
                string returnResult = sportsProxy.GetMyTeamInfoByTeamID(team_id);

                if (String.IsNullOrEmpty(returnResult))
                {
                    AjaxResponse(myResponse, "");
                    return;
                }

                MyTeamInfo myTeamInfo = null;

                if (!String.IsNullOrEmpty(returnResult))
                    myTeamInfo = JsonConvert.DeserializeObject<MyTeamInfo>(returnResult);

                if (myTeamInfo != null)
                {
                    // Only the team's img_path is turned into URLs; every other MyTeamInfo field
                    // is sent as received.
                    myTeamInfo.img_path = ImgStrToURLPath(myTeamInfo.img_path);

                    AjaxResponse(myResponse, JsonConvert.SerializeObject(myTeamInfo),true);
                    return;
                }

                AjaxResponse(myResponse, "");
                return;

            }else if (Request.Form["Action"] == "CreateTeam")
            {

                //获取手机号
                UserProxy userProxy = new UserProxy();
                // The team's phone comes from the stored account of the signed-in user, not from
                // the form, so the team gets whatever phone that account holds.
                Main_users main_Users = JsonConvert.DeserializeObject<Main_users>(userProxy.QueryMainUsersByUserId(user_token_info.user_id));


                //新建车队
                SportsProxy sportsProxy = new SportsProxy();
                // team_id is sent as -1 and team_info as empty text. The integer from CreateTeam
                // goes back to the client as JSON text.
                Team team = new Team();
                team.user_id = user_token_info.user_id;

                team.create_time = DateTime.Now;
                team.create_man = Request.Form["create_man"].ToString();
                team.active_id = Convert.ToInt32(Request.Form["active_id"]);
                team.phone = main_Users.phone;
                team.team_id = -1;
                team.team_info = "";
                team.team_name = Request.Form["team_name"].ToString();
                team.group_type = Convert.ToInt32(Request.Form["group_type"]);
                team.competition_type = Convert.ToInt32(Request.Form["competition_type"]);

                int returnResult = sportsProxy.CreateTeam(team);

                AjaxResponse(myResponse, returnResult.ToString(), true);
                return;

            }else if (Request.Form["Action"] == "GetInfo")
            {
                SportsProxy sportsProxy = new SportsProxy();
                // Here the fields pass through ToString before conversion. A missing active_id or
                // team_id therefore throws NullReferenceException instead of becoming 0 as in
                // other branches.
                int activeId = Convert.ToInt32(Request.Form["active_id"].ToString());
                int teamId = Convert.ToInt32(Request.Form["team_id"].ToString());
                AjaxResponse(myResponse, sportsProxy.GetInfo(activeId, teamId), true);

            }else if (Request.Form["Action"] == "AddEnroll")
            {
                // One member's details are posted once and copied into three records: a
                // Team_userModel for the team roster, an activity_enroll, and a Main_users record.
                // The enrollment gets amount 0, status 0 and the current time. The account record
                // gets user level 1, zero points and a generated user_name. All three carry
                // user_id -1, while the signed-in user id and the form phone go to the proxy as
                // separate arguments.
                int user_id = user_token_info.user_id;

                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                string active_name= Request.Form["active_name"].ToString();

                string phone = Request.Form["phone"].ToString();

                int team_id = Convert.ToInt32(Request.Form["team_id"]);
                string team_name= Request.Form["team_name"].ToString();

                //车队一员成员 
                string user_name = Request.Form["user_name"].ToString();

                int sex = Convert.ToInt32(Request.Form["sex"]);

                int identity_type = Convert.ToInt32(Request.Form["identity_type"]);

                string identity_no = Request.Form["identity_no"].ToString();
                string email = Request.Form["email"].ToString();
                string country = Request.Form["country"].ToString();
                string province = Request.Form["province"].ToString();
 
                string city = Request.Form["city"].ToString();

                string cloth_size = Request.Form["cloth_size"].ToString();
                int add_service = Convert.ToInt32(Request.Form["add_service"]);
                string img_path = Request.Form["img_path"].ToString();                

                Team_userModel team_UserModel = new Team_userModel();

                team_UserModel.team_id = team_id;
                team_UserModel.user_id = -1;

                team_UserModel.user_name = user_name;
                team_UserModel.sex = sex;

                
                team_UserModel.identity_type = identity_type;
                
                team_UserModel.identity_no = identity_no;
                team_UserModel.email = email;
                team_UserModel.country = country;
                team_UserModel.province = province;

                team_UserModel.city = city;
                team_UserModel.cloth_size = cloth_size;
                team_UserModel.add_service = add_service;
                // img_path is stored in the member record exactly as posted, as bare file names,
                // before the files are moved below.
                team_UserModel.img_path = img_path;
                team_UserModel.phone = phone;

                activity_enroll activityEnroll = new activity_enroll();
                activityEnroll.active_id = active_id;
                activityEnroll.user_id = -1;
                activityEnroll.team_id = team_id;
                activityEnroll.enroll_time = DateTime.Now;
                activityEnroll.enroll_amt = 0;
                activityEnroll.enroll_status = 0;

                Main_users user = new Main_users();
  
                user.user_id = -1;

                user.city = city;
                user.country = country;
                user.create_time = DateTime.Now;
                user.cur_point = 0;
                user.email = email;

                user.headimgurl = "";
                user.identity_no = identity_no;
                user.identity_type = identity_type;
                user.name =user_name;
                user.nickname ="";
                user.phone = phone;

                user.province = province;
                //男 sex=0
                user.sex = sex;
                user.user_id=-1;
                user.user_level =1;
                // user_name is name_ followed by the millisecond count from GetTimeStamp, so two
                // enrollments within the same millisecond get equal names.
                user.user_name = "name_" + GetTimeStamp();

                int returnResult = new SportsProxy().AddEnroll(active_id, user_id, phone, team_UserModel, activityEnroll,user);

                // Folders and image moves happen only when the proxy returns 1; any other result
                // goes back to the client with no file work.
                if (returnResult == 1)
                {
                    // The account is looked up again by phone to get the user_id used in the
                    // folder name.
                    Main_users main_UsersInfo = JsonConvert.DeserializeObject<Main_users>(new UserProxy().QueryMainUsersByPhone(phone));

                    // The folder path has three levels, for activity, team and user. Each level
                    // holds a label, an id and the name from the form in brackets. The path ends
                    // with a backslash so file names can be appended directly.
                    string dirName = "活动ID：" + active_id + "(" + active_name + ")" + "\\" + "团队ID：" + team_id + "(" + team_name + ")" + "\\" + "用户ID："+ main_UsersInfo.user_id + "(" + user_name+ ")"+"\\";

                    // Characters Windows forbids in file names are swapped. Slash, asterisk and
                    // vertical bar become underscores, and colon, question mark, double quote and
                    // angle brackets become full-width look-alikes. Backslashes are left alone
                    // because they separate the levels. A backslash inside a form name therefore
                    // adds a level, and IsInsideFolder then decides whether the path still lies
                    // under uploadfilePath.
                    dirName = dirName.Replace("/", "_").Replace(":", "：").Replace("*", "_").Replace("?", "？").Replace("\"", "“").Replace("<", "《").Replace(">", "》").Replace("|", "_");

                    //1、创建文件夹
                    string saveDir = uploadfilePath+dirName;
                    // saveDirInUpload is computed once and gates both creating the folder and
                    // every file move. A folder that resolves outside uploadfilePath leaves all
                    // images where they are.
                    bool saveDirInUpload = IsInsideFolder(saveDir, uploadfilePath);
                    // Directory.CreateDirectory creates all missing levels of the path in one
                    // call.
                    if (saveDirInUpload && !Directory.Exists(saveDir))
                    {
                        Directory.CreateDirectory(saveDir);
                    }  

                    if (!String.IsNullOrEmpty(img_path))
                    {
                        //2、拷贝图片
                        string[] imgArray = img_path.Split(new char[1] { ';' });
                        // img_path is a semicolon-separated list of bare file names that must
                        // already be directly in uploadfilePath, such as the names SubmitUserPic
                        // returns.
                        foreach (string item in imgArray)
                        {
                            string filePath = saveDir + item;
                            string tempFilePath = uploadfilePath + item;

                            // A name is moved only if it has no slash or backslash, both resolved
                            // paths stay inside their folders, and the source file exists;
                            // otherwise it is skipped without notice. An empty entry, as after a
                            // trailing semicolon, resolves to uploadfilePath itself. File.Exists
                            // reports false for a directory, so that entry is skipped.
                            if (saveDirInUpload && item.IndexOfAny(new char[] { '\\', '/' }) < 0
                                && IsInsideFolder(tempFilePath, uploadfilePath) && IsInsideFolder(filePath, saveDir)
                                && File.Exists(tempFilePath)) {
                                // Copying with overwrite and then deleting the source acts as a
                                // move. A file with the same name already in the target folder is
                                // replaced.
                                File.Copy(tempFilePath, filePath, true);
                                File.Delete(tempFilePath);
                            }
                        }
                    }
                }

                // The reply is only the proxy's result; images that were skipped do not change it.
                AjaxResponse(myResponse, returnResult.ToString());

            }
            else if (Request.Form["Action"] == "JsapiTicket")
            {
                // The page URL posted by the client goes to WechatProxy.JsapiTicket, and the reply
                // is returned as JSON.
                string url = Request.Form["url"].ToString();
                string returnResult = (new WechatProxy()).JsapiTicket(url);
                AjaxResponse(myResponse, returnResult, true);
            }else if (Request.Form["Action"] == "GetTeamByUserID")
            {
                // Teams are listed for the signed-in user within one activity, paged by page and
                // count.
                int user_id = user_token_info.user_id;
                int page = Convert.ToInt32(Request.Form["page"]);
                int count = Convert.ToInt32(Request.Form["count"]);
                int active_id = Convert.ToInt32(Request.Form["active_id"]);

                SportsProxy sportsProxy = new SportsProxy();
                AjaxResponse(myResponse, sportsProxy.GetTeamByUserID(user_id, active_id, page, count), true);

            }else if (Request.Form["Action"] == "AddOpinion")
            {
                SportsProxy sportsProxy = new SportsProxy();
                Opinion opinion = new Opinion();
                // The opinion is stored under the signed-in user id with the free-text memo and
                // contact field from the form. The proxy's integer goes back as JSON text.
                opinion.user_id = user_token_info.user_id;
                opinion.memo= Request.Form["memo"].ToString();
                opinion.phone_mail = Request.Form["phone_mail"].ToString();

                int returnResult = sportsProxy.AddOpinion(opinion);

                AjaxResponse(myResponse, returnResult.ToString(), true);

            }else if (Request.Form["Action"] == "SubmitUserPic")
            {
                //上传用户图片
                AjaxResponse(myResponse, Base64StringToImage(Request.Form["picBase64"].ToString()), true);

            }else if (Request.Form["Action"] == "GetTeambyTeam_id")
            {
                //通过团队id查询团队信息
                int team_id = Convert.ToInt32(Request.Form["team_id"]);
                SportsProxy sportsProxy = new SportsProxy();
                AjaxResponse(myResponse, sportsProxy.GetTeambyTeam_id(team_id), true);

            }else if (Request.Form["Action"] == "CheckEnrollTime")
            {
                //报名时间是否允许
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                SportsProxy sportsProxy = new SportsProxy();
                int returnResult = sportsProxy.CheckEnrollTime(active_id);
                AjaxResponse(myResponse, returnResult.ToString());
            }else if (Request.Form["Action"] == "Addteamwork")
            {
                //添加团队一员报名
                string name = Request.Form["name"].ToString();
                string mail = Request.Form["mail"].ToString();
                string phone = Request.Form["phone"].ToString();
                string memo = Request.Form["memo"].ToString();
            
                SportsProxy sportsProxy = new SportsProxy();
                // Addteamwork gets only the four text fields; no user id is attached to this
                // request.
                int result = sportsProxy.Addteamwork(name, mail, phone, memo);
                AjaxResponse(myResponse, result.ToString());
            }else if (Request.Form["Action"] == "AddCarteamEnroll")
            {
                //参赛基本信息
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                //账户id
                int user_id = user_token_info.user_id;
                // AddCarteamEnroll takes one large form describing two team members, a car and an
                // emergency contact. Every field is copied into a Car_team stored for the
                // signed-in user. All text fields are required because they are read with
                // ToString.
                string user_name = Request.Form["user_name"].ToString();
                string team_name = Request.Form["team_name"].ToString();
                string telephone = Request.Form["telephone"].ToString();
                string mail = Request.Form["mail"].ToString();
                string address = Request.Form["address"].ToString();
                //-----------------------车队内1部分开始--------------------------
                string name1 = Request.Form["name1"].ToString();
                int blood_type1 = Convert.ToInt32(Request.Form["blood_type1"]);
                int sex1 = Convert.ToInt32(Request.Form["sex1"]);
                // Convert.ToDateTime turns a missing birth date into DateTime.MinValue. It throws
                // FormatException for text it cannot parse under the current culture.
                DateTime date_birth1 = Convert.ToDateTime(Request.Form["date_birth1"]);
                string place_birth1 = Request.Form["place_birth1"].ToString();
                string healthy1 = Request.Form["healthy1"].ToString();
                string id_card_no1 = Request.Form["id_card_no1"].ToString();
                string occupation1 = Request.Form["occupation1"].ToString();
                string passport_no1 = Request.Form["passport_no1"].ToString();
                string nationality1 = Request.Form["nationality1"].ToString();
                string driver_license1 = Request.Form["driver_license1"].ToString();
                string racing_license1 = Request.Form["racing_license1"].ToString();
                string mobile1 = Request.Form["mobile1"].ToString();
                string mail1 = Request.Form["mail1"].ToString();
                string address1 = Request.Form["address1"].ToString();
                string image1 = Request.Form["image1"].ToString();
                //------------------------车队内1部分结束-------------------------

                //--------------------------车队内2部分开始-----------------------
                string name2 = Request.Form["name2"].ToString();
                int blood_type2 = Convert.ToInt32(Request.Form["blood_type2"]);
                int sex2 = Convert.ToInt32(Request.Form["sex2"]);
                DateTime date_birth2 = Convert.ToDateTime(Request.Form["date_birth2"]);
                string place_birth2 = Request.Form["place_birth2"].ToString();
                string healthy2 = Request.Form["healthy2"].ToString();
                string id_card_no2 = Request.Form["id_card_no2"].ToString();
                string occupation2 = Request.Form["occupation2"].ToString();
                string passport_no2 = Request.Form["passport_no2"].ToString();
                string nationality2 = Request.Form["nationality2"].ToString();
                string driver_license2 = Request.Form["driver_license2"].ToString();
                string racing_license2 = Request.Form["racing_license2"].ToString();
                string mobile2 = Request.Form["mobile2"].ToString();
                string mail2 = Request.Form["mail2"].ToString();
                string address2 = Request.Form["address2"].ToString();
                string image2 = Request.Form["image2"].ToString();
                //----------------------车队内2部分结束-------------------

                //----------------------车信息部分开始-------------------
                string manufacturer = Request.Form["manufacturer"].ToString();
                string car_type = Request.Form["car_type"].ToString();
                string color = Request.Form["color"].ToString();
                string engine_no = Request.Form["engine_no"].ToString();
                string insurance_no = Request.Form["insurance_no"].ToString();
                string drive_no = Request.Form["drive_no"].ToString();
                string exhaust = Request.Form["exhaust"].ToString();
                string groups = Request.Form["groups"].ToString();
                string chassis_no = Request.Form["chassis_no"].ToString();
                string person_no = Request.Form["person_no"].ToString();
                //---------------------车信息部分结束----------------------

                //------------------------紧急联系人部分开始-------------
                string name3 = Request.Form["name3"].ToString();
                string relation = Request.Form["relation"].ToString();
                string telephone3 = Request.Form["telephone3"].ToString();
                string mobile3 = Request.Form["mobile3"].ToString();
                //---------------------紧急联系人部分结束----------------

                Car_team team = new Car_team();
                //报名活动
                team.active_id = active_id;
                team.user_id = user_id;
                team.user_name = user_name;
                team.team_name = team_name;
                team.telephone = telephone;
                team.mail = mail;
                team.address = address;
                //车队内1部分开始
                team.name1 = name1;
                team.blood_type1 = blood_type1;
                team.sex1 = sex1;
                team.date_birth1 = date_birth1;
                team.place_birth1 = place_birth1;
                team.healthy1 = healthy1;
                team.id_card_no1 = id_card_no1;
                team.occupation1 = occupation1;
                team.passport_no1 = passport_no1;
                team.nationality1 = nationality1;
                team.driver_license1 = driver_license1;
                team.racing_license1 = racing_license1;
                team.mobile1 = mobile1;
                team.mail1 = mail1;
                team.address1 = address1;
                team.image1 = image1;

                //车队内2
                team.name2 = name2;
                team.blood_type2 = blood_type2;
                team.sex2 = sex2;
                team.date_birth2 = date_birth2;
                team.place_birth2 = place_birth2;
                team.healthy2 = healthy2;
                team.id_card_no2 = id_card_no2;
                team.occupation2 = occupation2;
                team.passport_no2 = passport_no2;
                team.nationality2 = nationality2;
                team.driver_license2 = driver_license2;
                team.racing_license2 = racing_license2;
                team.mobile2 = mobile2;
                team.mail2 = mail2;
                team.address2 = address2;
                team.image2 = image2;
                //车信息
                team.manufacturer = manufacturer;
                team.car_type = car_type;
                team.color = color;
                team.engine_no = engine_no;
                team.insurance_no = insurance_no;
                team.drive_no = drive_no;
                team.exhaust = exhaust;
                team.groups = groups;
                team.chassis_no = chassis_no;
                team.person_no = person_no;
                //紧急联系人信息
                team.name3 = name3;
                team.relation = relation;
                team.telephone3 = telephone3;
                team.mobile3 = mobile3;

                // The two image names are joined with a semicolon and any dangling semicolon is
                // trimmed. a.jpg and b.jpg give a.jpg;b.jpg, an empty first name gives b.jpg, and
                // an empty second name gives a.jpg. Two empty names give an empty string, because
                // Substring(1) cuts the lone semicolon.
                string imgStr = image1 +";"+ image2;
                if (image1 == "")
                {
                    imgStr = imgStr.Substring(1);
                }
                else if (image2 == "")
                {
                    imgStr = imgStr.Substring(0, imgStr.Length-1);
                }

                // A positive result is taken as the new car team id and used in the folder name.
                // Zero or negative results skip the file work and are returned as they are.
                int returnResult = new SportsProxy().AddCarteamEnroll(active_id, team);

                if (returnResult > 0)
                {
                    // Unlike AddEnroll, the activity part of the folder name is a fixed name
                    // rather than a form field. The path has only two levels, activity and car
                    // team, and gets the same character swaps.
                    string dirName = "活动ID：" + active_id + "(" + "七彩云南国际汽车拉力赛" + ")" + "\\" + "车队ID：" + returnResult + "(" + team_name+ ")" + "\\";
                    dirName = dirName.Replace("/", "_").Replace(":", "：").Replace("*", "_").Replace("?", "？").Replace("\"", "“").Replace("<", "《").Replace(">", "》").Replace("|", "_");

                    //1、创建文件夹
                    string saveDir = uploadfilePath + dirName;
                    bool saveDirInUpload = IsInsideFolder(saveDir, uploadfilePath);
                    if (saveDirInUpload && !Directory.Exists(saveDir))
                    {
                        Directory.CreateDirectory(saveDir);
                    }

                    if (!String.IsNullOrEmpty(imgStr))
                    {
                        //2、拷贝图片
                        string[] imgArray = imgStr.Split(new char[1] { ';' });
                        // Each name goes through the same checks as in AddEnroll: no separators,
                        // both paths inside their folders, and an existing source file. It is then
                        // moved with overwrite.
                        foreach (string item in imgArray)
                        {
                            string filePath = saveDir + item;
                            string tempFilePath = uploadfilePath + item;

                            if (saveDirInUpload && item.IndexOfAny(new char[] { '\\', '/' }) < 0
                                && IsInsideFolder(tempFilePath, uploadfilePath) && IsInsideFolder(filePath, saveDir)
                                && File.Exists(tempFilePath))
                            {
                                File.Copy(tempFilePath, filePath, true);
                                File.Delete(tempFilePath);
                            }
                        }
                    }
                }

       
                AjaxResponse(myResponse, returnResult.ToString());

            }
            else if (Request.Form["Action"] == "GetCarInfo")
            {

                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                int user_id = user_token_info.user_id;
                int car_team_id = Convert.ToInt32(Request.Form["car_team_id"]);

                SportsProxy sportsProxy = new SportsProxy();
                // The car team record is requested by activity id, the signed-in user id and
                // car_team_id. Only its img_path is rewritten before it is sent as JSON.
                string returnResult = sportsProxy.GetCarInfo(active_id, user_id, car_team_id);

                if (String.IsNullOrEmpty(returnResult))
                {
                    AjaxResponse(myResponse, "", true);
                    return;
                }

                CatTeamList catTeamList = null;

                if (!String.IsNullOrEmpty(returnResult))
                    catTeamList = JsonConvert.DeserializeObject<CatTeamList>(returnResult);

                if (catTeamList != null)
                {
                    catTeamList.img_path = ImgStrToURLPath(catTeamList.img_path);

                    AjaxResponse(myResponse, JsonConvert.SerializeObject(catTeamList),true);
                    return;
                }

                AjaxResponse(myResponse, "", true);
                return;


            }
            else if (Request.Form["Action"] == "HeartBeat")
            {

                int userId = user_token_info.user_id;

                if (String.IsNullOrEmpty(userId.ToString()))
                {
                    AjaxResponse(myResponse, "-1");
                }
                // HeatBit is called with the signed-in user id, and its integer result becomes the
                // plain-text reply.
                int returnResult = (new UserProxy()).HeatBit(user_token_info.user_id);
                AjaxResponse(myResponse, returnResult+"");

            }else if (Request.Form["Action"] == "Sign")
            {
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                // Sign passes a fixed third argument of 1 to ShareProxy.Sign, and a null reply
                // becomes an empty body.
                string returnResult= (new ShareProxy()).Sign(user_token_info.user_id, active_id, 1);
                AjaxResponse(myResponse, returnResult == null ? "" : returnResult);

            }else if(Request.Form["Action"] == "AddActiveInfo"){
               // Unlike most branches, the text fields here are read without ToString, so missing
               // ones reach the proxy as null instead of throwing.
               int active_id = Convert.ToInt32(Request.Form["active_id"]);
               string active_imgurl = Request.Form["active_imgurl"];
               string company = Request.Form["company"];
               string remark = Request.Form["remark"];
               string author_name = Request.Form["author_name"];
               int author_type = Convert.ToInt32(Request.Form["author_type"]);
               int group_com_type = Convert.ToInt32(Request.Form["group_com_type"]);

               AddActiveInfo addActiveInfo = new AddActiveInfo();
               addActiveInfo.active_id = active_id;
               addActiveInfo.active_imgurl = active_imgurl;
               addActiveInfo.company = company;
               addActiveInfo.remark = remark;
               addActiveInfo.author_name = author_name;
               addActiveInfo.author_type = author_type;
               addActiveInfo.group_com_type = group_com_type;

                int returnResult = (new ShareProxy()).AddActiveInfo(user_token_info.user_id, addActiveInfo);
                AjaxResponse(myResponse, returnResult + "");

            }else if (Request.Form["Action"] == "GetEndActiveTimeUniversal")
            {
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                // This and the following ShareProxy branches turn a null reply into an empty body
                // before writing, as AjaxResponse would itself.
                string returnResult = (new ShareProxy()).GetEndActiveTimeUniversal(active_id);
                AjaxResponse(myResponse, returnResult==null?"":returnResult);

            }else if (Request.Form["Action"] == "GetActiveList")
            {
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                int author_type = Convert.ToInt32(Request.Form["author_type"]);
                int group_com_type = Convert.ToInt32(Request.Form["group_com_type"]);
                string returnResult = (new ShareProxy()).GetActiveList(active_id, author_type, group_com_type);
                AjaxResponse(myResponse, returnResult == null ? "" : returnResult);
            
            }else if (Request.Form["Action"] == "CheckFirstOneByDay")
            {
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                int user_id = user_token_info.user_id;
                int returnResult = (new ShareProxy()).CheckFirstOneByDay(user_id, active_id);
                AjaxResponse(myResponse, returnResult + "");

            }else if (Request.Form["Action"] == "GetActiveInfo")
            {
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                int product_no = Convert.ToInt32(Request.Form["product_no"]);

                string returnResult = (new ShareProxy()).GetActiveInfo(product_no, active_id);
                // GetActiveInfo takes the product number first and the activity id second, the
                // reverse of the order in which they are read.
                AjaxResponse(myResponse, returnResult == null ? "" : returnResult);

            }else if (Request.Form["Action"] == "ShareUniversal")
            {
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                int user_id = user_token_info.user_id;

                string returnResult = (new ShareProxy()).ShareUniversal(user_id, active_id);
                AjaxResponse(myResponse, returnResult == null ? "" : returnResult);

            }else if (Request.Form["Action"] == "FabulousUniversal")
            {
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                int product_no = Convert.ToInt32(Request.Form["product_no"]);
                int user_id = user_token_info.user_id;

                string returnResult = (new ShareProxy()).FabulousUniversal(user_id, active_id, product_no);
                AjaxResponse(myResponse, returnResult == null ? "" : returnResult);

            }else if (Request.Form["Action"] == "GetLotteryCount")
            {
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                int user_id = user_token_info.user_id;

                int returnResult = (new ShareProxy()).GetLotteryCount(user_id, active_id);
                AjaxResponse(myResponse, returnResult+"");

            }else if (Request.Form["Action"] == "awardRotate") {
                
                // A draw runs only when GetLuckUserInfo returns a positive value for this user and
                // activity; otherwise the reply is -7.
                string outputStr = "";
                string prize_name = "";

                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                int user_id = user_token_info.user_id;

                if ((new SportsProxy()).GetLuckUserInfo(user_id, active_id)>0)
                {
                    
                    // LuckDraw receives the Number and Chance settings, converted at this moment.
                    // A reply without a comma is passed straight to the client as a status. A
                    // reply with a comma is read as a prize case, a comma and a count.
                    string returnResult = (new SportsProxy()).LuckDraw(user_id, active_id, Convert.ToInt32(Number), Convert.ToInt32(Chance));

                    if (!returnResult.Contains(","))
                    {
                        AjaxResponse(myResponse, returnResult);
                        return;
                    }
                    else
                    {
                        string[] prizeResult = returnResult.Split(',');
                        // A non-numeric first part throws FormatException, which this branch does
                        // not catch.
                        int caseNum = Convert.ToInt32(prizeResult[0]);

                        // Cases of 7 and below take the win-recording path. Values 1 to 7 each
                        // pick a fixed prize name, while zero or negative values leave prize_name
                        // empty and still create a record.
                        if (caseNum <= 7)
                        {
                            switch (caseNum)
                            {

                                case 1:
                                    prize_name = "福利购";
                                    break;
                                case 2:
                                    prize_name = "护肤套装";
                                    break;
                                case 3:
                                    prize_name = "洗面奶";
                                    break;
                                case 4:
                                    prize_name = "茅台酒";
                                    break;
                                case 5:
                                    prize_name = "签名足球";
                                    break;
                                case 6:
                                    prize_name = "补水面膜";
                                    break;
                                case 7:
                                    prize_name = "本田车模";
                                    break;
                            }

                            user_active_win user_Active_Win = new user_active_win();
                            user_Active_Win.user_id = user_id;
                            user_Active_Win.active_id = active_id;
                            user_Active_Win.prize_name = prize_name;
                            // A win record is added before answering. A result of -1 from
                            // Adduser_active_win ends the branch with -1; any other result becomes
                            // the third part of the reply.
                            int sign = new SportsProxy().Adduser_active_win(user_Active_Win);


                            if (sign == -1)
                            {
                                AjaxResponse(myResponse, sign.ToString());
                                return;
                            }

                            // Case and count are clamped to at least zero. For a draw reply of 4,2
                            // and a record result of 15, the client receives 4,2,15.
                            if (caseNum < 0)
                            {
                                caseNum = 0;
                            }

                            int apngSum = Convert.ToInt32(prizeResult[1]);
                            if (apngSum < 0)
                            {
                                apngSum = 0;
                            }
                            outputStr = caseNum+","+ apngSum + ","+sign;

                        }
                        else
                        {
                            // Cases above 7 create no win record and send 0 as the third part, so
                            // a draw reply of 9,3 yields 9,3,0.
                            if (caseNum < 0)
                            {
                                caseNum = 0;
                            }

                            int apngSum = Convert.ToInt32(prizeResult[1]);
                            if (apngSum < 0)
                            {
                                apngSum = 0;
                            }

                            outputStr = caseNum + "," + apngSum + "," + 0;

                        }

                        AjaxResponse(myResponse, outputStr);
                    }

                }
                else
                {
                    outputStr = "-7";
                    AjaxResponse(myResponse, outputStr);

                }
            }else if (Request.Form["Action"] == "Updtuser_active_win")
            {

                // The delivery details are written to the win record named by win_id, tagged with
                // the signed-in user id. All four text fields are required.
                int win_id = Convert.ToInt32(Request.Form["win_id"]);
                string user_name = Request.Form["user_name"].ToString();
                string phone = Request.Form["phone"].ToString();
                string address = Request.Form["address"].ToString();
                string remark = Request.Form["remark"].ToString();

                user_active_win user_Active_win = new user_active_win();
                user_Active_win.win_id = win_id;
                user_Active_win.user_id = user_token_info.user_id;
                user_Active_win.user_name = user_name;
                user_Active_win.phone = phone;
                user_Active_win.address = address;
                user_Active_win.remark = remark;
  
                SportsProxy sportsProxy = new SportsProxy();

                int result = sportsProxy.Updtuser_active_win(user_Active_win);
                AjaxResponse(myResponse, result.ToString());

            }else if (Request.Form["Action"] == "UploadImages")
            {
                //上传头像方法
                string images = Request.Form["imagesCode"].ToString();
                // Width, height and type arrive as text and are parsed inside ImageHandle, so
                // invalid numbers throw there and are not caught.
                string imgWidth = Request.Form["imgWidth"].ToString();
                string imgHight = Request.Form["imgHight"].ToString();
                string imgType = Request.Form["imgType"].ToString();
                AjaxResponse(myResponse, ImageHandle(images, imgWidth, imgHight, imgType));

            }else if (Request.Form["Action"] == "GetDonationList")
            {
                //获取捐赠排行榜信息
                int fund_id = Convert.ToInt32(Request.Form["fund_id"]);
                int page = Convert.ToInt32(Request.Form["page"]);
                int count = Convert.ToInt32(Request.Form["count"]);
                int user_id = user_token_info.user_id;

                string returnResult = (new SportsProxy()).GetDonationList(fund_id,page,count);
                AjaxResponse(myResponse, returnResult==null?"":returnResult);

            }else if (Request.Form["Action"] == "SubmissionDonations")
            {
                //单笔捐款
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                // total_fee is one string used in three places: Convert.ToDecimal for the order
                // and the donation, and int.Parse for the payment request. A whole number such as
                // 500 therefore yields 500 in all three.
                string total_fee = Request.Form["total_fee"].ToString();
                string product_name = Request.Form["product_name"];
                string u_name = Request.Form["u_name"];
                int fund_id = Convert.ToInt32(Request.Form["fund_id"]);
                // anonymity is stored as the posted integer, with 0 when the field is absent.
                int anonymity = Convert.ToInt32(Request.Form["anonymity"]);

                // One generated trade number is shared by the order, the donation and the payment
                // request, so all three refer to the same trade.
                String out_trade_no = WxPayAPI.WxPayApi.GenerateOutTradeNo();


                //构建订单
                ordersModel order = new ordersModel();
                order.out_trade_no = out_trade_no;
                order.transaction_id = "";
                order.user_id = user_token_info.user_id;
                order.total_fee = Convert.ToDecimal(total_fee);
                order.time_end = null;
                order.bill_last_time = null;
                order.product_name = product_name;
                // The order's u_name and contact fields are left empty while the donation keeps
                // the name from the form, and the order's product_desc repeats product_name.
                order.u_name = "";
                order.product_address = "";
                order.product_tel = "";
                order.product_desc = product_name;

                //构建捐赠记录
                donation donation = new donation();
                donation.out_trade_no = out_trade_no;
                donation.user_id = user_token_info.user_id;
                donation.fund_id = fund_id;
                donation.u_name = u_name;
                donation.money = Convert.ToDecimal(total_fee);
                donation.anonymity = anonymity;

                // The order and the donation are stored first. Any result other than 1 is sent
                // back and no payment parameters are built.
                int returnResult = (new SportsProxy()).SubmissionDonations(active_id, order, donation);

                if (returnResult != 1)
                {
                    AjaxResponse(myResponse, returnResult + "");
                    return;
                }

                //获取用户openID
                UserProxy userProxy = new UserProxy();
                // The payer's WeChat openid comes from the WeChat record bound to the signed-in
                // user.
                WechatUsers wechatUsers = JsonConvert.DeserializeObject<WechatUsers>(userProxy.QueryWechatUsersByUserID(user_token_info.user_id));

                //通过openID和订单号获取微信预支付ID
                JsApiPay jsApiPay = new JsApiPay(this);
                jsApiPay.openid = wechatUsers.openid;
                jsApiPay.total_fee = int.Parse(total_fee);
                jsApiPay.out_trade_no = out_trade_no;
                jsApiPay.productName = product_name;
                // attach carries the fixed type 10, the activity id, the product name and the user
                // id, separated by vertical bars. A vertical bar inside product_name therefore
                // adds a field.
                jsApiPay.attach = (10) + "|" + active_id + "|" + product_name + "|" + user_token_info.user_id;

                //获取JsApi调起参数
                try
                {
                    // GetUnifiedOrderResult runs before GetJsApiParameters. An exception from
                    // either is logged with its message, source and stack trace and answered with
                    // -1.
                    jsApiPay.GetUnifiedOrderResult();

                    String wxJsApiParam = jsApiPay.GetJsApiParameters(out_trade_no, total_fee);//JSON数据
                    Log.Debug(this.GetType().ToString(), "wxJsApiParam : " + wxJsApiParam);

                    // The JSAPI parameters are logged at debug level and sent as JSON for the
                    // client to start payment with.
                    AjaxResponse(myResponse, wxJsApiParam,true);

                }
                catch (Exception ex)
                {
                    Log.Error(this.GetType().ToString(), "JsApiPayPage下单失败：ex.Message=" + ex.Message
                        + "|ex.Source=" + ex.Source + "|ex.StackTrace=" + ex.StackTrace);

                    AjaxResponse(myResponse, "-1");
                    return;

                }

            }else if (Request.Form["Action"] == "GetDonationPublicity")
            {
                //获取募捐公示信息
                int type = Convert.ToInt32(Request.Form["type"]);
                int page = Convert.ToInt32(Request.Form["page"]);
                int count = Convert.ToInt32(Request.Form["count"]);
                string returnResult = (new SportsProxy()).GetDonationPublicity(type, page, count);
                AjaxResponse(myResponse, returnResult == null ? "" : returnResult);

            }else if (Request.Form["Action"] == "CheckActivityTime")
            {
                //检查活动时间
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                int returnResult = (new SportsProxy()).CheckActivityTime(active_id);
                AjaxResponse(myResponse, returnResult + "");

            }else if (Request.Form["Action"] == "BuyProduct")
            {
                // The whole purchase branch is in one try block. Any exception, including a
                // missing field or a non-numeric total_fee, is logged and answered with -1.
                try
                {
                    //购买
                    string name = Request.Form["name"].ToString();

                    string tel = Request.Form["tel"].ToString();

                    string address = Request.Form["address"].ToString();

                    string productName = Request.Form["productName"].ToString();

                    string total_fee = Request.Form["total_fee"].ToString();

                    //分享回馈相关
                    string productDesc= Request.Form["product_desc"].ToString();

                    String out_trade_no = WxPayAPI.WxPayApi.GenerateOutTradeNo();

                    int user_id = user_token_info.user_id;

                    //检查金额
                    bool sign = false;
                    // Only product names containing one of two keywords can be bought, each with
                    // its own minimum: total_fee must be at least product1 or product2 times 100.
                    // A name matching neither, or an amount below the minimum, gets -2. The branch
                    // then ends because sign stays false.
                    if (productName.Contains("茅台"))
                    {
                        if (int.Parse(total_fee) < product1 * 100)
                        {
                            AjaxResponse(myResponse, "-2");
 
                        }else
                        {
                            sign = true;
                        }                        
                    }
                    else if (productName.Contains("洁面乳"))
                    {
                        if (int.Parse(total_fee) < product2 * 100)
                        {
                            AjaxResponse(myResponse, "-2");

                        }else
                        {
                            sign = true;
                        }
                    }
                    else
                    {
                        AjaxResponse(myResponse, "-2");
                    }


                    if (sign)
                    {

                        // voteType, active_id and product_no are read as text only after the
                        // amount check has passed.
                        string voteType = Request.Form["voteType"].ToString();

                        string active_id = Request.Form["active_id"].ToString();

                        string product_no = Request.Form["product_no"].ToString();

    

                        // The order starts as type 1 with payment status 0, the current time and
                        // an empty transaction id. total_fee is stored as the int.Parse result.
                        ordersModel ordersModel = new ordersModel();
                        ordersModel.bill_last_time= null;
                        ordersModel.order_type = 1;
                        ordersModel.out_trade_no = out_trade_no;
                        ordersModel.product_address = address;
                        ordersModel.product_name = productName;
                        ordersModel.product_tel = tel;
                        ordersModel.time_end = null;
                        ordersModel.total_fee = int.Parse(total_fee);
                        ordersModel.trade_create_time = DateTime.Now;
                        ordersModel.trade_pay_status = 0;
                        ordersModel.transaction_id = "";
                        ordersModel.user_id = user_id;
                        ordersModel.u_name = name;
                        ordersModel.product_desc = productDesc;

                        //添加订单，生成订单表
                        ShareProxy shareProxy = new ShareProxy();



                        // checkFirst defaults to 1, so only voteType 0 or 1 depends on
                        // CheckTPtime. Any other voteType goes straight to order creation.
                        int checkFirst = 1;
                        //fabulous类型分享，不可以购买; share类型不做验证
                        if (voteType == "0" || voteType == "1")
                        {
                            //验证 订单 和 购票 时间差
                            checkFirst = shareProxy.CheckTPtime(int.Parse(active_id));
                        }


                        if (checkFirst == 1)
                        {
                            shareProxy = new ShareProxy();
                            // AddOrders replies with a ResultModel in JSON. Code -1 stops with -1;
                            // any other code goes on to the WeChat Pay step.
                            ResultModel resultModel = JsonConvert.DeserializeObject<ResultModel>(shareProxy.AddOrders(ordersModel));
                            if (resultModel.code == -1)
                            {
                                AjaxResponse(myResponse, -1 + "");
                            }
                            else
                            {
                                //获取用户openID
                                UserProxy userProxy = new UserProxy();
                                WechatUsers wechatUsers = JsonConvert.DeserializeObject<WechatUsers>(userProxy.QueryWechatUsersByUserID(user_id));

                                //通过openID和订单号获取微信预支付ID
                                JsApiPay jsApiPay = new JsApiPay(this);
                                jsApiPay.openid = wechatUsers.openid;
                                jsApiPay.total_fee = int.Parse(total_fee);
                                jsApiPay.out_trade_no = out_trade_no;
                                jsApiPay.productName = productName;
                                // attach carries voteType, the activity id, the product number and
                                // the user id separated by vertical bars. It uses the same layout
                                // as the donation branch, but with voteType in the first field.
                                jsApiPay.attach = (voteType) + "|" + active_id + "|" + product_no + "|" + user_id;

                                //获取JsApi调起参数
                                try
                                {
                                    jsApiPay.GetUnifiedOrderResult();

                                    String wxJsApiParam = jsApiPay.GetJsApiParameters(out_trade_no,total_fee);//JSON数据
                                    Log.Info(this.GetType().ToString(), "wxJsApiParam : " + wxJsApiParam);

                                    AjaxResponse(myResponse, wxJsApiParam,true);

                                }
                                catch (Exception ex)
                                {
                                    Log.Error(this.GetType().ToString(), "JsApiPayPage下单失败：ex.Message=" + ex.Message
                                        + "|ex.Source=" + ex.Source + "|ex.StackTrace=" + ex.StackTrace);

                                    AjaxResponse(myResponse, "-1");
                                    return;

                                }
 
                            }
                        }else
                        {
                            // A CheckTPtime result other than 1 refuses the purchase with -1
                            // before any order is stored.
                            AjaxResponse(myResponse, "-1");
                        }

                    }
                }
                catch (Exception ex)
                {
                    Log.Error("===========", "ex.Message=" + ex.Message + "|ex.Source=" + ex.Source + "|ex.StackTrace=" + ex.StackTrace);
                    AjaxResponse(myResponse, "-1");
                }
            }else if (Request.Form["Action"] == "GetOrderInfo")
            {
                //查询订单
                string out_trade_no = Request.Form["out_trade_no"].ToString();

                //分享回馈相关
                string returnResult = (new ShareProxy()).GetOrderInfo(out_trade_no);
                AjaxResponse(myResponse, returnResult == null ? "" : returnResult);

            }else if (Request.Form["Action"] == "ReturnGoods")
            {
                //退货
                string out_trade_no = Request.Form["out_trade_no"].ToString();
                // A return needs the trade number plus the phone and name from the form.
                // ReturnGoods decides whether it is allowed, and any result other than 1 is sent
                // back unchanged.
                string phone = Request.Form["phone"].ToString();
                string u_name = Request.Form["u_name"].ToString();
                ShareProxy shareProxy = new ShareProxy();
                //检查订单状态的合法性 检查上架
                int returnResult = shareProxy.ReturnGoods(out_trade_no, phone, u_name);

                if (returnResult == 1)
                {
                    //修改订单状态为已退货
                    orderListShow orderListShow = JsonConvert.DeserializeObject<orderListShow>(shareProxy.GetOrderInfo(out_trade_no));
                    // On 1, the first order in the looked-up list is used. Only an order with
                    // payment status 1 is moved to status 2 through UpdateOrders. Any other
                    // status, or an update answering code -1, gives -1.
                    ordersModel orderInfo = orderListShow.list[0];
                    if (orderInfo.trade_pay_status == 1)
                    {
                        orderInfo.trade_pay_status = 2;
                        ResultModel resultModel = JsonConvert.DeserializeObject<ResultModel>(shareProxy.UpdateOrders(orderInfo));
                        if (resultModel.code != -1)
                        {
                            AjaxResponse(myResponse, "1");
                        }
                        else
                        {
                            AjaxResponse(myResponse, "-1");

                        }
                    }else
                    {
                        AjaxResponse(myResponse, "-1");
                    }
                }else
                {
                    AjaxResponse(myResponse, returnResult+"");
                }


            }else if (Request.Form["Action"] == "GetOrdersList")
            {
                //根据userid获取订单列表                 
                string returnResult = (new ShareProxy()).GetOrdersList(user_token_info.user_id);
                // Orders are listed for the signed-in user only; no paging fields are read.
                AjaxResponse(myResponse, returnResult == null ? "" : returnResult);

            }else if (Request.Form["Action"] == "CheckTPtime")
            {
                //检查订单 购票时间 强验证
  
                int active_id = Convert.ToInt32(Request.Form["active_id"]);
                int returnResult = (new ShareProxy()).CheckTPtime(active_id);
                AjaxResponse(myResponse, returnResult + "");
            }
            else
            {
                AjaxResponse(myResponse, "missing Action");
            }
        }

        #region NetHelper

        /// <summary>
        /// Rewrites each img_path of an activity list with ImgStrToURLPath and serializes the list;
        /// a null list gives an empty string. It shares its name with the overload for ActiveList
        /// items below.
        /// </summary>
        public string ActiveList4ImgPath(List<ActivityModel> list)
        {
            if (list == null)
                return "";

            for (int i = 0; i < list.Count; i++)
            {
                list[i].img_path = ImgStrToURLPath(list[i].img_path);
            }

            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Applies the same conversion to ActivityChildModel lists; ActiveList and
        /// GetSubActivityByID call it after setting actStatus.
        /// </summary>
        public string ActiveChildList4ImgPath(List<ActivityChildModel> list)
        {
            if (list == null)
                return "";

            for (int i = 0; i < list.Count; i++)
            {
                list[i].img_path = ImgStrToURLPath(list[i].img_path);
            }

            return JsonConvert.SerializeObject(list);
        }

        public string InfomationNewsList4ImgPath(List<InfomationNews> list)
        {
            if (list == null)
                return "";

            for (int i = 0; i < list.Count; i++)
            {
                InfomationNews model = list[i];

                string img = model.title_img_path;
                if (!String.IsNullOrEmpty(img))
                {
                    //"/fundsPicture/202001/43a0a1ffdb48434f9e70f3fb89e0407b.png@/fundsPicture/202001/4a2761b3406e4f32bc3a72a8bf5fb582.png"
                    if (img.Length > 5)
                    {
                        img = imgServiceForPublic + "cesaimgs//" + img;
                        model.title_img_path = img;
                    }
                }

                list[i] = model;

            }

            return JsonConvert.SerializeObject(list);

        }

        /// <summary>
        /// Rewrites the title_img_path of each DatumModel with ImgStrToURLPath; a null list gives
        /// an empty string.
        /// </summary>
        public string Datum4ImgPath(List<DatumModel> list)
        {
            if (list == null)
                return "";

            for (int i = 0; i < list.Count; i++)
            {
                list[i].title_img_path = ImgStrToURLPath(list[i].title_img_path);
            }

            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Overload for ActiveList items. Its own check for more than 5 characters matches the one
        /// inside ImgStrToURLPath, so values of 5 characters or fewer are kept either way.
        /// </summary>
        public string ActiveList4ImgPath(List<ActiveList> list)
        {
            if (list == null)
                return "";

            for (int i = 0; i < list.Count; i++)
            {
                ActiveList model = list[i];

                string img = model.img_path;
                if (!String.IsNullOrEmpty(img))
                {
                    //"/fundsPicture/202001/43a0a1ffdb48434f9e70f3fb89e0407b.png@/fundsPicture/202001/4a2761b3406e4f32bc3a72a8bf5fb582.png"
                    if (img.Length > 5)
                    {                        
                        model.img_path = ImgStrToURLPath(model.img_path);
                    }
                }

                list[i] = model;

            }

            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Probes a URL with a GET and returns true only for HTTP 200. GetResponse throws
        /// WebException for error statuses, network failures and the 5 second timeout, and every
        /// such case ends in the catch with false. The response is closed without reading its body.
        /// </summary>
        private bool CheckNet(string url)
        {
            HttpWebResponse response = null;
            bool result = false;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                request.KeepAlive = true;
                request.ProtocolVersion = HttpVersion.Version11;
                request.Method = "GET";
                request.Accept = "*/* ";
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/536.5 (KHTML, like Gecko) Chrome/19.0.1084.56 Safari/536.5";
                request.Referer = url;
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.Timeout = 5000;
                response = (HttpWebResponse)request.GetResponse();

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result = true;
                }
                

                if (response != null)
                    response.Close();

                return result;
            }
            catch (Exception)
            {
                if (response != null)
                    response.Close();

                return false;
            }

        }

        /// <summary>
        /// Downloads a URL with a GET and a 10 second timeout and decodes the body as UTF-8,
        /// whatever charset the server declares. A non-200 success status returns null through the
        /// normal path. Error statuses, timeouts and other failures return null through the catch.
        /// The reader, stream and response are closed on both paths.
        /// </summary>
        private string ProcessItemToString(string URL)
        {
            HttpWebResponse response = null;
            Stream responseStream = null;
            StreamReader streamReader = null;
            string temp = null;
            try
            {
                //1、生成WebRequest的实例，同时根据url确定它的实际类型为HttpWebRequest
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
                request.KeepAlive = true;
                request.ProtocolVersion = HttpVersion.Version11;
                request.Method = "GET";
                request.Accept = "*/* ";
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/536.5 (KHTML, like Gecko) Chrome/19.0.1084.56 Safari/536.5";
                request.Referer = URL;
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.Timeout = 10000;
                //2、接收从互联网上响应的数据流
                response = (HttpWebResponse)request.GetResponse();
                
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    responseStream = response.GetResponseStream();
                    //3、实例化StreamReader对象，并按UTF8编码
                    streamReader = new StreamReader(responseStream, Encoding.UTF8);
                    //4、读取数据
                    temp = streamReader.ReadToEnd();
                }

                

                if (streamReader != null)
                    streamReader.Close();
                if (responseStream != null)
                    responseStream.Close();
                if (response != null)
                    response.Close();

                return temp;
            }
            catch (Exception)
            {
                if (streamReader != null)
                    streamReader.Close();
                if (responseStream != null)
                    responseStream.Close();
                if (response != null)
                    response.Close();

                return null;
            }

        }

        // param1: HttpResponse param2: result param3: isJson=false
        private void AjaxResponse(HttpResponse myResponse, string result, bool isJson = false)
        {
            // Writes one reply for a branch. A null result becomes an empty body, and isJson adds
            // a JSON content type header. Buffered output is cleared before the result is written.
            // CompleteRequest makes ASP.NET skip the remaining pipeline events but does not end
            // the calling method, so Page_Load keeps running unless the branch returns.
            if (result == null)
            {
                result = "";
            }

            if (isJson)
            {
                myResponse.AddHeader("Content-Type", "application/json;charset=UTF-8");
            }

            myResponse.Clear();
            myResponse.Buffer = true;
            myResponse.Write(result);
            HttpContext.Current.ApplicationInstance.CompleteRequest(); //页面执行阶段：管道事件处理完成
        }

        /// <summary>
        /// Returns false when no ticket_token cookie is sent. Otherwise UserProxy.VerifyTokenInfo
        /// checks the cookie value and the result is stored in user_token_info; null counts as not
        /// accepted.
        /// </summary>
        private bool VerifyTokenInfo()
        {
            if (Request.Cookies["ticket_token"] == null)
            {
                return false;
            }

            UserProxy up = new UserProxy();
            user_token_info = up.VerifyTokenInfo(Request.Cookies["ticket_token"].Value);

            if (user_token_info == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Redirects the browser to the sign-in address that WechatProxy builds from the encoded
        /// return string.
        /// </summary>
        private void WechatSignIn(string urlStr)
        {
            WechatProxy wechatProxy = new WechatProxy();
            Response.Redirect(wechatProxy.GetWechatRedirectUrlForActive(urlStr));
        }

        /// <summary>
        /// Parses text with DateTime.Parse under the current culture. Null, empty or unparseable
        /// text gives null instead of an exception.
        /// </summary>
        private Nullable<DateTime> StringToDateOrNull(string s)
        {
            Nullable<DateTime> result;

            if (String.IsNullOrEmpty(s))
            {
                result = null;
                return result;
            }

            try
            {
                result = DateTime.Parse(s);
            }
            catch
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Turns a semicolon-separated list of stored image paths into public URLs by putting
        /// imgServiceForPublic and cesaimgs// in front. Values of 5 characters or fewer come back
        /// untouched, empty entries are dropped by the split, and entries of 10 characters or fewer
        /// are kept without a prefix. For example, 2020/ab12345.jpg;x.png becomes base plus
        /// cesaimgs//2020/ab12345.jpg;x.png, since x.png has only five characters.
        /// </summary>
        private string ImgStrToURLPath(string s)
        {

            if (!String.IsNullOrEmpty(s))
            {
                if (s.Length>5)
                {
                    List<string> pathList = new List<string>(s.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries));

                    for (int i = 0; i < pathList.Count; i++)
                    {
                        if (!String.IsNullOrEmpty(pathList[i]))
                        {
                            if (pathList[i].Length>10)
                            {
                                pathList[i] = imgServiceForPublic + "cesaimgs//" + pathList[i];
                            }

                        }
                    }
                    return string.Join(";", pathList.ToArray());
                }else
                {
                    return s;
                }

            }

            return s;
        }

        /// <summary>
        /// Tells whether a path resolves to a location inside a folder. Both go through
        /// Path.GetFullPath, so relative parts such as two dots are resolved first. A separator is
        /// appended to the folder so that a sibling such as userimg2 is not taken as inside
        /// userimg. The comparison ignores case, and any exception from GetFullPath, such as for
        /// invalid characters, gives false.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            try
            {
                string root = Path.GetFullPath(folder);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    root += Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        //获取时间戳
        public static string GetTimeStamp()
        {
            // Returns the milliseconds between the Unix epoch and now as text. ToLocalTime treats
            // the 1970 date as UTC and shifts it to local time, so both sides of the subtraction
            // are local. Ticks are 100 ns each, hence the division by 10000. Callers use the value
            // for file and user names, so two calls within the same millisecond give the same
            // name.
            DateTime dt1 = DateTime.Now;
            DateTime dt2 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            return ((dt1.Ticks - dt2.Ticks) / 10000).ToString();
        }

        //base64字符串转换成图片
        //两种数据 ，一种图片路径，一种原始数据
        private string Base64StringToImage(string imgBase64StringOrPath)
        {
            //Bitmap.Save交给libgdiplus的路径不经MONO_IOMAP，反斜杠须换成本机分隔符
            string savePath = uploadfilePath.Replace('\\', Path.DirectorySeparatorChar);

            // Saves an uploaded image under uploadfilePath and returns only the file name. The
            // folder is created before any input check, so even an empty call creates it.
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            if (String.IsNullOrEmpty(imgBase64StringOrPath))
            {
                return "";
            }

            // Input shorter than 20 characters is returned unchanged instead of being decoded, so
            // a name from an earlier upload passes straight through.
            if (imgBase64StringOrPath.Length < 20)
            {
                return imgBase64StringOrPath;
            }

            try
            {
                //本地图片
                if (imgBase64StringOrPath.Contains("base64"))
                {
                    
                    // Text containing base64 is read as a data URL: the part after the first comma
                    // is decoded and the part before it picks the format. For example,
                    // data:image/png;base64 followed by data is saved as a timestamp name ending
                    // in .png. A header naming none of jpg, jpeg, jgp, png or bmp saves nothing
                    // and returns an empty name.
                    string[] imgArray = imgBase64StringOrPath.Split(new char[1] { ',' });
                    MemoryStream mstream = new MemoryStream(Convert.FromBase64String(imgArray[1]));
                    Bitmap bitmap = new Bitmap(mstream);
                    string fileName = "";

                    if (imgArray[0].ToLower().Contains("jpg") || imgArray[0].ToLower().Contains("jpeg") || imgArray[0].ToLower().Contains("jgp"))
                    {
                        fileName = GetTimeStamp() + ".jpg";
                        bitmap.Save(savePath + fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    if (imgArray[0].ToLower().Contains("png"))
                    {
                        fileName = GetTimeStamp() + ".png";
                        bitmap.Save(savePath + fileName, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    if (imgArray[0].ToLower().Contains("bmp"))
                    {
                        fileName = GetTimeStamp() + ".bmp";
                        bitmap.Save(savePath + fileName, System.Drawing.Imaging.ImageFormat.Bmp);
                    }

                    bitmap.Dispose();
                    mstream.Close();

                    return fileName;

                }
                else
                {
                    // Any other text is decoded as plain Base64 and always saved as JPEG under a
                    // .jpg name.
                    MemoryStream mstream = new MemoryStream(Convert.FromBase64String(imgBase64StringOrPath));
                    Bitmap bitmap = new Bitmap(mstream);
                    string fileName = GetTimeStamp() + ".jpg";
                    bitmap.Save(savePath + fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                    bitmap.Dispose();
                    mstream.Close();
                    return fileName;
                }
            }
            catch (Exception ex)
            {
                // Invalid Base64, data that is not an image, and save errors are logged and give
                // an empty string.
                LogHelper.Error("Base64StringToImage 转换失败\nException：" + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Reads a whole file as UTF-8 text and closes the reader before returning.
        /// </summary>
        private string MyReadTestTxt(string filePath)
        {
            StreamReader sr = new StreamReader(filePath, Encoding.UTF8);
            string returnData = sr.ReadToEnd();
            sr.Close();
            return returnData;
        }

        //上传图片方法
        private string ImageHandle(string imagesCode, string imgWidth, string imgHight, string imgType)
        {
            // Decodes a plain Base64 image and resizes it to fit inside imgWidth by imgHight,
            // keeping its aspect ratio. It saves the result under ~/uploadImage/ in the format
            // named by imgType and returns only the file name. Empty input returns an empty
            // string.
            if (imagesCode.Length > 0)
            {
                //上传过来的base64格式的图片编码
                string strPath = ""; //保存图片的路径
                DateTime epochStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
                long utc = DateTime.Now.Ticks - epochStart.Ticks;
                // The name is the tick count since the Unix epoch, in 100 ns units rather than the
                // milliseconds GetTimeStamp gives, so these names are numbers ten thousand times
                // larger.
                string picName = utc.ToString();

                // int.Parse and Convert.FromBase64String throw on bad input, and this method does
                // not catch them, so the exception leaves Page_Load.
                int imgW = int.Parse(imgWidth);
                int imgH = int.Parse(imgHight);

                byte[] arr = Convert.FromBase64String(imagesCode);

                // The using block disposes the memory stream, while both bitmaps are disposed
                // explicitly at the end. A save exception skips those Dispose calls.
                using (MemoryStream ms = new MemoryStream(arr))
                {
                    Bitmap bmp = new Bitmap(ms);
                    //生成图片方法
                    Bitmap _image = resizeImage(bmp, new Size(imgW, imgH));

                    //根据类型来生成各种类型图片
                    if (imgType.ToUpper().Contains("JPG")
                        || imgType.ToUpper().Contains("JPEG"))
                    {
                        // Types are tested by substring on the upper-cased text, in the order JPG
                        // or JPEG, BMP, GIF, PNG. A type matching none saves nothing, and the
                        // method returns an empty string.
                        strPath = picName + ".jpg";
                        _image.Save(Server.MapPath("~/uploadImage/" + picName + ".jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    else if (imgType.ToUpper().Contains("BMP"))
                    {
                        strPath = picName + ".bmp";
                        _image.Save(Server.MapPath("~/uploadImage/" + picName + ".bmp"), System.Drawing.Imaging.ImageFormat.Bmp);
                    }
                    else if (imgType.ToUpper().Contains("GIF"))
                    {
                        strPath = picName + ".gif";
                        _image.Save(Server.MapPath("~/uploadImage/" + picName + ".gif"), System.Drawing.Imaging.ImageFormat.Gif);
                    }
                    else if (imgType.ToUpper().Contains("PNG"))
                    {
                        strPath = picName + ".png";
                        _image.Save(Server.MapPath("~/uploadImage/" + picName + ".png"), System.Drawing.Imaging.ImageFormat.Png);
                    }
                    _image.Dispose();
                    bmp.Dispose();
                }

                return strPath;
                
            }
            else
            {
                return "";
            }

        }

        //重置图片大小
        private Bitmap resizeImage(Bitmap imgToResize, Size size)
        {
            //获取图片宽度
            int sourceWidth = imgToResize.Width;

            //获取图片高度
            int sourceHeight = imgToResize.Height;

            // Scales the image by one factor, the smaller of the width and height ratios, so the
            // result fits inside size. An 800 by 600 image in a 400 by 400 box gives ratios 0.5
            // and 0.667 and becomes 400 by 300. The factor is not capped at 1, so a 200 by 100
            // image in the same box grows to 400 by 200. A size with width or height 0 gives a
            // zero dimension, and the Bitmap constructor throws ArgumentException.
            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;
            //按比例缩小
            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);
            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;

            // The int cast truncates, so a scaled width of 333.9 pixels becomes 333.
            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);
            Bitmap b = new Bitmap(destWidth, destHeight);
            Graphics g = Graphics.FromImage(b);
            // Bicubic interpolation is used for the scaled drawing. The Graphics object is
            // disposed after drawing, and the returned bitmap is left for the caller, ImageHandle,
            // to dispose.
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            g.Dispose();
            return b;
        }

        #endregion
    }
}
