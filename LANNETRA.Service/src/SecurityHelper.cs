/*
 * Static helpers turn strings into MD5 and SHA-1 hex digests, Base64 text, RSA and DES ciphertext,
 * and RSA signatures over MD5 digests. RSAKey produces an XML key pair: the public half feeds
 * EncryptWithRSA and SignatureDeformatter, and the private half feeds DecryptWithRSA and
 * SignatureFormatter. DES callers give an 8-byte key and IV, or rely on the class constants, and
 * CheckStr4DES fits either to 8 bytes. Encodings differ by method: MD5, Base64, signatures and
 * GetBytes use Encoding.Default, while SHA-1 and the public RSA overloads use UTF-8, so a round
 * trip has to use the same family.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace LANNETRA.Service
{
    /// <summary>
    /// The private constructor leaves only the static members usable, so the class works purely as
    /// a function library.
    /// </summary>
    public sealed class SecurityHelper
    {
        // 密钥
        private const string KEY_64 = "CHANGEME";
        /// <summary>
        /// The parameterless DES overloads use these constants as key and IV, after CheckStr4DES
        /// truncates or zero-pads each to 8 bytes.
        /// </summary>
        private const string IV_64 = "CHANGEME";

        private static string publickey;
        private static string privatekey;

        private SecurityHelper() { }

        #region MD5加密

        /// <summary>
        /// 进行MD5加密
        /// </summary>
        /// <param name="str">要加密的字符串</param>
        /// <returns>MD5加密后的字符串</returns>
        public static string HashWithMd5(string str)
        {
            StringBuilder sb = new StringBuilder();
            MD5 md5 = MD5.Create();
            // Encoding.Default follows the machine's configuration, so non-ASCII input can hash
            // differently on hosts with different code pages.
            byte[] hashbytes = md5.ComputeHash(Encoding.Default.GetBytes(str));
            foreach (byte b in hashbytes)
            {
                // "X2" gives two uppercase hex digits per byte, so the 16-byte digest becomes a
                // 32-character string.
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        #endregion

        #region SHA1加密

        /// <summary>
        /// 进行SHA1效验
        /// </summary>
        /// <param name="text">要加密的字符串</param>
        /// <returns>SHA1加密后的字符串</returns>
        public static string CalculateSHA1(string text)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            SHA1Managed cryptoTransformSHA1 = new SHA1Managed();
            // BitConverter yields pairs such as "A1-B2-..." separated by dashes; removing the
            // dashes and lowercasing leaves 40 lowercase hex characters, unlike the uppercase MD5
            // output.
            return BitConverter.ToString(cryptoTransformSHA1.ComputeHash(buffer)).Replace("-", "").ToLower();
        }

        #endregion 

        #region BASE64加密

        /// <summary>
        /// 进行BASE64编码
        /// </summary>
        /// <param name="str">要加密的字符串</param>
        /// <returns>BASE64编码后的字符串</returns>
        public static string EncodeWithBase64(string str)
        {
            // This uses the same Encoding.Default as the one-argument DecodeWithBase64, so the two
            // round-trip on one machine.
            return Convert.ToBase64String(Encoding.Default.GetBytes(str));
        }

        /// <summary>
        /// BASE64解码
        /// </summary>
        /// <param name="str">要解密的字符串</param>
        /// <returns>解码后的字符串</returns>
        public static string DecodeWithBase64(string str)
        {
            return DecodeWithBase64(str, Encoding.Default);
        }

        /// <summary>
        /// BASE64解码
        /// </summary>
        /// <param name="str">要解密的字符串</param>
        /// <param name="encoding">解码字符集</param>
        /// <returns>解码后的字符串</returns>
        public static string DecodeWithBase64(string str, Encoding encoding)
        {
            // Malformed Base64 throws FormatException here; it is not turned into null as it is in
            // DecryptWithDES.
            return encoding.GetString(Convert.FromBase64String(str));
        }

        #endregion　

        #region RSA加密

        /// <summary>
        /// 进行RSA加密
        /// </summary>
        /// <param name="publicKey">公钥</param>
        /// <param name="str">要加密的字符串</param>
        /// <returns>加密后的字符串</returns>
        public static string EncryptWithRSA(String publicKey, string str)
        {
            // These overloads default to UTF-8, so text encrypted here has to be decrypted with a
            // UTF-8 overload to come back unchanged.
            return EncryptWithRSA(publicKey, str, new UTF8Encoding());
        }

        /// <summary>
        /// 进行RSA解密
        /// </summary>
        /// <param name="privateKey">RSA私钥，在进行公钥加密的时候生成</param>
        /// <param name="str">要解密的字符串</param>
        /// <returns>解密后的字符串</returns>
        public static string DecryptWithRSA(String privateKey, string str)
        {
            return DecryptWithRSA(privateKey, str, new UTF8Encoding());
        }

        /// <summary>
        /// 创建RSA公钥和私钥以供加密和解密用
        /// </summary>
        /// <param name="privateKey">生成的私钥</param>
        /// <param name="publicKey">生成的公钥</param>
        public static void RSAKey(out string privateKey, out string publicKey)
        {
            // A new provider makes a fresh key pair (1024 bits by default); ToXmlString(true) adds
            // the private parameters, while false emits only modulus and exponent.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            privateKey = rsa.ToXmlString(true);
            publicKey = rsa.ToXmlString(false);
        }

        /// <summary>
        /// 进行RSA加密。
        /// <remarks>此方法有加密数据长度不能大于128字节的限制</remarks>
        /// </summary> 
        /// <param name="publicKey">公钥</param>
        /// <param name="str">要加密的字符串</param>
        /// <param name="encoding">一个将字符转换成字节序列的编码方式</param>
        /// <returns>加密后的字符串</returns>
        public static string EncryptWithRSA(string publicKey, string str, Encoding encoding)
        {
            byte[] cipherbytes;
            byte[] plainbytes = encoding.GetBytes(str);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(publicKey);
            // true selects OAEP padding with SHA-1, which the decrypting side must match, as
            // DecryptWithRSA does. For a 1024-bit key this leaves 128 − 2·20 − 2 = 86 plaintext
            // bytes; longer input throws CryptographicException.
            cipherbytes = rsa.Encrypt(plainbytes, true);
            // A 1024-bit key gives 128 cipher bytes, which become 172 Base64 characters.
            return Convert.ToBase64String(cipherbytes);
        }

        /// <summary>
        /// 进行RSA解密
        /// <remarks>此方法有解密数据长度不能大于128字节的限制</remarks>
        /// </summary>
        /// <param name="privateKey">RSA私钥，在进行公钥加密的时候生成</param>
        /// <param name="str">要解密的字符串</param>
        /// <param name="encoding">一个将字符转换成字节序列的编码方式</param>
        /// <returns>解密后的字符串</returns>
        public static string DecryptWithRSA(string privateKey, string str, Encoding encoding)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            // The XML must hold the private parameters, as RSAKey's privateKey does; with
            // public-only XML, Decrypt throws.
            rsa.FromXmlString(privateKey);
            byte[] cipherbytes = Convert.FromBase64String(str);
            // Bad Base64, a wrong key or a padding mismatch surface as exceptions to the caller.
            byte[] plainbytes = rsa.Decrypt(cipherbytes, true);
            return encoding.GetString(plainbytes);
        }
        private static string EncryptWithRSA(string str)
        {
            RSACryptoServiceProvider key= new RSACryptoServiceProvider();
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            publickey = key.ToXmlString(false);
            privatekey = key.ToXmlString(true);
            rsa.FromXmlString(publickey);
            byte[] cipherbytes = rsa.Encrypt(Encoding.ASCII.GetBytes(str), false);
            return Encoding.ASCII.GetString(cipherbytes);
        }

        private static string DecryptWithRSA(string str)
        {
            try
            {
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                publickey = rsa.ToXmlString(false); //获取公钥
                byte[] cipherbytes = Encoding.ASCII.GetBytes(str);
                cipherbytes = rsa.Decrypt(cipherbytes, false);//解密
                str = Encoding.ASCII.GetString(cipherbytes);
                return str;
            }
            catch (Exception)
            {
                return null;
            }
           
        }

        #endregion

        #region DES加密

        /// <summary>
        /// 使用指定的密钥和初始化向量进行DES加密
        /// </summary>
        /// <param name="str">要加密的字符串</param>
        /// <returns>DES加密后的字符串</returns>
        public static string EncryptWithDES(string str)
        {
            return EncryptWithDES(KEY_64, IV_64, str);
        }

        /// <summary>
        /// 使用指定的密钥和初始化向量进行DES加密
        /// </summary>
        /// <param name="key">密钥</param>
        /// <param name="iv">初始化向量</param>
        /// <param name="str">要加密的字符串</param>
        /// <returns>DES加密后的字符串</returns>
        public static string EncryptWithDES(string key, string iv, string str)
        {
            // Key and IV are each forced to exactly 8 bytes, the DES block and key size.
            byte[] rgbKey = CheckStr4DES(key);
            byte[] rgbIV = CheckStr4DES(iv);

            //DES密码服务提供程序
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            MemoryStream stream = new MemoryStream();
            CryptoStream stream2 = new CryptoStream(stream, provider.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            StreamWriter writer = new StreamWriter(stream2);

            writer.Write(str);
            // Flushing the writer first pushes its buffered UTF-8 bytes into the CryptoStream.
            // FlushFinalBlock then encrypts the last partial block with padding; without it, the
            // tail of the ciphertext would be missing.
            writer.Flush();
            stream2.FlushFinalBlock();
            writer.Flush();
            // GetBuffer can return an array larger than the data written, so only the first Length
            // bytes are encoded. With the default PKCS7 padding, 5 input bytes become 8 cipher
            // bytes (12 Base64 characters), and 8 input bytes become 16 (24 characters).
            return Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length);
        }
        /// <summary>
        /// 使用指定的密钥和初始化向量进行DES解密
        /// </summary>
        /// <param name="str">要解密的字符串</param>
        /// <returns>DES解密后的字符串</returns>
        public static string DecryptWithDES(string str)
        {
            return DecryptWithDES(KEY_64, IV_64, str);
        }

        /// <summary>
        /// 使用指定的密钥和初始化向量进行DES解密
        /// </summary>
        /// <param name="key">密钥</param>
        /// <param name="iv">初始化向量</param>
        /// <param name="str">要解密的字符串</param>
        /// <returns>DES解密后的字符串</returns>
        public static string DecryptWithDES(string key, string iv, string str)
        {
            byte[] rgbKey = CheckStr4DES(key);
            byte[] rgbIV = CheckStr4DES(iv);
            byte[] inputBuffer;
            try
            {
                // Invalid Base64 yields null, but a wrong key or corrupted padding still throws
                // from ReadToEnd.
                inputBuffer = Convert.FromBase64String(str);
            }
            catch
            {
                return null;
            }
            //DES密码服务提供程序
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();

            // The reader decodes UTF-8 by default, matching the StreamWriter used in
            // EncryptWithDES.
            StreamReader reader = new StreamReader(new CryptoStream(new MemoryStream(inputBuffer), provider.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Read));
            return reader.ReadToEnd();

        }

        //检查传入的字符串是否符合DES加密规范（密钥和初始向量必须是8位字符）
        private static byte[] CheckStr4DES(string str)
        {
            // Input is reduced to 8 bytes: "abc" becomes 61 62 63 followed by five zero bytes, and
            // "abcdefghij" keeps only "abcdefgh". Exactly 8 bytes falls into the else branch and
            // is copied whole. ASCII encoding turns each non-ASCII character into '?' (0x3F)
            // first.
            byte[] result = new byte[8];
            byte[] temp = Encoding.ASCII.GetBytes(str);
            if (temp.Length > 8)
            {
                for (int i = 0; i < 8; i++)
                {
                    result[i] = temp[i];
                }
            }
            else
            {
                for (int i = 0; i < temp.Length; i++)
                {
                    result[i] = temp[i];
                }
                for (int i = temp.Length; i < 8; i++)
                {
                    result[i] = 0;
                }
            }
            return result;
        }

        #endregion

        #region RSA签名

        /// <summary>
        /// 把字符串生成一个RSA密钥对签名
        /// </summary>
        /// <param name="privateKey">私钥</param>
        /// <param name="content">内容</param>
        /// <returns>签名</returns>
        public static string SignatureFormatter(string privateKey, string content)
        {
            RSACryptoServiceProvider key = new RSACryptoServiceProvider();
            key.FromXmlString(privateKey);
            // PKCS#1 v1.5 signing with the hash set to MD5 expects a 16-byte MD5 digest, which is
            // computed next from the Encoding.Default bytes of the content.
            RSAPKCS1SignatureFormatter RSAFormatter = new RSAPKCS1SignatureFormatter(key);
            //设置签名转换所用的哈希算法的名称
            RSAFormatter.SetHashAlgorithm("MD5");
            //内容的MD5哈希
            byte[] contentByteArray = MD5.Create().ComputeHash(GetBytes(content));
            //RSA.net加密之MD5withRSA，签名为Base64
            return Convert.ToBase64String(RSAFormatter.CreateSignature(contentByteArray));
        }

        /// <summary>
        /// 进行RSA签名效验
        /// </summary>
        /// <param name="publicKey">公钥</param>
        /// <param name="content">内容</param>
        /// <param name="signContent">签名</param>
        /// <returns>是否通过效验</returns>
        public static bool SignatureDeformatter(string publicKey, string content, string signContent)
        {
            // The content must be hashed exactly as SignatureFormatter hashes it: MD5 over
            // Encoding.Default bytes. Otherwise a valid signature fails to verify.
            byte[] contentByteArray = MD5.Create().ComputeHash(GetBytes(content));
            RSACryptoServiceProvider key = new RSACryptoServiceProvider();
            key.FromXmlString(publicKey);
            RSAPKCS1SignatureDeformatter r = new RSAPKCS1SignatureDeformatter(key);
            r.SetHashAlgorithm("MD5");
            // A malformed Base64 signature throws FormatException instead of returning false.
            byte[] SignatureBytes = Convert.FromBase64String(signContent);
            if (r.VerifySignature(contentByteArray, SignatureBytes))
                return true;
            else
                return false;
        }
        #endregion

        #region 公用方法

        public static byte[] GetBytes(string str)
        {
            // The signature methods use this, so signing and verifying non-ASCII content need
            // hosts with the same default code page.
            return Encoding.Default.GetBytes(str);
        }

        public static string GetString(byte[] byteArray)
        {
            // This is the inverse of GetBytes under the same machine-dependent encoding.
            return Encoding.Default.GetString(byteArray);
        }

        #endregion
    }
}
