/*
 * Scans the query-string and form values of one request against a single pattern. On the first
 * match it discards the buffered response, writes a fixed error text in its place and ends the
 * request. Check therefore has to run before any output that should survive.
 */
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;

namespace LANNETRA.Web
{
    /// <summary>
    /// 检查请求的QueryString和Form值是否含有SQL注入，有则返回错误信息并结束响应
    /// </summary>
    public class SqlChecker
    {
        private static readonly Regex injection = new Regex(
            @"('|--|/\*|\*/|;|\b(select|insert|update|delete|drop|truncate|alter|exec|execute|union|declare|create)\b)",
            RegexOptions.IgnoreCase);

        private HttpRequest request;
        private HttpResponse response;

        public SqlChecker(HttpRequest request, HttpResponse response)
        {
            this.request = request;
            this.response = response;
        }

        public void Check()
        {
            // The form is scanned only when the query string had no match.
            if (HasInjection(request.QueryString) || HasInjection(request.Form))
            {
                response.Clear();
                response.Write("参数含有非法字符");
                // End stops the request here, so nothing that would follow Check runs once a value
                // matches.
                response.End();
            }
        }

        private bool HasInjection(NameValueCollection values)
        {
            foreach (string key in values.AllKeys)
            {
                string value = values[key];
                // A key with no value gives null and is skipped. Key names themselves are never
                // tested.
                if (value != null && injection.IsMatch(value))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
