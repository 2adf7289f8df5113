/*
 * Serves the site's front-end pages from one ASP.NET page. Page_Load first establishes the current
 * user, either from the testUserID setting or from the ticket_token cookie, and otherwise
 * redirects to WeChat sign-in with the Base64-encoded query string. It then picks the first
 * recognised query key and writes the matching HTML file from the application root through
 * ResponseHtmls, sometimes followed by a hidden div of labels built from SportsProxy or UserProxy
 * data. Detail pages fetch their body text over HTTP with CheckNet and ProcessItemToString, and
 * several user pages are gated on a bound phone number by CheckCurrUserPhone.
 */
using LANNETRA.FrontProxy;
using LANNETRA.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.UI;
using System.IO;

namespace LANNETRA.Web
{
    public partial class LANNETRADefault : System.Web.UI.Page
    {
        /// <summary>
        /// Base URL from which server-side code fetches body HTML files; read from appSettings when
        /// the class is first used, and null if the key is absent.
        /// </summary>
        public static string imgServiceForIntranet = ConfigurationManager.AppSettings["imgServiceForIntranet"];

        /// <summary>
        /// Base URL that replaces the "/uploadfile" prefix in image paths and fetched body HTML,
        /// and that prefixes activity image paths.
        /// </summary>
        public static string imgServiceForPublic = ConfigurationManager.AppSettings["imgServiceForPublic"];

        /// <summary>
        /// The signed-in user for this request; set in Page_Load by the test setting or by
        /// VerifyTokenInfo, and its user_id is read by the user, SharePay and phone-check paths.
        /// </summary>
        UserTokenInfo user_token_info = null;

        /// <summary>
        /// Checks query keys in a fixed order and serves the first one that is present and
        /// non-empty, so ?index=1&amp;newList=1 serves index.html; a request with none of them is
        /// redirected to ?index=1.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            //测试
            if (ConfigurationManager.AppSettings["testUserID"] != null)
            {
                // With testUserID configured, no cookie or WeChat check happens and every request
                // acts as that user id; Convert.ToInt32 throws if the setting is not a number.
                if (user_token_info == null)
                {
                    user_token_info = new UserTokenInfo();
                    user_token_info.user_id = Convert.ToInt32(ConfigurationManager.AppSettings["testUserID"]);
                }

            }
            else if (!VerifyTokenInfo())
            {
                string _url_query = System.Web.HttpContext.Current.Request.Url.Query;
                // Url.Query is empty or starts with '?'; dropping the '?' turns ?newsDetail=12
                // into newsDetail=12, which is what gets Base64-encoded.
                if (_url_query.Length > 0)
                {
                    _url_query = _url_query.Substring(1, _url_query.Length - 1);
                }

                // Response.Redirect ends the response here, so an unverified request never reaches
                // the dispatch below. OAuth.aspx decodes a Base64 mypath parameter the same way to
                // rebuild a query for this page.
                this.WechatSignIn(CommonClass.Base64Encode(_url_query));
            }

            if (!String.IsNullOrEmpty(Request.QueryString["index"]))
            {
                ResponseHtmls("index.html", "");
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["vidoeDetail"]))
            {
                string vidoeDetail = Request.QueryString["vidoeDetail"];
                // int.Parse throws FormatException for a non-numeric id, and nothing in this
                // method catches it.
                string jsonDatumStr = new SportsProxy().GetDatumByID(int.Parse(vidoeDetail));
                string myInfos = "";
                // A null, empty or five-character-or-shorter reply skips parsing, and the template
                // is then served with no hidden data block.
                if (!String.IsNullOrEmpty(jsonDatumStr) && jsonDatumStr.Length > 5)
                {
                    DatumModel datumModel = JsonConvert.DeserializeObject<DatumModel>(jsonDatumStr);
                    // Hidden labels hold the fields keyed by id; myymd and myhms both receive the
                    // same full date-time string, and mytext holds the body fetched by
                    // GetHtmlText.
                    myInfos = "<div id=\"myInfos\" style=\"display: none\"><label id=\"mytit\" >" + datumModel.title + "</label><label id=\"mysubtit\" >" + datumModel.sub_title + "</label><label id=\"myname\" >" + datumModel.author + "</label><label id =\"myymd\">" + DateTimetoString(datumModel.last_update_time) + "</label><label id=\"myhms\" >" + DateTimetoString(datumModel.last_update_time) + "</label><label id=\"mytext\" >" + GetHtmlText(datumModel.datum_path) + "</label></div>";
                }

                ResponseHtmls("news/videoDetail.html", myInfos);

            }
            else if (!String.IsNullOrEmpty(Request.QueryString["imgDetail"]))
            {
                string imgDetail = Request.QueryString["imgDetail"];
                string jsonDatumStr = new SportsProxy().GetDatumByID(int.Parse(imgDetail));
                string myInfos = "";
                if (!String.IsNullOrEmpty(jsonDatumStr) && jsonDatumStr.Length > 5)
                {
                    DatumModel datumModel = JsonConvert.DeserializeObject<DatumModel>(jsonDatumStr);

                    List<Datum_detailModel> list = datumModel.list;
                    List<string> list_img = new List<string>();
                    // datumModel.list must be non-null here, as Count is read without a check; one
                    // label is built per image, numbered from myimg_0.
                    for (int i = 0; i < list.Count; i++)
                    {
                        Datum_detailModel item = list[i];
                        // Each label is wrapped in literal double quotes and holds origin_path
                        // with /uploadfile replaced by the public base, then '|' and the caption,
                        // e.g. {public base}/a.jpg|caption inside the myimg_0 label.
                        list_img.Add("\"<label id =\"myimg_" + i + "\" >" + item.origin_path.Replace("/uploadfile", imgServiceForPublic) + "|" + item.img_info + "</label>" + "\"");
                    }
                    // Image labels are joined with two spaces and appended after mytext inside the
                    // same hidden div.
                    myInfos = "<div id=\"myInfos\" style=\"display: none\"><label id=\"mytit\" >" + datumModel.title + "</label><label id=\"mysubtit\" >" + datumModel.sub_title + "</label><label id=\"myname\" >" + datumModel.author + "</label><label id =\"myymd\">" + DateTimetoString(datumModel.last_update_time) + "</label><label id=\"myhms\" >" + DateTimetoString(datumModel.last_update_time) + "</label><label id=\"mytext\" >" + GetHtmlText(datumModel.datum_path) + "</label>" + String.Join("  ", list_img.ToArray()) + "</div>";
                }

                ResponseHtmls("news/picDetail.html", myInfos);

            }
            else if (!String.IsNullOrEmpty(Request.QueryString["activeDetail"]))
            {
                string activeDetail = Request.QueryString["activeDetail"];
                string detailActiveId = new SportsProxy().GetActiveByID(int.Parse(activeDetail));
                string myInfos = "";
                if (!String.IsNullOrEmpty(detailActiveId) && detailActiveId.Length > 5)
                {
                    ActivityModel activityModel = JsonConvert.DeserializeObject<ActivityModel>(detailActiveId);
                    // Status sent to the page: -2 when any of the four times is missing, otherwise
                    // 0 before enrolment opens, 1 during enrolment, 2 between enrolment close and
                    // activity start, 3 while the activity runs, 4 after it ends.
                    string myStatus = "-2";

                    if (activityModel.enroll_begin_time != null && activityModel.enroll_end_time != null && activityModel.active_begin_time != null && activityModel.active_end_time != null)
                    {
                        // Each window includes its start and excludes its end, compared against
                        // local DateTime.Now; at exactly enroll_end_time the status is no longer
                        // 1.
                        if (DateTime.Now < activityModel.enroll_begin_time)
                        {
                            myStatus = "0";
                        }
                        else if (DateTime.Now >= activityModel.enroll_begin_time && DateTime.Now < activityModel.enroll_end_time)
                        {
                            myStatus = "1";
                        }
                        else if (DateTime.Now >= activityModel.enroll_end_time && DateTime.Now < activityModel.active_begin_time)
                        {
                            myStatus = "2";
                        }
                        else if (DateTime.Now >= activityModel.active_begin_time && DateTime.Now < activityModel.active_end_time)
                        {
                            myStatus = "3";
                        }
                        else if (DateTime.Now >= activityModel.active_end_time)
                        {
                            myStatus = "4";
                        }
                        else
                        {
                            myStatus = "-1";
                        }

                    }

                    // The place label is filled from dict_desc, and the image label is the public
                    // base plus "//cesaimgs//" plus img_path.
                    myInfos = "<div id=\"myInfos\" style=\"display: none\">" +
                            "<label id=\"mytit\" >" + activityModel.active_name + "</label>" +
                            "<label id=\"mysubtit\" >" + activityModel.sub_name + "</label>" +
                            "<label id=\"myactive_begin_time\" >" + DateTimetoString(activityModel.active_begin_time) + "</label>" +
                            "<label id=\"myactive_end_time\" >" + DateTimetoString(activityModel.active_end_time) + "</label>" +
                            "<label id=\"myactive_info\" >" + activityModel.active_info + "</label>" +
                            "<label id=\"myactive_place\" >" + activityModel.dict_desc + "</label>" +
                            "<label id=\"mytext\" >" + GetHtmlText(activityModel.active_text_path) + "</label>" +
                            "<label id=\"myactive_type\" >" + activityModel.active_type + "</label>" +
                            "<label id=\"mycreate_time\" >" + DateTimetoString(activityModel.create_time) + "</label>" +
                            "<label id=\"myenroll_begin_time\" >" + DateTimetoString(activityModel.enroll_begin_time) + "</label>" +
                            "<label id=\"myenroll_end_time\" >" + DateTimetoString(activityModel.enroll_end_time) + "</label>" +
                            "<label id=\"myenroll_type\" >" + activityModel.enroll_type + "</label>" +
                            "<label id=\"myimg_path\" >" + imgServiceForPublic + "//cesaimgs//" + activityModel.img_path + "</label>" +
                            "<label id=\"mylast_update_time\" >" + DateTimetoString(activityModel.last_update_time) + "</label>" +
                            "<label id=\"mysub_name\" >" + activityModel.sub_name + "</label>" +
                            "<label id=\"myunit_id_list\" >" + activityModel.unit_id_list + "</label>" +
                            "<label id=\"myStatus\" >" + myStatus + "</label>" +
                            "</div>";

                }

                // As in the other detail branches, the template is served even when the lookup
                // reply was too short, just without myInfos.
                ResponseHtmls("activity/detail.html", myInfos);
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["newsDetail"]))
            {
                string newsDetail = Request.QueryString["newsDetail"];
                string jsonDatumStr = new SportsProxy().GetDatumByID(int.Parse(newsDetail));
                string myInfos = "";
                if (!String.IsNullOrEmpty(jsonDatumStr) && jsonDatumStr.Length > 5)
                {
                    DatumModel datumModel = JsonConvert.DeserializeObject<DatumModel>(jsonDatumStr);
                    myInfos = "<div id=\"myInfos\" style=\"display: none\"><label id=\"mytit\" >" + datumModel.title + "</label><label id=\"mysubtit\" >" + datumModel.sub_title + "</label><label id=\"myname\" >" + datumModel.author + "</label><label id =\"myymd\">" + DateTimetoString(datumModel.last_update_time) + "</label><label id=\"myhms\" >" + DateTimetoString(datumModel.last_update_time) + "</label><label id=\"mytext\" >" + GetHtmlText(datumModel.datum_path) + "</label></div>";
                }

                ResponseHtmls("news/newsDetail.html", myInfos);

            }
            else if (!String.IsNullOrEmpty(Request.QueryString["activeNewsDetail"]))
            {
                string activeNewsDetail = Request.QueryString["activeNewsDetail"];
                string jsonDatumStr = new SportsProxy().GetDatumByID(int.Parse(activeNewsDetail));
                string myInfos = "";
                if (!String.IsNullOrEmpty(jsonDatumStr) && jsonDatumStr.Length > 5)
                {
                    DatumModel datumModel = JsonConvert.DeserializeObject<DatumModel>(jsonDatumStr);
                    myInfos = "<div id=\"myInfos\" style=\"display: none\"><label id=\"mytit\" >" + datumModel.title + "</label><label id=\"mysubtit\" >" + datumModel.sub_title + "</label><label id=\"myname\" >" + datumModel.author + "</label><label id =\"myymd\">" + DateTimetoString(datumModel.last_update_time) + "</label><label id=\"myhms\" >" + DateTimetoString(datumModel.last_update_time) + "</label><label id=\"mytext\" >" + GetHtmlText(datumModel.datum_path) + "</label></div>";
                }

                ResponseHtmls("news/activeNewsDetail.html", myInfos);

            }
            else if (!String.IsNullOrEmpty(Request.QueryString["actList"]))
            {

                ResponseHtmls("activity/actList.html", "");

            }
            else if (!String.IsNullOrEmpty(Request.QueryString["newList"]))
            {
                ResponseHtmls("news/newList.html", "");
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["minesign"]))
            {
                // CheckCurrUserPhone returns null both when the user has no phone, after it has
                // already written login.html, and when the user lookup is empty, in which case
                // nothing is written.
                if (CheckCurrUserPhone() != null)
                {
                    ResponseHtmls("user/minesign.html", "");
                }
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["myTeam"]))
            {
                if (CheckCurrUserPhone() != null)
                {
                    ResponseHtmls("user/myTeam.html", "");
                }
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["teamInfo"]))
            {
                if (CheckCurrUserPhone() != null)
                {
                    ResponseHtmls("user/teamInfo.html", "");
                }
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["sign"]))
            {
                if (CheckCurrUserPhone() != null)
                {
                    ResponseHtmls("user/sign.html", "");
                }
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["signInfo"]))
            {
                // Unlike sign, signInfo is served without the phone check.
                ResponseHtmls("user/signInfo.html", "");
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["writeInfo"]))
            {
                if (CheckCurrUserPhone() != null)
                {
                    ResponseHtmls("user/writeInfo.html", "");
                }
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["search"]))
            {
                ResponseHtmls("search.html", "");
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["user"]))
            {
                Main_users main_Users = JsonConvert.DeserializeObject<Main_users>(new UserProxy().QueryMainUsersByUserId(user_token_info.user_id));
                // The three user values are HTML-encoded before going into the labels.
                string myInfos = "<div id=\"myInfos\" style=\"display: none\"><label id=\"myHeadimgurl\" >" + Server.HtmlEncode(main_Users.headimgurl) + "</label><label id =\"mynickname\">" + Server.HtmlEncode(main_Users.nickname) + "</label><label id=\"myname\" >" + Server.HtmlEncode(main_Users.user_name) + "</label></div>";

                ResponseHtmls("user.html", myInfos);

            }
            else if (!String.IsNullOrEmpty(Request.QueryString["idea"]))
            {
                ResponseHtmls("user/idea.html", "");
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["apply"]))
            {
                ResponseHtmls("cooperate/apply.html", "");
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["contact"]))
            {
                ResponseHtmls("user/contact.html", "");
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["collection"]))
            {
                ResponseHtmls("user/collection.html", "");
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["vip"]))
            {
                ResponseHtmls("vip.html", "");
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["registration"]))
            {
                if (CheckCurrUserPhone() != null)
                {
                    ResponseHtmls("user/registration.html", "");
                }
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["live"]))
            {
                string toLive = Request.QueryString["live"];
                // The parameter becomes a file name under live/, e.g. live=room1 serves
                // live/room1.html; only files that exist under the application root are served.
                string filePath = "live/" + toLive + ".html";
                if (File.Exists(Server.MapPath("~/" + filePath)))
                {
                    ResponseHtmls(filePath, "");
                }
                else
                {
                    // A missing file gets an alert script in place of a page.
                    Response.Write("<script>alert('URL错误！')</script>");
                }
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["foundation"]))
            {
                string toFoundation = Request.QueryString["foundation"];
                string filePath = "foundation/" + toFoundation + ".html";
                if (File.Exists(Server.MapPath("~/" + filePath)))
                {
                    // The comparison is case-sensitive; any other name is served with no extra
                    // data.
                    if (toFoundation == "SharePay")
                    {
                        string totalFeeStr = Request.QueryString["totalFee"];
                        Main_users main_Users = JsonConvert.DeserializeObject<Main_users>(new UserProxy().QueryMainUsersByUserId(user_token_info.user_id));
                        // Adds the user's nickname and avatar URL and the totalFee query value,
                        // each HTML-encoded, as hidden labels with ids nickname, headimgurl and
                        // totalFee.
                        string myInfos = "<div style='display:none;'><label id='nickname'>" + Server.HtmlEncode(main_Users.nickname) + "</label><label id='headimgurl'>" + Server.HtmlEncode(main_Users.headimgurl) + "</label><label id='totalFee'>" + Server.HtmlEncode(totalFeeStr) + "</label></div>";
                        ResponseHtmls(filePath, myInfos);

                    }
                    else
                    {
                        ResponseHtmls(filePath, "");
                    }

                }
                else
                {
                    Response.Write("<script>alert('URL错误！')</script>");
                }
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["signin"]))
            {
                string signin = Request.QueryString["signin"];
                // subInfo is the one signin page gated by the phone check; any other value is
                // looked up as signin/{value}.html.
                if (signin == "subInfo")
                {
                    if (CheckCurrUserPhone() != null)
                    {
                        ResponseHtmls("signin/subInfo.html", "");
                    }
                }
                else
                {
                    string filePath = "signin/" + signin + ".html";
                    if (File.Exists(Server.MapPath("~/" + filePath)))
                    {
                        ResponseHtmls(filePath, "");
                    }
                    else
                    {
                        Response.Write("<script>alert('URL错误！')</script>");
                    }
                }
            }
            else if (!String.IsNullOrEmpty(Request.QueryString["vote"]))
            {
                string vote = Request.QueryString["vote"];
                string filePath = "vote/" + vote + ".html";
                if (File.Exists(Server.MapPath("~/" + filePath)))
                {
                    ResponseHtmls(filePath, "");
                }
                else
                {
                    Response.Write("<script>alert('URL错误！')</script>");
                }
            }
            else
            {
                // Falls back to the home page; Response.Redirect ends this response.
                Response.Redirect("/LANNETRADefault.aspx?index=1");
            }

        }

        /// <summary>
        /// Reads the whole template as UTF-8 and writes it followed by otherHtmlInfos, so the
        /// hidden block lands after the template's markup; htmlName is relative to the application
        /// root.
        /// </summary>
        private void ResponseHtmls(string htmlName, string otherHtmlInfos)
        {
            FileStream fs = new FileStream(Server.MapPath("~/" + htmlName), FileMode.OpenOrCreate, FileAccess.Read);
            StreamReader streamReader = new StreamReader(fs, Encoding.UTF8);
            string html = streamReader.ReadToEnd();
            streamReader.Close();
            fs.Close();
            Response.Write(html + otherHtmlInfos);
        }

        /// <summary>
        /// Returns false when the ticket_token cookie is absent or UserProxy returns null for its
        /// value; on success the verified info is left in user_token_info for the rest of
        /// Page_Load.
        /// </summary>
        private bool VerifyTokenInfo()
        {

            if (Request.Cookies["ticket_token"] == null)
            {
                return false;
            }
            UserProxy userProxy = new UserProxy();
            user_token_info = userProxy.VerifyTokenInfo(Request.Cookies["ticket_token"].Value);
            if (user_token_info == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// urlStr is the Base64 query from Page_Load; WechatProxy builds the target URL from it,
        /// and the redirect ends the response.
        /// </summary>
        private void WechatSignIn(string urlStr)
        {
            WechatProxy wechat_proxy = new WechatProxy();
            string wxRetUrlStr = wechat_proxy.GetWechatRedirectUrlForActive(urlStr);
            Response.Redirect(wxRetUrlStr);
        }

        /// <summary>
        /// Fetches a body HTML file by name from the intranet service and returns its text with
        /// /uploadfile paths rewritten to the public base; a failure yields the fixed error text
        /// instead of throwing.
        /// </summary>
        private string GetHtmlText(string htmlName)
        {

            string htmlStr = imgServiceForIntranet + "cesahtmls//" + htmlName;
            // The probe and the fetch are two separate GETs with 5 s and 10 s timeouts; if the
            // fetch fails after the probe passes, the null check below still yields the error
            // text.
            if (CheckNet(htmlStr))
            {
                return (ProcessItemToString(htmlStr) ?? "error:正文加载失败！").Replace("/uploadfile", imgServiceForPublic);
            }
            return "error:正文加载失败！";


        }

        /// <summary>
        /// Returns true only when a GET to url answers 200 OK within 5 seconds; error statuses make
        /// GetResponse throw WebException and, like timeouts and malformed URLs, end in the catch
        /// as false.
        /// </summary>
        private bool CheckNet(string url)
        {
            HttpWebResponse res = null;
            bool result = false;
            try
            {
                //设置HttpWebResponse

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.KeepAlive = true;
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;
                httpWebRequest.Method = "GET";
                httpWebRequest.Accept = "*/* ";
                httpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/536.5 (KHTML, like Gecko) Chrome/19.0.1084.56 Safari/536.5";
                httpWebRequest.Referer = url;
                httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                httpWebRequest.Timeout = 5000;

                res = (HttpWebResponse)httpWebRequest.GetResponse();
                if (res.StatusCode == HttpStatusCode.OK)
                {
                    result = true;
                }

                if (res != null)
                {
                    res.Close();
                }

                return result;
            }
            catch (Exception ex)
            {
                if (res != null)
                    res.Close();
                return false;
            }
        }

        /// <summary>
        /// Downloads URL as UTF-8 text with a 10-second timeout; returns null for a non-200 status
        /// or any exception, closing the reader, stream and response on both paths.
        /// </summary>
        private string ProcessItemToString(String URL)
        {
            HttpWebResponse res = null;
            Stream stream_Response = null;
            StreamReader streamReader = null;
            string result = null;
            try
            {
                //设置HttpWebResponse

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.KeepAlive = true;
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;
                httpWebRequest.Method = "GET";
                httpWebRequest.Accept = "*/* ";
                httpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/536.5 (KHTML, like Gecko) Chrome/19.0.1084.56 Safari/536.5";
                httpWebRequest.Referer = URL;
                httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                httpWebRequest.Timeout = 10000;

                res = (HttpWebResponse)httpWebRequest.GetResponse();
                if (res.StatusCode == HttpStatusCode.OK)
                {

                    stream_Response = res.GetResponseStream();
                    streamReader = new StreamReader(stream_Response, Encoding.UTF8);
                    result = streamReader.ReadToEnd();
                }


                if (streamReader != null)
                {
                    streamReader.Close();
                }
                if (stream_Response != null)
                {
                    stream_Response.Close();
                }
                if (res != null)
                {
                    res.Close();
                }

                return result;
            }
            catch (Exception ex)
            {
                if (streamReader != null)
                {
                    streamReader.Close();

                }
                if (stream_Response != null)
                {
                    stream_Response.Close();
                }
                if (res != null)
                    res.Close();
                return null;
            }
        }

        /// <summary>
        /// Formats a nullable time as yyyy-MM-dd HH:mm:ss on a 24-hour clock; null and any
        /// formatting failure both give an empty string, so the label stays empty.
        /// </summary>
        private string DateTimetoString(Nullable<DateTime> date)
        {
            if (date == null)
            {
                return "";
            }
            try
            {
                return date.Value.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch
            {
                return "";
            }
        }

        //判断用户是否绑定电话
        private string CheckCurrUserPhone()
        {

            // Needs user_token_info set by Page_Load. Returns the bound phone number; returns null
            // after writing login.html when the phone is empty, and returns null without writing
            // anything when the user lookup is empty.
            string mainUsers = new UserProxy().QueryMainUsersByUserId(user_token_info.user_id);
            if (!String.IsNullOrEmpty(mainUsers))
            {
                Main_users mu = JsonConvert.DeserializeObject<Main_users>(mainUsers);
                if (!string.IsNullOrEmpty(mu.phone))
                {
                    return mu.phone;
                }
                else
                {
                    // Because login.html is already written here, callers write nothing further
                    // when null comes back.
                    ResponseHtmls("login.html", "");
                    return null;
                }

            }
            else
            {
                return null;
            }
        }

    }
}
