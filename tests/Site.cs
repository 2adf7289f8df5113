using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

// the tests share one running program, its database and its Redis
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LANNETRA.Tests
{
    /// <summary>
    /// A browser on the started program: keeps its cookies and does not follow redirects by itself.
    /// Also sets up rows in MariaDB and keys in Redis through their command-line clients.
    /// </summary>
    public class Browser
    {
        public const string Site = "http://127.0.0.1:8080";
        public const string BackEnd = "http://127.0.0.1:8081";
        public readonly CookieContainer Cookies = new CookieContainer();
        public readonly HttpClient Http;

        public Browser()
        {
            Http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false });
        }

        public HttpResponseMessage Get(string url) => Http.GetAsync(url).Result;

        /// <summary>
        /// Signs in as a WeChat user of the stand-in (profile index in stubs/wechat_users.json) the way
        /// a browser does: the page, the stand-in's authorize, OAuth.aspx. Gives where OAuth.aspx sends it.
        /// </summary>
        public string SignIn(int profile = 0, string query = "index=1")
        {
            string authorize = Get(Site + "/LANNETRADefault.aspx?" + query).Headers.Location.ToString().Split('#')[0];
            string callback = Get(authorize + "&user=" + profile).Headers.Location.ToString();
            return Get(callback).Headers.Location?.ToString();
        }

        /// <summary>Signs in as a new user of the stand-in and gives that user's user_id.</summary>
        public int SignInNew(int profile = 0)
        {
            string openid = "oStub000000000000000000000" + (profile + 1);
            Sql("delete from main_users where user_id in (select user_id from wechat_users where openid='" + openid + "'); delete from wechat_users where openid='" + openid + "'");
            SignIn(profile);
            return int.Parse(Sql("select user_id from wechat_users where openid='" + openid + "'"));
        }

        public HttpResponseMessage Post(string url, Dictionary<string, string> fields) =>
            Http.PostAsync(url, new FormUrlEncodedContent(fields)).Result;

        public static string Text(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        /// <summary>The site's Action.aspx with the action's fields.</summary>
        public string Action(string action, params (string, string)[] fields)
        {
            var form = new Dictionary<string, string> { ["Action"] = action };
            foreach (var (k, v) in fields) form[k] = v;
            return Text(Post(Site + "/Action.aspx", form));
        }

        public static string Run(string file, string args, string input = null)
        {
            var start = new ProcessStartInfo(file, args) { RedirectStandardOutput = true, RedirectStandardInput = input != null, RedirectStandardError = true };
            using var p = Process.Start(start);
            if (input != null) { p.StandardInput.Write(input); p.StandardInput.Close(); }
            string output = p.StandardOutput.ReadToEnd();
            string error = p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new Exception(file + " failed: " + error);
            return output.Trim();
        }

        /// <summary>Runs SQL on the database lannetra and gives the first column of the last row, or null.</summary>
        public static string Sql(string sql)
        {
            string output = Run("mariadb", "-N -B lannetra", sql);
            return output.Length == 0 ? null : output.Substring(output.LastIndexOf('\n') + 1).Split('\t')[0];
        }

        public static string Redis(string args) => Run("redis-cli", "-h 127.0.0.1 " + args);
    }
}
