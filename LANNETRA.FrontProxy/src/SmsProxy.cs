/*
 * Decides whether a phone may be sent an SMS verification code, and later checks a code the user
 * types in. GetVerificationCode runs its gates in order: captcha fields present, caller IP region
 * via CheckIpArea and GetIpArea unless allowAllIp is set, phone format, then per-IP and per-phone
 * limits held in RedisSMSStatusQueue. Only after those gates does it post a new six-digit code
 * with the captcha fields to the yzmInterface service. SendMsgByNet and SendMsgByWechat read the
 * stored record for the phone and compare the code. They delete the record on a match or after
 * five misses, and the Wechat variant also posts to the Interface service.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using LANNETRA.Model;
using LANNETRA.Service;
using System.Configuration;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace LANNETRA.FrontProxy
{
    public class SmsProxy:DBProxy
    {
        /// <summary>
        /// A single cryptographic generator is shared by all instances and used by
        /// GenerateCheckCode.
        /// </summary>
        private static readonly RandomNumberGenerator rnd = RandomNumberGenerator.Create();

        /// <summary>
        /// 从ip city库中获取ip所属地区
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public String GetIpArea(String ip)
        {
            using (WebClient webClient = new WebClient())
            {
                // The ip goes into the query string as given, and the base address comes from the
                // ipAreaInterface setting; the reply is plain text.
                string getUrl = String.Format("{1}/query/?ip={0}&datatype=txt&token=YOUR_IP138_TOKEN", ip, getConfigItem("ipAreaInterface"));
                webClient.Encoding = Encoding.GetEncoding("UTF-8");
                // DownloadString throws WebException on network or HTTP errors; nothing here
                // catches it, so it reaches CheckIpArea's caller.
                string result = webClient.DownloadString(getUrl);
                return result;
            }
        }
        /// <summary>
        /// 检测ip是否属于北京
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public bool CheckIpArea(string ip)
        {
            // Results are cached per ip in two lists, a whitelist (true) and a blacklist (false),
            // and the whitelist is checked first.
            RedisSMSStatusQueue client = RedisSMSStatusQueue.Instance;
            //已在白名单中
           if (client.GetSmsIpInfo(ip, true) != null)
            {
                return true;
            }
            //已在黑名单中
            if (client.GetSmsIpInfo(ip, false) != null)
            {
                return false;
            }

            //根据ip获取地区
            string result = GetIpArea(ip);

            //解析异常
            if (!result.Contains(ip))
            {
                return false;
            }

            //北京仅限白名单
            if (result.Contains("北京"))
            {
                client.SetSmsIpInfo(ip, result, true);
                return true;
            }

            //加入黑名单
            client.SetSmsIpInfo(ip, result, false);
            return false;
            
        }


        /// <summary>
        /// Convert.ToBoolean returns false for a missing setting and throws FormatException for any
        /// text other than true or false, which makes SmsProxy construction fail.
        /// </summary>
        private bool allowAllIp = Convert.ToBoolean(ConfigurationManager.AppSettings["allowAllIp"]);
        /// <summary>
        /// A missing setting gives 0, which blocks an IP as soon as its counter is above 0;
        /// negative or non-numeric text throws during construction.
        /// </summary>
        private uint yzmLimitCount = Convert.ToUInt32(ConfigurationManager.AppSettings["yzmLimitCount"]);

        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <param name="phone"></param>
        /// <returns>0 参数有误；1 调用图片验证码接口；-1生成验证码成功；3超出发送次数</returns>
        public int GetVerificationCode(string phone, string ip, string c_session, string sig, string token, string scene)
        {
            try
            {
                // If any captcha field is missing, the caller is sent back to the image captcha
                // (1) before any cache or network access.
                if (c_session == null || sig == null || token == null || scene == null)
                {
                    return 1;//调用图片验证码接口
                }


                RedisSMSStatusQueue client = RedisSMSStatusQueue.Instance;

                //不允许全国发送
                if (!allowAllIp && !CheckIpArea(ip))
                {
                    client.SetDenyDateIpPhoneInfo(ip, phone);
                    return 1;//调用图片验证码接口
                }

                //判断手机号格式
                if (!Regex.IsMatch(phone, @"^1[0-9]{10}$"))
                {
                    return 0;
                }

                // If a code record for this phone already exists, the method returns -1 at the end
                // without sending a new code or touching any counter.
                if (client.GetSms(phone) == null)
                {
                    // Because the test is strictly greater-than, the count may equal the limit:
                    // with yzmLimitCount 5, a count of 5 passes and 6 is refused.
                    if (client.GetIpCount("sms_ip:" + ip) > yzmLimitCount)//ip发送次数超限
                    {
                        client.SetOverCountDateIpPhoneInfo(ip, phone);
                        return 1;//调用图片验证码接口
                    }
                    if (client.GetPhoneInfo("sms_phone:" + phone) != null)//同一个手机号一小时之内只能获取一次
                    {
                        return 1;//调用图片验证码接口
                    }
                    //2、生成验证码
                    string yzm = GenerateCheckCode();


                    //3、阿里短信，图片验证码校验
                    Dictionary<string, string> paramlist = new Dictionary<string, string>
                    {
                        {"c_session", c_session },
                        {"sig", sig },
                        {"token", token },
                        {"scene", scene },
                        {"phone", phone },
                        {"yzm", yzm }
                    };
                    // The code travels with the captcha fields, so the remote service checks the
                    // captcha and delivers the SMS in one call.
                    HttpResult ylResult = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("yzmInterface") + "/verify_send", paramlist);

                    // Only the exact reply text 1 counts as success. Any other text, including an
                    // empty reply, is recorded and sends the caller back to the captcha.
                    if (ylResult.Message != "1")
                    {
                        client.SetYzmFailDateIpPhoneInfo(ip, phone, ylResult.Message);//验证失败
                        return 1;//调用图片验证码接口
                    }



                    //成功
                    //4、ip访问总次数加1，过期时间
                    client.UpdateIpExpire("sms_ip:" + ip);
                    // These cache writes run only after a successful remote reply, so failed
                    // attempts neither count against the IP limit nor block the phone.
                    client.SetPhoneInfo("sms_phone:" + phone, ip);//仅做手机号记录 无其他信息
                    client.SetDateIpPhoneInfo(ip, phone);
                    client.SetSuccessDateIpPhoneInfo(ip, phone);
                    return -1;//生成验证码成功

                }
                return -1;
            }
            catch (Exception ex)
            {
                // The exception message is logged and reported as 0, the same code returned for a
                // bad phone format.
                LogHelper.Error("短信验证码添加失败！" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 随机生成6位验证码
        /// </summary>
        /// <returns></returns>
        private string GenerateCheckCode()
        {
            // Four random bytes give a uint from 0 to 4294967295. value % 900000 maps it to
            // 0..899999, and adding 100000 yields six digits; for example, 1234567 becomes 334567
            // and then 434567.
            byte[] bytes = new byte[4];
            rnd.GetBytes(bytes);
            uint value = BitConverter.ToUInt32(bytes, 0);
            return (100000 + value % 900000).ToString();
        }


        /// <summary>
        /// 验证发送短信
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="validateCode"></param>
        /// <returns></returns>
        public int SendMsgByNet(string phone, int validateCode)
        {
            RedisSMSStatusQueue client = RedisSMSStatusQueue.Instance;
            string smsString = client.GetSms(phone);
            if (smsString == null)
            {
                return -1;//验证码过期
            }
            // The stored record has the form phone|code|flag; the parsing that follows needs at
            // least three fields, with a numeric code and flag.
            string[] sms = smsString.Split('|');

            string smsPhone = sms[0];
            int smsYzm = Convert.ToInt32(sms[1]);

            //未发送
            if (Convert.ToInt32(sms[2]) == 0)
            {
                return 0;//验证失败 或 验证码错误 短信发送次数过多
            }

            //验证通过
            if (phone == smsPhone && smsYzm == validateCode)
            {
                client.DelSms(phone);
                return 1;
            }
            //验证码错误，错满5次作废
            if (client.AddSmsFailCount(phone) >= 5)
            {
                client.DelSms(phone);
            }
            return 0;
        }

        /// <summary>
        /// 验证发送短信
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="validateCode"></param>
        /// <returns></returns>
        public int SendMsgByWechat(string phone, int validateCode,int user_id)
        {
            RedisSMSStatusQueue client = RedisSMSStatusQueue.Instance;
            string smsString = client.GetSms(phone);
            if (smsString == null)
            {
                return -1;//验证码过期
            }
            string[] sms = smsString.Split('|');

            string smsPhone = sms[0];
            int smsYzm = Convert.ToInt32(sms[1]);

            //未发送
            if (Convert.ToInt32(sms[2]) == 0)
            {
                return 0;//验证失败 或 验证码错误 短信发送次数过多
            }

            //验证通过
            if (phone == smsPhone && smsYzm == validateCode)
            {
                // On a correct code, the remote Interface service is called with phone, code and
                // user_id.
                Dictionary<string, string> paramlist = new Dictionary<string, string>
                {
                    {"phone", phone },
                     {"validateCode", validateCode.ToString() },
                      {"user_id", user_id.ToString() }
                };

                int resultFlag;
                try
                {
                    // The record is deleted only after the POST returns. If the POST throws, the
                    // record stays and the code can be tried again.
                    HttpResult httpResult = HttpWebResponseUtility.CreatePostHttpResponse(getConfigItem("Interface") + "/SendMsgByWechat", paramlist);
                    client.DelSms(phone);
                    // If the reply is not an integer, the record has already been deleted, and the
                    // catch still returns 0.
                    resultFlag = Convert.ToInt32(httpResult.Message);
                }
                catch(Exception)
                {
                    resultFlag = 0;
                }
                return resultFlag;
            }
            //验证码错误，错满5次作废
            if (client.AddSmsFailCount(phone) >= 5)
            {
                client.DelSms(phone);
            }
            return 0;
        }
    }
}
