/*
 * Sends GET, POST, PUT and DELETE requests and wraps each reply in an HttpResult. GET appends the
 * dictionary to the URL as a query string and calls TransferResponse directly. The other verbs go
 * through CreateHttpResponse, which uses PutParameters to form-encode the dictionary into the
 * request body before sending. TransferResponse counts only status 200 as success; for any other
 * reply it tries to read an error number and message from named fields of a JSON body. Exceptions
 * other than WebException become a result with ErrorNo -1, and POST is the only verb that turns a
 * failed result into an exception.
 */
using System;
using System.Net;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace LANNETRA.Service
{
	/// <summary>
	/// HTTP访问资源通用类
	/// </summary>
	public class HttpWebResponseUtility
	{
		/// <summary>
		/// Sent as the User-Agent whenever the caller passes null or an empty string.
		/// </summary>
		private static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

		/// <summary>
		/// 创建GET方式的HTTP请求
		/// </summary>
		/// <param name="url">请求的URL</param>
		/// <param name="parameters">随同请求发送的参数名称及参数值字典</param>
		/// <param name="timeout">请求的超时时间</param>
		/// <param name="userAgent">请求的客户端浏览器信息，可以为空</param>
		/// <param name="cookies">随同HTTP请求发送的Cookie信息，如果不需要身份验证可以为空</param>
		/// <returns></returns>
        public static HttpResult CreateGetHttpResponse(string url, IDictionary<string, string> parameters = null, int? timeout = 30000, string userAgent = null, CookieCollection cookies = null)
		{
			if (string.IsNullOrEmpty(url))
			{
				throw new ArgumentNullException("url");
			}

			//如果需要POST数据  
			if (parameters != null && parameters.Count > 0)
			{
				StringBuilder builder = new StringBuilder(url);
				builder.Append("?");
				// Keys and values are appended as given, so {a:1, b:2} yields url?a=1&b=2&, and
				// the Remove below drops the final '&'.
				parameters.ToList().ForEach(p => builder.Append(p.Key).Append("=").Append(p.Value).Append("&"));
				builder.Remove(builder.Length - 1, 1);
				url = builder.ToString();
			}

			// WebRequest.Create runs outside the try, so a malformed URL throws to the caller
			// instead of producing a failed result.
			var request = WebRequest.Create(url) as HttpWebRequest;
			request.Method = "GET";
			request.UserAgent = DefaultUserAgent;

			if (!string.IsNullOrEmpty(userAgent))
			{
				request.UserAgent = userAgent;
			}
			// A null timeout leaves the request's own default; values are in milliseconds, so the
			// default of 30000 means 30 seconds.
			if (timeout.HasValue)
			{
				request.Timeout = timeout.Value;
			}
			if (cookies != null)
			{
				request.CookieContainer = new CookieContainer();
				request.CookieContainer.Add(cookies);
			}
			//发送请求并获取相应回应数据
			try
			{
				return TransferResponse(request.GetResponse() as HttpWebResponse);
			}
			catch (WebException ex)
			{
				// For error statuses, GetResponse throws a WebException that still carries the
				// server's reply, so its status and body are read here; when no reply arrived the
				// response is null and TransferResponse returns a bare failure.
				return TransferResponse(ex.Response as HttpWebResponse);
			}
			catch (Exception ex)
			{
				// Any other exception becomes a failed result carrying ErrorNo -1 and the
				// exception message.
				return GetErrorResult(ex.Message);
			}
		}

		/// <summary>
		/// 创建POST方式的HTTP请求
		/// </summary>
		/// <param name="url">请求的URL对象</param>
		/// <param name="parameters">随同请求POST的参数名称及参数值字典</param>
		/// <param name="timeout">请求的超时时间</param>
		/// <param name="userAgent">请求的客户端浏览器信息，可以为空</param>
		/// <param name="requestEncoding">发送HTTP请求时所用的编码</param>
		/// <param name="cookies">随同HTTP请求发送的Cookie信息，如果不需要身份验证可以为空</param>
		/// <returns></returns>
        public static HttpResult CreatePostHttpResponse(string url, IDictionary<string, string> parameters = null, int? timeout = 6000000, string userAgent = null, string requestEncoding = "utf-8", 
                                                        CookieCollection cookies = null, string errorNo = "err_no", string errorMsg = "err_msg")
		{
            // Unlike the other verbs, POST never hands back a failed result: any failure,
            // including a non-200 reply or ErrorNo -1, is replaced by a generic exception, so the
            // caller never sees ErrorNo or ErrorMessage. The default timeout of 6000000 ms is 100
            // minutes.
            HttpResult result = CreateHttpResponse(url, parameters, "POST", timeout, userAgent, requestEncoding, cookies, errorNo, errorMsg);
            if (!result.IsSuccess)
            {
                throw new Exception("连接接口超时或失败！");
            }
            else
            {
                return result;
            }
		}

		/// <summary>
		/// PUT and DELETE differ only in the verb; both fix the error field names to err_no and
		/// err_msg and return failures instead of throwing.
		/// </summary>
		public static HttpResult CreatePutHttpResponse(string url, IDictionary<string, string> parameters = null, int? timeout = 30000, string userAgent = null, string requestEncoding = "utf-8",
		                                               CookieCollection cookies = null)
		{

            return CreateHttpResponse(url, parameters, "PUT", timeout, userAgent, requestEncoding, cookies, "err_no", "err_msg");
		}

        public static HttpResult CreateDeleteHttpResponse(string url, IDictionary<string, string> parameters = null, int? timeout = 30000, string userAgent = null, string requestEncoding = "utf-8",
                                                          CookieCollection cookies = null)
        {

            return CreateHttpResponse(url, parameters, "DELETE", timeout, userAgent, requestEncoding, cookies, "err_no", "err_msg");
        }

		/// <summary>
		/// 创建HTTP请求
		/// </summary>
		/// <param name="url">请求的URL对象</param>
		/// <param name="parameters">随同请求POST的参数名称及参数值字典</param>
		/// <param name="method">方式，POST、PUT等</param>
		/// <param name="timeout">请求的超时时间</param>
		/// <param name="userAgent">请求的客户端浏览器信息，可以为空</param>
		/// <param name="requestEncoding">发送HTTP请求时所用的编码</param>
		/// <param name="cookies">随同HTTP请求发送的Cookie信息，如果不需要身份验证可以为空</param>
		/// <returns></returns>
        private static HttpResult CreateHttpResponse(string url, IDictionary<string, string> parameters, string method, int? timeout = 30000, string userAgent = null, string requestEncoding = "utf-8",
                                                     CookieCollection cookies = null, string errorNo="err_no", string errorMsg = "err_msg")
		{
			if (string.IsNullOrEmpty(url))
			{
				throw new ArgumentNullException("url");
			}
			// The encoding name is resolved only when a non-empty body is written, and that
			// happens inside the try, so an unknown name ends as an ErrorNo -1 result.
			if (requestEncoding == null)
			{
				throw new ArgumentNullException("requestEncoding");
			}
			HttpWebRequest request = null;
			//如果是发送HTTPS请求  
			if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
			{
				// The ServicePointManager callback is process-wide state, so assigning it here
				// affects every later HTTPS request in the application domain. HTTPS requests are
				// also sent as HTTP/1.0.
				ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
				request = WebRequest.Create(url) as HttpWebRequest;
				request.ProtocolVersion = HttpVersion.Version10;
			}
			else
			{
				request = WebRequest.Create(url) as HttpWebRequest;
			}
			request.Method = method;
			// The form content type is set for every verb, even when no body is written.
			request.ContentType = "application/x-www-form-urlencoded";

			if (!string.IsNullOrEmpty(userAgent))
			{
				request.UserAgent = userAgent;
			}
			else
			{
				request.UserAgent = DefaultUserAgent;
			}

			if (timeout.HasValue)
			{
				request.Timeout = timeout.Value;
			}
			if (cookies != null)
			{
				request.CookieContainer = new CookieContainer();
				request.CookieContainer.Add(cookies);
			}
			//发送请求并获取相应回应数据
			try
			{
				//如果需要POST数据  
				if (parameters != null )
				{
					// An empty dictionary passes the null check, but PutParameters then writes
					// nothing, so the request is sent without a body.
					PutParameters(request, parameters, requestEncoding);
				}
                // The success path reads the reply with the default field names; only the
                // WebException path below uses the caller's errorNo and errorMsg, because
                // GetResponse reports error statuses by throwing.
                return TransferResponse(request.GetResponse() as HttpWebResponse, "utf-8", "err_no",  "err_msg");
			}
			catch (WebException ex)
			{
                return TransferResponse(ex.Response as HttpWebResponse, "utf-8", errorNo, errorMsg);
			}
			catch (Exception ex)
			{
				return GetErrorResult(ex.Message);
			}
		}

		/// <summary>
		/// 请求参数写入请求流.
		/// </summary>
		private static void PutParameters(HttpWebRequest request, IDictionary<string, string> parameters, string requestEncoding = "utf-8")
		{
			if (parameters != null && parameters.Count != 0)
			{
				StringBuilder paramList = new StringBuilder();
				int i = 0;
				foreach (string key in parameters.Keys)
				{
					if (i > 0)
					{
                        // Only values are URL-encoded; keys are written as given. For {name:"a b",
                        // id:"3"} the body is name=a+b&id=3, and the counter i decides whether a
                        // leading '&' is needed.
                        paramList.AppendFormat("&{0}={1}", key, HttpUtility.UrlEncode(parameters[key]));
					}
					else
					{
                        paramList.AppendFormat("{0}={1}", key, HttpUtility.UrlEncode(parameters[key]));
					}
					i++;
				}
				byte[] data = Encoding.GetEncoding(requestEncoding).GetBytes(paramList.ToString());
				// The body has to be written and the stream closed before GetResponse sends the
				// request; the using block does the closing.
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(data, 0, data.Length);
				}
			}
		}

		/// <summary>
		/// 验证证书
		/// </summary>
		private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain,
			SslPolicyErrors errors)
		{
			// Accepts the server certificate only when neither the chain check nor the name check
			// raised an SSL policy error.
			return errors == SslPolicyErrors.None;
		}


		/// <summary>
		/// 传递一个HTTP请求的响应
		/// <para>响应成功返回的响应消息就是对象数据,请求失败返回的响应消息示例:</para>
		/// <para>{"ErrorMessage":"Test Local","ErrorNo":9998,"Message":null,"IsSuccess":false}</para>
		/// </summary>
		/// <param name="response">响应对象</param>
		/// <param name="encoding">解析编码</param>
		/// <returns></returns>
        private static HttpResult TransferResponse(HttpWebResponse response, string encoding = "utf-8", string errorNo = "err_no",  string errorMsg = "err_msg")
		{
			// The result starts as a failure, so a null response returns IsSuccess false with no
			// code, message or error fields.
			var result = new HttpResult { IsSuccess = false };
			if (response != null)
			{
				using (Stream stream = response.GetResponseStream())
				{
					using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding(encoding)))
					{
						result.Code = response.StatusCode;
						// The whole body is kept in Message whether the request succeeded or
						// failed.
						result.Message = reader.ReadToEnd();
                        // Only exactly 200 counts as success; a 201 or 204 leaves IsSuccess false
                        // and goes down the JSON path.
                        if (result.Code == HttpStatusCode.OK)//根据响应状态码判断数据响应是否成功。成功同时表示turn数据是程序所需
                        {
                            result.IsSuccess = true;
                        }
                        else//转换成Json
                        {
                            //根据响应状态码判断数据响应是否成功,并记录成功或失败的时候传回来的message
                            // A body that is not JSON with both fields throws nothing; the result
                            // still fails.
                            try
                            {
                                // With the default names, the body {"err_msg":"bad
                                // key","err_no":"12"} gives ErrorMessage "bad key" and ErrorNo 12.
                                // A missing field makes ToString throw after earlier assignments,
                                // so ErrorMessage can be set while ErrorNo stays 0.
                                var errorJson = JsonConvert.DeserializeObject<JObject>(result.Message);
                                result.ErrorMessage = errorJson[errorMsg].ToString();
                                result.ErrorNo = Convert.ToInt32(errorJson[errorNo].ToString());
                            }
                            catch (Exception)
                            {
                            }
                        }
					}
				}
			}
			return result;
		}

		/// <summary>
		/// 获取错误结果
		/// </summary>
		/// <param name="message">错误消息</param>
		/// <returns></returns>
		private static HttpResult GetErrorResult(string message)
		{
			// ErrorNo -1 marks failures that produced no reply to parse, which keeps them apart
			// from error numbers read from a reply body.
			return new HttpResult { IsSuccess = false, ErrorMessage = message, ErrorNo = -1 };
		}
	}
}
