// Stand-in for the WeChat Pay SDK (WxPayAPI), a billing service that cannot be reached here.
// It makes order numbers and a prepay order for the JS pay call, and answers unpaid: nothing in it
// ever marks an order paid.
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.UI;

namespace WxPayAPI
{
    public class WxPayApi
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// 商户订单号：时间加随机数
        /// </summary>
        public static string GenerateOutTradeNo()
        {
            lock (random)
            {
                return DateTime.Now.ToString("yyyyMMddHHmmssfff") + random.Next(100000, 999999);
            }
        }

        public static string GenerateNonceStr()
        {
            return Guid.NewGuid().ToString("N");
        }
    }

    public class JsApiPay
    {
        public string openid { get; set; }
        public int total_fee { get; set; }
        public string out_trade_no { get; set; }
        public string productName { get; set; }
        public string attach { get; set; }

        private Page page;
        private string prepay_id;

        public JsApiPay(Page page)
        {
            this.page = page;
        }

        /// <summary>
        /// 统一下单：得到预支付ID（未支付）
        /// </summary>
        public void GetUnifiedOrderResult()
        {
            if (string.IsNullOrEmpty(openid) || string.IsNullOrEmpty(out_trade_no) || total_fee <= 0)
            {
                throw new Exception("统一下单参数缺失");
            }
            // Makes the prepay ID locally without calling WeChat Pay, unlike the SDK, whose
            // unified order gets it from the payment server.
            prepay_id = "wx" + WxPayApi.GenerateNonceStr();
        }

        /// <summary>
        /// JS调起支付的参数（JSON）
        /// </summary>
        public string GetJsApiParameters(string out_trade_no, string total_fee)
        {
            if (prepay_id == null)
            {
                throw new Exception("未统一下单");
            }
            // Both arguments go unused, and paySign hashes the sorted fields with no merchant key,
            // unlike WeChat Pay, which appends the key before signing.
            SortedDictionary<string, string> values = new SortedDictionary<string, string>(StringComparer.Ordinal);
            values["appId"] = ConfigurationManager.AppSettings["appid_mp"];
            values["timeStamp"] = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            values["nonceStr"] = WxPayApi.GenerateNonceStr();
            values["package"] = "prepay_id=" + prepay_id;
            values["signType"] = "MD5";
            string toSign = string.Join("&", values.Select(v => v.Key + "=" + v.Value));
            using (MD5 md5 = MD5.Create())
            {
                values["paySign"] = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(toSign))).Replace("-", "");
            }
            return JsonConvert.SerializeObject(values);
        }
    }

    public class Log
    {
        public static void Debug(string className, string content)
        {
            LogManager.GetLogger(className).Debug(content);
        }

        public static void Info(string className, string content)
        {
            LogManager.GetLogger(className).Info(content);
        }

        public static void Error(string className, string content)
        {
            LogManager.GetLogger(className).Error(content);
        }
    }
}
