/*
 * Each public method here turns its arguments into a string-to-string dictionary of form fields
 * and posts it, or for three parameterless methods sends a GET, to the address from
 * getConfigItem("Interface") with a slash and the method's own name appended.
 * HttpWebResponseUtility does the transport, and only the Message text of the HttpResult it
 * returns is used. Methods typed string hand that text straight back, and methods typed int parse
 * it with Convert.ToInt32. Model objects are serialized with Json.NET into a single field and are
 * not sent member by member. The class keeps no fields of its own, so the calls are independent
 * and need no set order.
 */
using LANNETRA.Model;
using LANNETRA.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LANNETRA.FrontProxy
{
    /// <summary>
    /// Each method forwards one call to the remote service at the address in the "Interface" config
    /// item, with the endpoint name appended, and hands back its raw reply text.
    /// </summary>
    public class SportsProxy : DBProxy
    {
        #region 赛事接口
        /// <summary>
        /// page and count are converted to decimal text and are not range-checked here, so a page
        /// of 0 or a negative count reaches the remote service unchanged. character is placed in
        /// the dictionary as given, and a null stays a null value because no ToString() is called
        /// on it.
        /// </summary>
        public string GetDatumList(int datum_type, string character, int page, int count)
        {
            // The collection initializer calls Add once per pair, so writing the same key twice in
            // any of these dictionaries would throw ArgumentException while the dictionary is
            // built, before any request.
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"datum_type", datum_type.ToString() },
             {"character", character },
             {"page", page.ToString()},
             {"count", count.ToString()}
           };
            // POST calls pass 6000000 ms, about 100 minutes, as the timeout, and name "err_no" and
            // "err_msg" as the error fields. The GET calls pass 30000 ms, i.e. 30 seconds.
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetDatumList", paramInfo, 6000000, null, "utf-8",null,"err_no","err_msg");
            // Nothing on HttpResult other than Message is inspected, so this method and every
            // string method below leave it to the caller to tell a normal reply from an error
            // text.
            return Result.Message;
        }
        public string GetRollPicture()
        {
            // GET with no parameters. The reply is returned as is, without parsing.
            HttpResult Result = HttpWebResponseUtility.CreateGetHttpResponse(getConfigItem("Interface") + @"/GetRollPicture", null, 30000, null,null);
            return Result.Message;
        }
        /// <summary>
        /// The request holds a single active_id field. The key text is the form field name the
        /// endpoint receives, so renaming it changes the request that is sent and not just this
        /// code.
        /// </summary>
        public string GetActiveByID(int active_id)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"active_id", active_id.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetActiveByID", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        /// <summary>
        /// GetDatumByID, GetDetailedList and GetDatumDetail each post the same single datum_id
        /// field and differ only in the endpoint name appended to the interface address.
        /// </summary>
        public string GetDatumByID(int datum_id)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"datum_id", datum_id.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetDatumByID", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        /// <summary>
        /// Only the type is sent, with no page or count fields, unlike GetDatumList and
        /// GetInformationNews, which page by datum_type.
        /// </summary>
        public string GetListPage(int datum_type)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"datum_type", datum_type.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetListPage", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }

        public string GetDetailedList(int datum_id)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"datum_id", datum_id.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetDetailedList", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        /// <summary>
        /// The key is datum_sub_no, not datum_id, so an id from the datum calls above is passed
        /// here only if the caller has a sub number for it.
        /// </summary>
        public string GetPhotoDetails(int datum_sub_no)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"datum_sub_no", datum_sub_no.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetPhotoDetails", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        /// <summary>
        /// This is one of the three GET calls in the class, with GetRollPicture and
        /// GetActiveTypeAndPlace. All three send no parameters and use the 30000 ms timeout.
        /// </summary>
        public string GetHomePageActivity()
        {
            HttpResult Result = HttpWebResponseUtility.CreateGetHttpResponse(getConfigItem("Interface") + @"/GetHomePageActivity", null, 30000, null, null);
            return Result.Message;
        }

        /// <summary>
        /// The three filter parameters default to an empty string, so filters that are left out are
        /// still sent as empty form fields rather than omitted.
        /// </summary>
        public string GetActivities(int type, int page, int count, string activeType = "", string activeTime = "", string activePlace = "")
        {
            // An explicit null for a filter is stored as a null value, which differs from the
            // empty-string default. For example, GetActivities(1, 2, 10) builds six fields:
            // type=1, page=2, count=10 and three empty filters.
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"type", type.ToString() },
             {"page", page.ToString() },
             {"count", count.ToString() },
             {"activeType", activeType},
             {"activeTime", activeTime},
             {"activePlace", activePlace}
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetActivities", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }

        public string GetActiveTypeAndPlace()
        {
            // GET with no body. The timeout is 30 seconds, shorter than the POST calls in this
            // class.
            HttpResult Result = HttpWebResponseUtility.CreateGetHttpResponse(getConfigItem("Interface") + @"/GetActiveTypeAndPlace", null, 30000, null, null);
            return Result.Message;
        }

        /// <summary>
        /// The fields are the same as GetDatumList's apart from character. For example, (3, 1, 20)
        /// sends datum_type=3, page=1 and count=20.
        /// </summary>
        public string GetInformationNews(int datum_type, int page, int count)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"datum_type", datum_type.ToString() },
             {"page", page.ToString() },
                          {"count", count.ToString() },
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetInformationNews", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }

        /// <summary>
        /// The request combines an activity id with a datum type and paging, so all four values
        /// travel as separate text fields in one POST.
        /// </summary>
        public string GetDatumByIDAndType(int active_id, int datum_type, int page, int count)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"active_id", active_id.ToString() },
             {"datum_type", datum_type.ToString() },
             {"page", page.ToString() },
             {"count", count.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetDatumByIDAndType", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }

        /// <summary>
        /// The request pages through results for one activity: active_id plus page and count, each
        /// sent as decimal text.
        /// </summary>
        public string GetSubActivityByID(int active_id, int page ,int count)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"active_id", active_id.ToString() },
                         {"page", page.ToString() },
             {"count", count.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetSubActivityByID", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        #endregion

        #region 用户接口
        /// <summary>
        /// GetMyEnrollList, GetMyTeamList and GetEnrollList post the identical user_id, page and
        /// count fields and differ only in the endpoint path.
        /// </summary>
        public string GetMyEnrollList(int user_id, int page, int count)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"user_id", user_id.ToString() },
             {"page", page.ToString()},
             {"count", count.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetMyEnrollList", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        /// <summary>
        /// A null phone throws NullReferenceException on phone.ToString() before any request is
        /// made.
        /// </summary>
        public string GetMyEnrollInfo(int active_id, int user_id, int team_id, string phone)
        {
            // ToString() on the string phone returns the same text, so the only effect of that
            // call is the throw on null that the summary describes. The three ids are plain ints
            // and always produce a value.
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"active_id", active_id.ToString()},
             {"user_id", user_id.ToString() },
             {"team_id", team_id.ToString() },
             {"phone", phone.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetMyEnrollInfo", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        public string GetMyTeamList(int user_id, int page, int count)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"user_id", user_id.ToString() },
             {"page", page.ToString()},
                          {"count", count.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetMyTeamList", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        /// <summary>
        /// GetMyTeamInfoByTeamID and GetTeambyTeam_id both post one team_id field and reach
        /// different endpoints.
        /// </summary>
        public string GetMyTeamInfoByTeamID(int team_id)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"team_id", team_id.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetMyTeamInfoByTeamID", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }//创建战队报名尚未进行报名
        /// <summary>
        /// The team is sent as a single JSON string in the "teamStr" field. The remote service is
        /// expected to reply with a bare integer.
        /// </summary>
        public int CreateTeam(Team t)
        {
            // Json.NET turns a null t into the text null rather than throwing, so a null team is
            // still posted and its handling falls to the remote service.
            string teamstr = JsonConvert.SerializeObject(t);

            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {


             {"teamStr", teamstr }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/CreateTeam", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            // Convert.ToInt32 throws FormatException if the reply is not an integer, such as an
            // error text. It returns 0 for a null reply.
            return Convert.ToInt32(Result.Message);
        }
        /// <summary>
        /// Both ids are required positional ints, so a zero id is sent as "0" and is not treated as
        /// missing.
        /// </summary>
        public string GetInfo(int active_id, int team_id)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"active_id", active_id.ToString() },
             {"team_id", team_id.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetInfo", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }//最终报名
        /// <summary>
        /// Three objects are each serialized to JSON and sent together in one request, beside the
        /// plain ids. A null phone throws before the request is sent.
        /// </summary>
        public int AddEnroll(int active_id, int user_id, string phone, Team_userModel tm, activity_enroll ae, Main_users mu)
        {
            // The three objects are serialized in this order before the dictionary is built. A
            // null object becomes the text null in its field, while a null phone throws afterwards
            // at phone.ToString(), so the serialization work is done and then discarded.
            string teamUserStr = JsonConvert.SerializeObject(tm);
            string activityEnrollStr = JsonConvert.SerializeObject(ae);
            string mainUserStr = JsonConvert.SerializeObject(mu);
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"active_id", active_id.ToString() },
             {"user_id", user_id.ToString()},
             {"phone", phone.ToString()},
             {"teamUserStr", teamUserStr },
             {"activityEnrollStr", activityEnrollStr },
             {"mainUserStr", mainUserStr }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/AddEnroll", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            // The reply must parse as an int, or FormatException is thrown back to the caller.
            return Convert.ToInt32(Result.Message);
        }
        /// <summary>
        /// memo and phone_mail are sent as given. If o itself is null, reading o.user_id throws
        /// before the request.
        /// </summary>
        public int AddOpinion(Opinion o)
        {
            // memo and phone_mail go in without ToString(), so null values pass through to the
            // request, while a null o throws at the user_id read.
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"user_id",o.user_id.ToString() },
             {"memo",o.memo },
             {"phone_mail",o.phone_mail },

           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/AddOpinion", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            // Besides FormatException, Convert.ToInt32 throws OverflowException for a numeric
            // reply outside the int range. For example, "3000000000" exceeds 2147483647 and throws
            // instead of wrapping.
            return Convert.ToInt32(Result.Message);
        }
        /// <summary>
        /// Four fields are sent: the user and activity ids narrow the teams, and page and count
        /// select the slice.
        /// </summary>
        public string GetTeamByUserID(int user_id, int active_id, int page,int count)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"user_id", user_id.ToString() },
               {"active_id", active_id.ToString() },
               {"page", page.ToString() },
               {"count", count.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetTeamByUserID", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        public string GetDatumDetail(int datum_id)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"datum_id", datum_id.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetDatumDetail", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        /// <summary>
        /// The lowercase "by" in the name is part of the endpoint path, because the path is built
        /// from this exact text.
        /// </summary>
        public string GetTeambyTeam_id(int team_id)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"team_id", team_id.ToString()}
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetTeambyTeam_id", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        /// <summary>
        /// The integer reply is passed through without interpretation here. Its meaning is decided
        /// by the remote service.
        /// </summary>
        public int CheckEnrollTime(int active_id)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
             {"active_id",active_id.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/CheckEnrollTime", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Convert.ToInt32(Result.Message);
        }
        /// <summary>
        /// A null argument stays a null form value, because no ToString() is called on these
        /// strings.
        /// </summary>
        public int Addteamwork(string name, string mail, string phone,string memo)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
                     {"name",name},
                    {"mail",mail},
                     {"phone",phone},
                     {"memo",memo },
      
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/Addteamwork", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Convert.ToInt32(Result.Message);
        }
        #endregion

        #region 车队接口
        /// <summary>
        /// All three ids are sent together, and no id is dropped when it is zero, since ints always
        /// give a text value.
        /// </summary>
        public string GetCarInfo(int active_id, int user_id, int car_team_id)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
                  {"active_id", active_id.ToString() },
             {"user_id", user_id.ToString() },
             {"car_team_id", car_team_id.ToString()}
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetCarInfo", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }

        /// <summary>
        /// The car team travels as JSON in "ctStr", next to a separate active_id field.
        /// </summary>
        public int AddCarteamEnroll(int active_id, Car_team ct)
        {
            // A null ct is serialized as the text null and still posted, since only the active_id
            // field sits outside the JSON.
            string ctstr = JsonConvert.SerializeObject(ct);
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
                     {"active_id",active_id.ToString() },
                     {"ctStr",ctstr}
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/AddCarteamEnroll", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Convert.ToInt32(Result.Message);
        }

        /// <summary>
        /// The request is the same as GetMyEnrollList's apart from the endpoint path.
        /// </summary>
        public string GetEnrollList(int user_id, int page, int count)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
                  {"user_id", user_id.ToString() },
                    {"page",page.ToString()},
                     {"count",count.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetEnrollList", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        #endregion

        #region 幸运大抽奖
        /// <summary>
        /// The result is whatever integer the remote service returns. A non-numeric reply throws
        /// FormatException.
        /// </summary>
        public int GetLuckUserInfo(int user_id, int active_id)
        {
            // Two ids are posted and the reply is parsed the same way as CheckEnrollTime's. An
            // empty reply gives 0 only if Message is null, while an empty string throws
            // FormatException.
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
                  {"user_id", user_id.ToString() },
                    {"active_id",active_id.ToString()}
            
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetLuckUserInfo", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");

            return Convert.ToInt32(Result.Message);
        }

        /// <summary>
        /// This sends only the listed fields. Any other member of uaw, win_id among them, is not
        /// sent on insert.
        /// </summary>
        public int Adduser_active_win(user_active_win uaw)
        {
            // Each member of uaw is read while the dictionary is built, so a null uaw throws
            // NullReferenceException there, before the request. The string members go in without
            // ToString(), so null values pass through.
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
              {"user_id",uaw.user_id.ToString() },
                    {"active_id",uaw.active_id.ToString() },
                                   {"prize_name",uaw.prize_name},
                                   {"user_name",uaw.user_name},
                                  {"phone",uaw.phone},
                                  {"address",uaw.address},
                                  {"remark",uaw.remark},
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/Adduser_active_win", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");

            return Convert.ToInt32(Result.Message);
        }

        /// <summary>
        /// Number and Chance are forwarded unchecked. Validating or using them is left to the
        /// remote service.
        /// </summary>
        public string LuckDraw(int user_id, int active_id, int Number, int Chance)
        {
            // The keys Number and Chance are capitalized and the other keys are lowercase, and the
            // keys are sent exactly as written. For example, LuckDraw(7, 3, 1, 5) posts user_id=7,
            // active_id=3, Number=1 and Chance=5.
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
                  {"user_id", user_id.ToString() },
                    {"active_id",active_id.ToString()},
                      {"Number",Number.ToString()},
                        {"Chance",Chance.ToString()}
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/LuckDraw", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }
        #endregion
        #region 公益捐赠
        /// <summary>
        /// A single fund_id is posted with no paging, whereas GetDonationList adds page and count
        /// for the same fund_id.
        /// </summary>
        public string GetFoundationList(int fund_id)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
                  {"fund_id", fund_id.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetFoundationList", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }

        public string GetDonationList(int fund_id,int page,int count)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
                  {"fund_id", fund_id.ToString() },
                   {"page", page.ToString() },
                   {"count", count.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetDonationList", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }

        /// <summary>
        /// The type filter is sent next to paging, like GetActivities but without its optional
        /// filters.
        /// </summary>
        public string GetDonationPublicity(int type, int page ,int count)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
               {"type",type.ToString() },
                  {"page", page.ToString() },
                   {"count", count.ToString()}
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/GetDonationPublicity", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Result.Message;
        }

        /// <summary>
        /// The order and the donation are serialized separately and travel in one request, as
        /// "orderStr" and "dStr".
        /// </summary>
        public int SubmissionDonations(int active_id, ordersModel order, donation d)
        {
            // order is serialized before d, and both are serialized before the dictionary exists.
            // Either one being null yields the text null in its field rather than an exception
            // here.
            string orderStr = JsonConvert.SerializeObject(order);
           
            string dStr= JsonConvert.SerializeObject(d);
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
               {"active_id",active_id.ToString() },
                  {"orderStr", orderStr },
                   {"dStr", dStr}
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/SubmissionDonations", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Convert.ToInt32(Result.Message);
        }

        /// <summary>
        /// The request is shaped like CheckEnrollTime's, with one active_id field and an integer
        /// reply, and reaches a different endpoint.
        /// </summary>
        public int CheckActivityTime(int active_id)
        {
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
              
                   {"active_id", active_id.ToString() }
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/CheckActivityTime", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Convert.ToInt32(Result.Message);
        }
       
        /// <summary>
        /// The whole record is sent as JSON in the single field "lrStr".
        /// </summary>
        public int Addlottery_record(lottery_record lr)
        {
            // Unlike the other record inserts in this class, no id fields travel beside the JSON,
            // so all data for the insert must be inside lr.
            string lrStr = JsonConvert.SerializeObject(lr);
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
                  {"lrStr", lrStr },

           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/Addlottery_record", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Convert.ToInt32(Result.Message);
        }
        /// <summary>
        /// The update is keyed by win_id and the winner's user_id. Only the contact fields and the
        /// remark are changed, so prize_name, user_id and active_id cannot be changed through this call.
        /// </summary>
        public int Updtuser_active_win(user_active_win uaw)
        {
            // win_id is sent here and not by Adduser_active_win. A null uaw throws at this first
            // member read, before any request.
            Dictionary<string, string> paramInfo = new Dictionary<string, string>()
           {
                              {"win_id",uaw.win_id.ToString() },
                              {"user_id",uaw.user_id.ToString() },
                                   {"user_name",uaw.user_name},
                                  {"phone",uaw.phone},
                                  {"address",uaw.address},
                                  {"remark",uaw.remark},
           };
            HttpResult Result = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + @"/Updtuser_active_win", paramInfo, 6000000, null, "utf-8", null, "err_no", "err_msg");
            return Convert.ToInt32(Result.Message);
        }
        #endregion
    }
}
