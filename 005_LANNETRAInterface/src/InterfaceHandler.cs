/*
 * Routes each request to a single service call, chosen by the last segment of its URL path, and
 * reads the call's arguments from the posted form fields. ProcessRequest converts those fields to
 * ints with Convert.ToInt32 or to model objects with JsonConvert, and creates a SportsService,
 * UsersService, OperationService or ActiveService for just that one call. It then hands the return
 * value to Reply, which clears the buffered output, sets the status and content type, and writes
 * the value as invariant-culture text. An exception thrown while parsing fields or inside a
 * service is caught once at the end, logged, and turned into a 500 JSON error. An unmatched
 * endpoint gets a 404 JSON error in the same shape.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using System.Web;
using LANNETRA.Model;
using LANNETRA.Service;
using Newtonsoft.Json;

namespace LANNETRA.Interface
{
    /// <summary>
    /// The back end that the proxies of LANNETRA.FrontProxy call: Interface + "/&lt;Endpoint&gt;" and
    /// ShareInterface + "/&lt;Endpoint&gt;". The endpoint is the last segment of the request path; the
    /// form fields are the ones the proxy sends. A reply is status 200 with the service method's
    /// return value as plain text (an int as its digits, null as an empty body). A service call
    /// that throws, or an unknown endpoint, gets a non-200 status and the body
    /// {"err_no":&lt;int&gt;,"err_msg":"&lt;text&gt;"}, which HttpWebResponseUtility.TransferResponse parses.
    /// </summary>
    public class InterfaceHandler : IHttpHandler
    {
        /// <summary>
        /// The handler has no instance fields and creates its service objects inside each request,
        /// so ASP.NET may serve later requests with this same instance.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            HttpRequest Request = context.Request;
            HttpResponse Response = context.Response;
            // Trailing slashes are trimmed first, so "/Interface/GetDatumList/" still yields
            // "GetDatumList" and not an empty endpoint. Only the last segment counts, so an
            // Interface path and a ShareInterface path that end in the same name reach the same
            // branch. The comparisons below are ordinal and case-sensitive.
            string path = Request.Path.TrimEnd('/');
            string endpoint = path.Substring(path.LastIndexOf('/') + 1);

            // Every branch shares these conversion rules. A form field that was not posted reads
            // as null, and Convert.ToInt32(null) gives 0, so an absent integer argument reaches
            // the service as 0. A present but non-numeric value such as "abc" throws a
            // FormatException and ends in the 500 reply of the catch block.
            try
            {
                //表单字段来自前端代理（JSON、用户输入的文字、微信昵称），不经ASP.NET的请求验证：
                //Request.Form会拒绝含"<"等字符的值
                NameValueCollection Form = Request.Unvalidated.Form;

                #region 赛事接口
                if (endpoint == "GetDatumList")
                {
                    int datum_type = Convert.ToInt32(Form["datum_type"]);
                    // character stays text and is null when the field is missing; page and count
                    // arrive as 0 in that case.
                    string character = Form["character"];
                    int page = Convert.ToInt32(Form["page"]);
                    int count = Convert.ToInt32(Form["count"]);
                    // The service result is written as text whatever its type. An int -1 becomes
                    // the body "-1" with status 200, so a failure that a service reports through
                    // its return value does not become an error status.
                    Reply(Response, new SportsService().GetDatumList(datum_type, character, page, count));
                }
                else if (endpoint == "GetRollPicture")
                {
                    //GET，无参数；轮播图在Redis中
                    Reply(Response, RedisLannetraCache.Instance.GetRollPicture());
                }
                else if (endpoint == "GetActiveByID")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    Reply(Response, new SportsService().GetActiveByID(active_id));
                }
                else if (endpoint == "GetDatumByID")
                {
                    int datum_id = Convert.ToInt32(Form["datum_id"]);
                    Reply(Response, new SportsService().GetDatumByID(datum_id));
                }
                else if (endpoint == "GetListPage")
                {
                    int datum_type = Convert.ToInt32(Form["datum_type"]);
                    Reply(Response, new SportsService().GetListPage(datum_type));
                }
                else if (endpoint == "GetDetailedList")
                {
                    int datum_id = Convert.ToInt32(Form["datum_id"]);
                    Reply(Response, new SportsService().GetDetailedList(datum_id));
                }
                else if (endpoint == "GetPhotoDetails")
                {
                    int datum_sub_no = Convert.ToInt32(Form["datum_sub_no"]);
                    Reply(Response, new SportsService().GetPhotoDetails(datum_sub_no));
                }
                else if (endpoint == "GetHomePageActivity")
                {
                    //GET，无参数
                    Reply(Response, new SportsService().GetHomePageActivity());
                }
                else if (endpoint == "GetActivities")
                {
                    int type = Convert.ToInt32(Form["type"]);
                    int page = Convert.ToInt32(Form["page"]);
                    int count = Convert.ToInt32(Form["count"]);
                    // The three filters stay strings and go to the service untouched, null for any
                    // that were not posted.
                    string activeType = Form["activeType"];
                    string activeTime = Form["activeTime"];
                    string activePlace = Form["activePlace"];
                    Reply(Response, new SportsService().GetActivities(type, page, count, activeType, activeTime, activePlace));
                }
                else if (endpoint == "GetActiveTypeAndPlace")
                {
                    //GET，无参数；活动类型和地点一起以ActiveInfo返回，页面原样交给浏览器
                    SportsService sportsService = new SportsService();
                    // Both lookups run before any check, so an exception from either one reaches
                    // the catch block and the reply is a 500 error.
                    string type = sportsService.GetActiveType();
                    string place = sportsService.GetActivePlace();
                    // A "-1" from either lookup wins over data from the other: a type of "-1" with
                    // a valid place list still replies only "-1".
                    if (type == "-1" || place == "-1")
                    {
                        Reply(Response, "-1");
                    }
                    else if (type == null && place == null)
                    {
                        // An empty body comes only when both are null. If just one is null, the
                        // else branch still builds an ActiveInfo with that list set to null.
                        Reply(Response, null);
                    }
                    else
                    {
                        ActiveInfo activeInfo = new ActiveInfo();
                        // type ?? "null" gives the deserializer the JSON literal null for a
                        // missing half, which yields a null list and does not pass a null string
                        // into DeserializeObject.
                        activeInfo.type = JsonConvert.DeserializeObject<List<ActiveType>>(type ?? "null");
                        activeInfo.place = JsonConvert.DeserializeObject<List<ActivePlace>>(place ?? "null");
                        // Both lists are serialized back as one ActiveInfo object, so the reply is
                        // a single JSON string that holds type and place together.
                        Reply(Response, JsonConvert.SerializeObject(activeInfo));
                    }
                }
                else if (endpoint == "GetInformationNews")
                {
                    int datum_type = Convert.ToInt32(Form["datum_type"]);
                    int page = Convert.ToInt32(Form["page"]);
                    int count = Convert.ToInt32(Form["count"]);
                    Reply(Response, new SportsService().GetInformationNews(datum_type, page, count));
                }
                else if (endpoint == "GetDatumByIDAndType")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    int datum_type = Convert.ToInt32(Form["datum_type"]);
                    int page = Convert.ToInt32(Form["page"]);
                    int count = Convert.ToInt32(Form["count"]);
                    Reply(Response, new SportsService().GetDatumByIDAndType(active_id, datum_type, page, count));
                }
                else if (endpoint == "GetSubActivityByID")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    int page = Convert.ToInt32(Form["page"]);
                    int count = Convert.ToInt32(Form["count"]);
                    Reply(Response, new SportsService().GetSubActivityByID(active_id, page, count));
                }
                else if (endpoint == "GetDatumDetail")
                {
                    //服务返回List，序列化为JSON；null仍为空
                    int datum_id = Convert.ToInt32(Form["datum_id"]);
                    List<Datum_detailModel> list = new SportsService().GetDatumDetail(datum_id);
                    Reply(Response, list == null ? null : JsonConvert.SerializeObject(list));
                }
                #endregion

                #region 用户报名接口
                else if (endpoint == "GetMyEnrollList")
                {
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int page = Convert.ToInt32(Form["page"]);
                    int count = Convert.ToInt32(Form["count"]);
                    Reply(Response, new SportsService().GetMyEnrollList(user_id, page, count));
                }
                else if (endpoint == "GetMyEnrollInfo")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    // team_id and phone are read even when the caller omits them; team_id then
                    // arrives as 0 and phone as null.
                    int team_id = Convert.ToInt32(Form["team_id"]);
                    string phone = Form["phone"];
                    Reply(Response, new SportsService().GetMyEnrollInfo(active_id, user_id, team_id, phone));
                }
                else if (endpoint == "GetMyTeamList")
                {
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int page = Convert.ToInt32(Form["page"]);
                    int count = Convert.ToInt32(Form["count"]);
                    Reply(Response, new SportsService().GetMyTeamList(user_id, page, count));
                }
                else if (endpoint == "GetMyTeamInfoByTeamID")
                {
                    int team_id = Convert.ToInt32(Form["team_id"]);
                    Reply(Response, new SportsService().GetMyTeamInfoByTeamID(team_id));
                }
                else if (endpoint == "CreateTeam")
                {
                    // The whole Team arrives as one JSON form field, teamStr. A malformed or
                    // missing string makes JsonConvert throw, and the caller gets the 500 error
                    // body.
                    Team t = JsonConvert.DeserializeObject<Team>(Form["teamStr"]);
                    Reply(Response, new SportsService().CreateTeam(t));
                }
                else if (endpoint == "GetInfo")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    int team_id = Convert.ToInt32(Form["team_id"]);
                    Reply(Response, new SportsService().GetInfo(active_id, team_id));
                }
                else if (endpoint == "AddEnroll")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    string phone = Form["phone"];
                    // AddEnroll takes three separate JSON objects plus plain fields. All of them
                    // are parsed before the service is called, so a bad value in any one field
                    // stops the request before the service runs.
                    Team_userModel tm = JsonConvert.DeserializeObject<Team_userModel>(Form["teamUserStr"]);
                    activity_enroll ae = JsonConvert.DeserializeObject<activity_enroll>(Form["activityEnrollStr"]);
                    Main_users mu = JsonConvert.DeserializeObject<Main_users>(Form["mainUserStr"]);
                    Reply(Response, new SportsService().AddEnroll(active_id, user_id, phone, tm, ae, mu));
                }
                else if (endpoint == "AddOpinion")
                {
                    // The Opinion is assembled field by field here, not deserialized. Only
                    // user_id, memo and phone_mail are set, and every other member keeps its
                    // default value.
                    Opinion o = new Opinion();
                    o.user_id = Convert.ToInt32(Form["user_id"]);
                    o.memo = Form["memo"];
                    o.phone_mail = Form["phone_mail"];
                    Reply(Response, new SportsService().AddOpinion(o));
                }
                else if (endpoint == "GetTeamByUserID")
                {
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    int page = Convert.ToInt32(Form["page"]);
                    int count = Convert.ToInt32(Form["count"]);
                    Reply(Response, new SportsService().GetTeamByUserID(user_id, active_id, page, count));
                }
                else if (endpoint == "GetTeambyTeam_id")
                {
                    int team_id = Convert.ToInt32(Form["team_id"]);
                    Reply(Response, new SportsService().GetTeambyTeam_id(team_id));
                }
                else if (endpoint == "CheckEnrollTime")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    Reply(Response, new SportsService().CheckEnrollTime(active_id));
                }
                else if (endpoint == "Addteamwork")
                {
                    string name = Form["name"];
                    string mail = Form["mail"];
                    string phone = Form["phone"];
                    string memo = Form["memo"];
                    // The four fields are forwarded as raw strings, each null when absent; no
                    // conversion can fail here.
                    Reply(Response, new SportsService().Addteamwork(name, mail, phone, memo));
                }
                #endregion

                #region 车队接口
                else if (endpoint == "GetCarInfo")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int car_team_id = Convert.ToInt32(Form["car_team_id"]);
                    Reply(Response, new SportsService().GetCarInfo(active_id, user_id, car_team_id));
                }
                else if (endpoint == "AddCarteamEnroll")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    // The endpoint name AddCarteamEnroll differs from the service method it calls,
                    // AddCarteam, so a search for one name will not find the other.
                    Car_team ct = JsonConvert.DeserializeObject<Car_team>(Form["ctStr"]);
                    Reply(Response, new SportsService().AddCarteam(active_id, ct));
                }
                else if (endpoint == "GetEnrollList")
                {
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int page = Convert.ToInt32(Form["page"]);
                    int count = Convert.ToInt32(Form["count"]);
                    Reply(Response, new SportsService().GetEnrollList(user_id, page, count));
                }
                #endregion

                #region 幸运大抽奖
                else if (endpoint == "GetLuckUserInfo")
                {
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    Reply(Response, new SportsService().GetLuckUserInfo(user_id, active_id));
                }
                else if (endpoint == "Adduser_active_win")
                {
                    // Adduser_active_win and Updtuser_active_win build the same model differently.
                    // The add sets active_id and prize_name but no win_id; the update sets win_id
                    // and leaves active_id and prize_name at their defaults.
                    user_active_win uaw = new user_active_win();
                    uaw.user_id = Convert.ToInt32(Form["user_id"]);
                    uaw.active_id = Convert.ToInt32(Form["active_id"]);
                    uaw.prize_name = Form["prize_name"];
                    uaw.user_name = Form["user_name"];
                    uaw.phone = Form["phone"];
                    uaw.address = Form["address"];
                    uaw.remark = Form["remark"];
                    Reply(Response, new SportsService().Adduser_active_win(uaw));
                }
                else if (endpoint == "LuckDraw")
                {
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    int Number = Convert.ToInt32(Form["Number"]);
                    int Chance = Convert.ToInt32(Form["Chance"]);
                    // Number and Chance are passed straight to the service as ints; missing values
                    // arrive as 0.
                    Reply(Response, new SportsService().LuckDraw(user_id, active_id, Number, Chance));
                }
                else if (endpoint == "Addlottery_record")
                {
                    // The lottery record comes whole as JSON in lrStr, so its fields are whatever
                    // the posted object holds.
                    lottery_record lr = JsonConvert.DeserializeObject<lottery_record>(Form["lrStr"]);
                    Reply(Response, new SportsService().Addlottery_record(lr));
                }
                else if (endpoint == "Updtuser_active_win")
                {
                    user_active_win uaw = new user_active_win();
                    uaw.win_id = Convert.ToInt32(Form["win_id"]);
                    uaw.user_id = Convert.ToInt32(Form["user_id"]);
                    uaw.user_name = Form["user_name"];
                    uaw.phone = Form["phone"];
                    uaw.address = Form["address"];
                    uaw.remark = Form["remark"];
                    Reply(Response, new SportsService().Updtuser_active_win(uaw));
                }
                #endregion

                #region 公益捐赠
                else if (endpoint == "GetFoundationList")
                {
                    int fund_id = Convert.ToInt32(Form["fund_id"]);
                    Reply(Response, new SportsService().GetFoundationList(fund_id));
                }
                else if (endpoint == "GetDonationList")
                {
                    int fund_id = Convert.ToInt32(Form["fund_id"]);
                    int page = Convert.ToInt32(Form["page"]);
                    int count = Convert.ToInt32(Form["count"]);
                    Reply(Response, new SportsService().GetDonationList(fund_id, page, count));
                }
                else if (endpoint == "GetDonationPublicity")
                {
                    int type = Convert.ToInt32(Form["type"]);
                    int page = Convert.ToInt32(Form["page"]);
                    int count = Convert.ToInt32(Form["count"]);
                    Reply(Response, new SportsService().GetDonationPublicity(type, page, count));
                }
                else if (endpoint == "SubmissionDonations")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    // The order and the donation come in as two JSON fields, orderStr and dStr,
                    // and go together with active_id into one service call.
                    ordersModel order = JsonConvert.DeserializeObject<ordersModel>(Form["orderStr"]);
                    donation d = JsonConvert.DeserializeObject<donation>(Form["dStr"]);
                    Reply(Response, new SportsService().SubmissionDonations(active_id, order, d));
                }
                else if (endpoint == "CheckActivityTime")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    Reply(Response, new SportsService().CheckActivityTime(active_id));
                }
                #endregion

                #region 用户接口
                else if (endpoint == "FindWechatUserID")
                {
                    // openid is passed as the raw string. A missing field reaches the service as
                    // null, not as 0 like the integer fields.
                    Reply(Response, new UsersService().FindWechatUserID(Form["openid"]));
                }
                else if (endpoint == "AddWechatUser")
                {
                    WechatUsers wechat_user = JsonConvert.DeserializeObject<WechatUsers>(Form["wechatUserStr"]);
                    Reply(Response, new UsersService().AddWechatUser(wechat_user));
                }
                else if (endpoint == "UpdateWechatInfo")
                {
                    WechatUsers wechat_user = JsonConvert.DeserializeObject<WechatUsers>(Form["wechatUserStr"]);
                    Reply(Response, new UsersService().UpdateWechatInfo(wechat_user));
                }
                else if (endpoint == "QueryWechatUsersByOpenid")
                {
                    Reply(Response, new UsersService().QueryWechatUsersByOpenid(Form["openid"]));
                }
                else if (endpoint == "QueryWechatUsersByUserID")
                {
                    int userid = Convert.ToInt32(Form["userid"]);
                    Reply(Response, new UsersService().QueryWechatUsersByUserID(userid));
                }
                else if (endpoint == "QueryMainUsersByPhone")
                {
                    Reply(Response, new UsersService().QueryMainUsersByPhone(Form["phone"]));
                }
                else if (endpoint == "QueryMainUsersByUserId")
                {
                    int userId = Convert.ToInt32(Form["userId"]);
                    Reply(Response, new UsersService().QueryMainUsersByUserId(userId));
                }
                else if (endpoint == "UpdateMainUsers")
                {
                    //UsersService的UpdateMainUsers（SportsService另有一个带type的）
                    Main_users mainuser = JsonConvert.DeserializeObject<Main_users>(Form["mainUserStr"]);
                    Reply(Response, new UsersService().UpdateMainUsers(mainuser));
                }
                else if (endpoint == "GetUserIDbyInsert")
                {
                    Main_users mainuser = JsonConvert.DeserializeObject<Main_users>(Form["mainUserStr"]);
                    Reply(Response, new UsersService().GetUserIDbyInsert(mainuser));
                }
                else if (endpoint == "SendMsgByWechat")
                {
                    //验证码已由SmsProxy校验，这里绑定手机号
                    string phone = Form["phone"];
                    // validateCode is converted to int, so a code with leading zeros such as
                    // "0123" reaches the service as 123. A non-numeric code throws into the 500
                    // reply.
                    int validateCode = Convert.ToInt32(Form["validateCode"]);
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    Reply(Response, new UsersService().SendMsgByWechat(phone, validateCode, user_id));
                }
                #endregion

                #region 分享、订单接口（ShareInterface）
                else if (endpoint == "Sign")
                {
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    int record_type = Convert.ToInt32(Form["record_type"]);
                    // From here on, the calls go to OperationService. Each creates its own
                    // instance, as the other branches do.
                    Reply(Response, new OperationService().Sign(user_id, active_id, record_type));
                }
                else if (endpoint == "GetLotteryCount")
                {
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    Reply(Response, new OperationService().GetLotteryCount(user_id, active_id));
                }
                else if (endpoint == "GetOrdersList")
                {
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    Reply(Response, new OperationService().GetOrdersList(user_id));
                }
                else if (endpoint == "GetOrderInfo")
                {
                    // out_trade_no is the raw form text, null when absent.
                    Reply(Response, new OperationService().GetOrderInfo(Form["out_trade_no"]));
                }
                else if (endpoint == "AddOrders")
                {
                    ordersModel order = JsonConvert.DeserializeObject<ordersModel>(Form["orderStr"]);
                    Reply(Response, new OperationService().AddOrders(order));
                }
                else if (endpoint == "UpdateOrders")
                {
                    ordersModel order = JsonConvert.DeserializeObject<ordersModel>(Form["orderStr"]);
                    Reply(Response, new OperationService().UpdateOrders(order));
                }
                else if (endpoint == "SetWelfareVote")
                {
                    int voteType = Convert.ToInt32(Form["voteType"]);
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    int product_no = Convert.ToInt32(Form["product_no"]);
                    // All four vote arguments are ints, so an omitted product_no or voteType
                    // reaches the service as 0.
                    Reply(Response, new OperationService().SetWelfareVote(voteType, user_id, active_id, product_no));
                }
                else if (endpoint == "ReturnGoods")
                {
                    string out_trade_no = Form["out_trade_no"];
                    string phone = Form["phone"];
                    string u_name = Form["u_name"];
                    Reply(Response, new OperationService().ReturnGoods(out_trade_no, phone, u_name));
                }
                else if (endpoint == "GetDiscardedOrdersList")
                {
                    // time is forwarded as the raw form text. Nothing is parsed here, so its
                    // format is whatever the service reads.
                    Reply(Response, new OperationService().GetDiscardedOrdersList(Form["time"]));
                }
                else if (endpoint == "DeleteDiscardedOrdersList")
                {
                    // str must be a JSON array of strings, for example ["a","b"]. If the field is
                    // missing, the null string makes DeserializeObject throw, which ends in the
                    // 500 reply.
                    List<string> list = JsonConvert.DeserializeObject<List<string>>(Form["str"]);
                    Reply(Response, new OperationService().DeleteDiscardedOrdersList(list));
                }
                else if (endpoint == "GetActiveEndTime")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    Reply(Response, new OperationService().GetActiveEndTime(active_id));
                }
                else if (endpoint == "CheckTPtime")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    Reply(Response, new OperationService().CheckTPtime(active_id));
                }
                #endregion

                #region 作品投票
                else if (endpoint == "AddActiveInfo")
                {
                    // The work arrives as JSON under the field name content, not under a name
                    // ending in Str like the other JSON fields.
                    AddActiveInfo ai = JsonConvert.DeserializeObject<AddActiveInfo>(Form["content"]);
                    Reply(Response, new ActiveService().AddActiveInfo(ai));
                }
                else if (endpoint == "GetEndActiveTimeUniversal")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    Reply(Response, new ActiveService().GetEndActiveTimeUniversal(active_id));
                }
                else if (endpoint == "GetActiveList")
                {
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    int author_type = Convert.ToInt32(Form["author_type"]);
                    int group_com_type = Convert.ToInt32(Form["group_com_type"]);
                    Reply(Response, new ActiveService().GetActiveList(active_id, author_type, group_com_type));
                }
                else if (endpoint == "CheckFirstOneByDay")
                {
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    Reply(Response, new ActiveService().CheckFirstOneByDay(user_id, active_id));
                }
                else if (endpoint == "GetActiveInfo")
                {
                    int product_no = Convert.ToInt32(Form["product_no"]);
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    Reply(Response, new ActiveService().GetActiveInfo(product_no, active_id));
                }
                else if (endpoint == "ShareUniversal")
                {
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    Reply(Response, new ActiveService().ShareUniversal(user_id, active_id));
                }
                else if (endpoint == "FabulousUniversal")
                {
                    int user_id = Convert.ToInt32(Form["user_id"]);
                    int active_id = Convert.ToInt32(Form["active_id"]);
                    int product_no = Convert.ToInt32(Form["product_no"]);
                    // FabulousUniversal returns a serialized Show object, so vote outcomes such as
                    // code 0 or -2 travel in a 200 reply and not as error statuses.
                    Reply(Response, new ActiveService().FabulousUniversal(user_id, active_id, product_no));
                }
                #endregion

                else
                {
                    // This branch is reached for any endpoint not matched above, including an
                    // empty one: the path "/" trims to "" and replies "unknown endpoint: " with
                    // status 404.
                    Reply(Response, JsonConvert.SerializeObject(new { err_no = 404, err_msg = "unknown endpoint: " + endpoint }), 404);
                }
            }
            catch (Exception ex)
            {
                // The log gets ex.ToString() with its stack trace, while the reply carries only
                // ex.Message. Exceptions that a service catches itself and turns into -1 never
                // reach this block.
                LogHelper.Error("接口" + endpoint + "出错：" + ex.ToString());
                Reply(Response, JsonConvert.SerializeObject(new { err_no = 500, err_msg = ex.Message }), 500);
            }
        }

        #region 回复
        /// <summary>
        /// Writes the reply: an int as its digits, a string as it is, null as an empty body. A
        /// non-200 status carries the error JSON, which is sent as application/json.
        /// </summary>
        private static void Reply(HttpResponse response, object result, int status = 200)
        {
            // Clear discards any output buffered earlier in the request, so the body holds only
            // this reply.
            response.Clear();
            response.StatusCode = status;
            // Only status 200 is sent as text/plain, even when the text is JSON from a service.
            // Error statuses are marked application/json.
            response.ContentType = status == 200 ? "text/plain" : "application/json";
            response.ContentEncoding = Encoding.UTF8;
            // Convert.ToString with the invariant culture writes an int such as -1 as "-1", turns
            // null into the empty string, and leaves a string as it is.
            response.Write(Convert.ToString(result, CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
