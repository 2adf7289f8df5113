/*
 * Turns a UserTokenInfo into a signed token and back. BuildNewToken writes only the user_id claim.
 * VerifyTokenInfo maps the verified payload onto a UserTokenInfo, so a token made here fills no
 * other field of that class.
 */
using JWT.Algorithms;
using JWT.Builder;
using LANNETRA.Model;
using System;
using System.Configuration;

namespace LANNETRA.Service
{
    /// <summary>
    /// Signs and checks the user's ticket token (JWT, HS256) with the key in the setting tokenKey.
    /// </summary>
    public class VerifyService
    {
        /// <summary>
        /// Read once per instance from AppSettings. Both methods use it as the HMAC secret, so a
        /// token only verifies where the same setting is in place.
        /// </summary>
        private string tokenKey = ConfigurationManager.AppSettings["tokenKey"];

        public string BuildNewToken(UserTokenInfo user_token_info)
        {
            return JwtBuilder.Create()
                .WithAlgorithm(new HMACSHA256Algorithm())
                .WithSecret(tokenKey)
                .AddClaim("user_id", user_token_info.user_id)
                .Encode();
        }

        /// <summary>
        /// 校验失败返回null
        /// </summary>
        public UserTokenInfo VerifyTokenInfo(string token)
        {
            try
            {
                // MustVerifySignature makes Decode throw on a token signed with another key or
                // altered, and the catch turns that into null. A non-null result is the payload
                // deserialized into UserTokenInfo.
                return JwtBuilder.Create()
                    .WithAlgorithm(new HMACSHA256Algorithm())
                    .WithSecret(tokenKey)
                    .MustVerifySignature()
                    .Decode<UserTokenInfo>(token);
            }
            catch (Exception ex)
            {
                LogHelper.Error("VerifyTokenInfo error : " + ex.Message);
                return null;
            }
        }
    }
}
