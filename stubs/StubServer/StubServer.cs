// Stand-in for the outside services the site calls, all in one small HttpListener program
// (http://127.0.0.1:8090/, or the prefix in App.config). Its data lives in stubs/:
//  - WeChat web sign-in and user info (open.weixin.qq.com, api.weixin.qq.com):
//    /connect/oauth2/authorize, /sns/oauth2/access_token, /sns/userinfo, over the profiles in
//    wechat_users.json;
//  - the slider-captcha-and-SMS service behind the setting yzmInterface: /verify_send. The captcha
//    check is plain (c_session, sig, token and scene all given); the SMS goes to outbox.txt and is
//    recorded through RedisSMSStatusQueue.AddSMSStatus, as the real sender does;
//  - the IP-area lookup (api.ip138.com): /query/, over the ranges in ip_areas.txt;
//  - the file server behind imgServiceForIntranet: every other path, from the folder files/;
//  - the WeChat token service that shares Redis with the site: a JS-SDK ticket of its own making in
//    dyh:wechat:jsapi_ticket, set at start for two hours and renewed every hour.
using LANNETRA.Service;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace LANNETRA.Stubs
{
    public static class StubServer
    {
        #region 状态

        private static string stubsDir;
        private static string filesDir;
        private static JArray users;
        // network, mask, area
        private static List<Tuple<uint, uint, string>> ipAreas;
        private static readonly object sync = new object();
        // code -> { openid, scope }; a code is good once
        private static readonly Dictionary<string, string[]> codes = new Dictionary<string, string[]>();
        // access_token -> openid
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private static Timer ticketTimer;

        private static readonly Dictionary<string, string> contentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html; charset=utf-8" }, { ".htm", "text/html; charset=utf-8" },
            { ".txt", "text/plain; charset=utf-8" }, { ".css", "text/css; charset=utf-8" },
            { ".js", "application/javascript; charset=utf-8" }, { ".json", "application/json; charset=utf-8" },
            { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" },
            { ".gif", "image/gif" }, { ".svg", "image/svg+xml" }, { ".mp4", "video/mp4" }
        };

        #endregion

        public static void Main(string[] args)
        {
            string prefix = ConfigurationManager.AppSettings["prefix"];
            if (string.IsNullOrEmpty(prefix))
                prefix = "http://127.0.0.1:8090/";
            stubsDir = FindStubsDir();
            filesDir = Path.GetFullPath(Path.Combine(stubsDir, "files"));
            users = JArray.Parse(File.ReadAllText(Path.Combine(stubsDir, "wechat_users.json"), Encoding.UTF8));
            ipAreas = LoadIpAreas(Path.Combine(stubsDir, "ip_areas.txt"));
            ticketTimer = new Timer(RenewJsapiTicket, null, 0, 3600 * 1000);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("stand-ins listening on {0}, data in {1}", prefix, stubsDir);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private static void Handle(HttpListenerContext ctx)
        {
            string raw = ctx.Request.RawUrl;
            try
            {
                if (!raw.StartsWith("/"))
                    raw = new Uri(raw).PathAndQuery;
                int q = raw.IndexOf('?');
                string path = q < 0 ? raw : raw.Substring(0, q);
                NameValueCollection query = HttpUtility.ParseQueryString(q < 0 ? "" : raw.Substring(q + 1), Encoding.UTF8);

                if (path == "/connect/oauth2/authorize") Authorize(ctx, query);
                else if (path == "/sns/oauth2/access_token") AccessToken(ctx, query);
                else if (path == "/sns/userinfo") UserInfo(ctx, query);
                else if (path == "/verify_send") VerifySend(ctx);
                else if (path == "/query/" || path == "/query") QueryIp(ctx, query);
                else ServeFile(ctx, path);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try { Text(ctx, 500, ex.Message); } catch (Exception) { }
            }
            Console.WriteLine("{0} {1} {2}", ctx.Request.HttpMethod, raw, ctx.Response.StatusCode);
        }

        #region 微信网页授权

        /// <summary>
        /// Signs in a profile (query field user: an openid or a 0-based index, else the first) and
        /// sends the browser back to redirect_uri with a fresh code and the same state.
        /// </summary>
        private static void Authorize(HttpListenerContext ctx, NameValueCollection query)
        {
            string redirect = query["redirect_uri"];
            if (string.IsNullOrEmpty(redirect))
            {
                Text(ctx, 400, "redirect_uri missing");
                return;
            }
            JObject user = PickUser(query["user"]);
            if (user == null)
            {
                Text(ctx, 400, "unknown user: " + query["user"]);
                return;
            }
            string code = NewId();
            lock (sync)
            {
                codes[code] = new[] { (string)user["openid"], query["scope"] ?? "snsapi_base" };
            }
            string sep = redirect.IndexOf('?') < 0 ? "?" : (redirect.EndsWith("?") || redirect.EndsWith("&") ? "" : "&");
            ctx.Response.Redirect(redirect + sep + "code=" + code + "&state=" + HttpUtility.UrlEncode(query["state"] ?? ""));
            ctx.Response.Close();
        }

        /// <summary>
        /// Swaps a code issued by Authorize, once, for an access_token of that user.
        /// </summary>
        private static void AccessToken(HttpListenerContext ctx, NameValueCollection query)
        {
            string code = query["code"] ?? "";
            string[] issued;
            string token = NewId();
            lock (sync)
            {
                if (codes.TryGetValue(code, out issued))
                {
                    codes.Remove(code);
                    tokens[token] = issued[0];
                }
            }
            if (issued == null)
            {
                Json(ctx, new JObject { { "errcode", 40029 }, { "errmsg", "invalid code" } });
                return;
            }
            Json(ctx, new JObject
            {
                { "access_token", token }, { "expires_in", 7200 }, { "refresh_token", NewId() },
                { "openid", issued[0] }, { "scope", issued[1] }
            });
        }

        /// <summary>
        /// The profile of openid, for an access_token issued for that openid.
        /// </summary>
        private static void UserInfo(HttpListenerContext ctx, NameValueCollection query)
        {
            string openid;
            lock (sync)
            {
                tokens.TryGetValue(query["access_token"] ?? "", out openid);
            }
            JObject user = openid == null ? null : PickUser(openid);
            if (user == null || openid != query["openid"])
            {
                Json(ctx, new JObject { { "errcode", 40001 }, { "errmsg", "invalid credential, access_token is invalid or not latest" } });
                return;
            }
            JObject profile = (JObject)user.DeepClone();
            profile["privilege"] = new JArray();
            Json(ctx, profile);
        }

        private static JObject PickUser(string which)
        {
            if (string.IsNullOrEmpty(which))
                return (JObject)users[0];
            foreach (JObject u in users)
            {
                if ((string)u["openid"] == which)
                    return u;
            }
            int i;
            if (int.TryParse(which, out i) && i >= 0 && i < users.Count)
                return (JObject)users[i];
            return null;
        }

        #endregion

        #region 滑块验证码与短信

        /// <summary>
        /// Checks the captcha fields, "sends" the code to outbox.txt, records it in smsList and
        /// answers "1"; a failed check answers its error text and records nothing.
        /// </summary>
        private static void VerifySend(HttpListenerContext ctx)
        {
            string body;
            using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            NameValueCollection form = HttpUtility.ParseQueryString(body, Encoding.UTF8);
            foreach (string key in new[] { "c_session", "sig", "token", "scene" })
            {
                if (string.IsNullOrEmpty(form[key]))
                {
                    Text(ctx, 200, "滑块验证失败：缺少" + key);
                    return;
                }
            }
            string phone = form["phone"] ?? "";
            string yzm = form["yzm"] ?? "";
            if (!Regex.IsMatch(phone, @"^[0-9]{5,20}$") || !Regex.IsMatch(yzm, @"^[0-9]{4,8}$"))
            {
                Text(ctx, 200, "短信发送失败：手机号或验证码有误");
                return;
            }

            int count;
            lock (sync)
            {
                string outbox = Path.Combine(stubsDir, "outbox.txt");
                File.AppendAllText(outbox, string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t【LANNETRA】您的验证码是{2}，请勿告诉他人。\n", DateTime.Now, phone, yzm), new UTF8Encoding(false));
                count = File.ReadLines(outbox, Encoding.UTF8).Count(line => line.Split('\t').Length > 1 && line.Split('\t')[1] == phone);
            }
            RedisSMSStatusQueue.Instance.AddSMSStatus(phone, yzm, 1, count);
            Text(ctx, 200, "1");
        }

        #endregion

        #region 微信JS-SDK票据

        /// <summary>
        /// Puts a new random ticket in dyh:wechat:jsapi_ticket for 7200 s, as WeChat's ticket lasts.
        /// </summary>
        private static void RenewJsapiTicket(object state)
        {
            try
            {
                RedisWebCache.Instance.SaveToCache("dyh:wechat:jsapi_ticket", NewId(), 7200);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
        }

        #endregion

        #region IP地区

        /// <summary>
        /// Answers "ip&lt;TAB&gt;area" for an address in the table, else the address alone.
        /// </summary>
        private static void QueryIp(HttpListenerContext ctx, NameValueCollection query)
        {
            string ip = query["ip"] ?? "";
            string area = null;
            IPAddress address;
            if (IPAddress.TryParse(ip, out address))
            {
                if (address.IsIPv4MappedToIPv6)
                    address = address.MapToIPv4();
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    uint value = ToUInt(address);
                    Tuple<uint, uint, string> row = ipAreas.FirstOrDefault(r => (value & r.Item2) == r.Item1);
                    area = row == null ? null : row.Item3;
                }
            }
            Text(ctx, 200, area == null ? ip : ip + "\t" + area);
        }

        /// <summary>
        /// Rows "a.b.c.d/n&lt;TAB&gt;area"; blank lines and lines starting with # are skipped.
        /// </summary>
        private static List<Tuple<uint, uint, string>> LoadIpAreas(string file)
        {
            List<Tuple<uint, uint, string>> rows = new List<Tuple<uint, uint, string>>();
            foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                    continue;
                int tab = line.IndexOf('\t');
                string[] cidr = line.Substring(0, tab).Trim().Split('/');
                int bits = Convert.ToInt32(cidr[1]);
                uint mask = bits == 0 ? 0 : uint.MaxValue << (32 - bits);
                rows.Add(Tuple.Create(ToUInt(IPAddress.Parse(cidr[0])) & mask, mask, line.Substring(tab + 1).Trim()));
            }
            return rows;
        }

        private static uint ToUInt(IPAddress address)
        {
            byte[] b = address.GetAddressBytes();
            return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
        }

        #endregion

        #region 文件服务

        /// <summary>
        /// Serves files/ (empty segments, as in "cesahtmls//x.html", are skipped); 404 for a
        /// missing file, 403 for a path that would climb out of the folder.
        /// </summary>
        private static void ServeFile(HttpListenerContext ctx, string path)
        {
            if (ctx.Request.HttpMethod != "GET")
            {
                Text(ctx, 405, "method not allowed");
                return;
            }
            string[] parts = Uri.UnescapeDataString(path).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Any(p => p == ".." || p.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0))
            {
                Text(ctx, 403, "forbidden");
                return;
            }
            string full = Path.GetFullPath(Path.Combine(filesDir, string.Join(Path.DirectorySeparatorChar.ToString(), parts)));
            if (!full.StartsWith(filesDir + Path.DirectorySeparatorChar))
            {
                Text(ctx, 403, "forbidden");
                return;
            }
            if (!File.Exists(full))
            {
                Text(ctx, 404, "not found");
                return;
            }
            string type;
            if (!contentTypes.TryGetValue(Path.GetExtension(full), out type))
                type = "application/octet-stream";
            Answer(ctx, 200, type, File.ReadAllBytes(full));
        }

        #endregion

        #region 工具

        /// <summary>
        /// The folder of the data files: the setting stubsdir, else the stubs/ folder above
        /// stubs/StubServer/bin/, else ./stubs, else the working or the exe's folder.
        /// </summary>
        private static string FindStubsDir()
        {
            string exeDir = AppDomain.CurrentDomain.BaseDirectory;
            string[] candidates =
            {
                ConfigurationManager.AppSettings["stubsdir"],
                Path.Combine(exeDir, "..", ".."),
                Path.Combine(Environment.CurrentDirectory, "stubs"),
                Environment.CurrentDirectory,
                exeDir
            };
            foreach (string dir in candidates)
            {
                if (!string.IsNullOrEmpty(dir) && File.Exists(Path.Combine(dir, "wechat_users.json")))
                    return Path.GetFullPath(dir);
            }
            throw new FileNotFoundException("wechat_users.json not found in the stubs folder");
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static void Json(HttpListenerContext ctx, JObject answer)
        {
            Answer(ctx, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(answer.ToString(Formatting.None)));
        }

        private static void Text(HttpListenerContext ctx, int status, string text)
        {
            Answer(ctx, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        private static void Answer(HttpListenerContext ctx, int status, string contentType, byte[] data)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        #endregion
    }
}
