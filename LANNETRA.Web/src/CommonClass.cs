/*
 * Wraps Base64 conversion of strings as UTF-8 behind two public helpers, Base64Encode and
 * Base64Decode. Decoding returns its input unchanged when it fails, and encoding does the same if
 * the conversion step throws. LANNETRADefault encodes its query string with it, and OAuth decodes
 * the mypath parameter back.
 */
using System;
using System.Web;
using System.Text;

namespace LANNETRA.Web
{
    public class CommonClass
    {
        public CommonClass()
        {

        }

        #region 编码 解码 Base64

        #region 编码
        /// <summary>
        /// 编码
        /// </summary>
        /// <param name="source">源</param>
        /// <returns></returns>
        public static string Base64Encode(string source)
        {
            return Base64Encode(Encoding.UTF8, source);
        }

        #endregion

        #region 解码
        /// <summary>
        /// 解码
        /// </summary>
        /// <param name="result">源</param>
        /// <returns></returns>
        public static string Base64Decode(string result)
        {
            return Base64Decode(Encoding.UTF8, result);
        }
        #endregion

        #region 编码
        /// <summary>
        /// 编码
        /// </summary>
        /// <param name="encodeType">形式</param>
        /// <param name="source">源</param>
        /// <returns></returns>
        private static string Base64Encode(Encoding encodeType, string source)
        {
            string strResult = string.Empty;
            // GetBytes runs before the try, so a null source throws to the caller; the catch
            // covers only the Convert call.
            byte[] byt = encodeType.GetBytes(source);
            try
            {
                strResult = Convert.ToBase64String(byt);
            }
            catch
            {
                strResult = source;
            }

            return strResult;
        }
        #endregion

        #region 解码

        /// <summary>
        /// 解码
        /// </summary>
        /// <param name="encodeType">解码形式</param>
        /// <param name="result">源</param>
        /// <returns></returns>
        private static string Base64Decode(Encoding encodeType, string result)
        {
            string strResult = string.Empty;
            try
            {
                // Spaces become '+' first, because '+' in a Base64 value sent in a URL query is
                // read back as a space; for example "ab c" is decoded as "ab+c".
                byte[] bt = Convert.FromBase64String(result.Replace(" ", "+"));
                strResult = encodeType.GetString(bt);
            }
            catch
            {
                // Invalid Base64 such as "abc" (length not a multiple of four) is returned as
                // given; a null input also lands here through Replace and comes back as null.
                strResult = result;
            }

            return strResult;
        }
        #endregion

        #endregion
    }
}
