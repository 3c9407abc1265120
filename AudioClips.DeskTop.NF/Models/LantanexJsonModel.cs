/*
 * Request payload for a web service, with fixed platform and package values and a version header
 * read from the executing assembly. The constructor sets a 32-character nonce and a Unix-seconds
 * timestamp, then the signature, which is the upper-case MD5 hex of
 * "noncestr=…&timestamp=…&key=…". Given a path, it also fills the extension, the file's lower-case
 * MD5 hex and the Base64 of the UTF-8 file name without extension. Static helpers offer a chunked
 * upper-case file MD5 and Base64 encoding and decoding.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
// ReSharper disable RedundantAssignment

namespace AudioClips.DeskTop.NF.Models
{
    public class LantanexJsonModel
    {
        public string body { get; set; }
         
        public int vipType { get; set; }
          
        /// <summary>
        /// Get-only constant, so callers cannot override the platform value.
        /// </summary>
        public string platformType { get => "windows"; }
        
        /// <summary>
        /// 登录平台
        /// </summary>
        public string loginPlatform { get; set; }
        
        /// <summary>
        /// 签名
        /// </summary>
        public string sign { get; set; }
        
        /// <summary>
        /// 令牌
        /// </summary>
        public string accessToken { get; set; }
        
        public string packageName { get => "windows.torlavex.audioclips"; }
        
        public string timestamp { get; set; }

        public string noncestr { get; set; }
        
        public string openId { get; set; }

        /// <summary>
        /// A new Head is built on every access, each time reading the assembly version.
        /// </summary>
        public Head head => new()
            { versioncode = Assembly.GetExecutingAssembly().GetName().Version.ToString(), packagename = "windows.torlavex.audioclips", flavorName = "windows" };

        public class Head
        {
            public string versioncode { get; set; }

            public string packagename { get; set; }

            public string flavorName { get; set; }
        }

        public string suffix { get; set; }
        public string fileName { set; get; }
        public string hash { get; set; }
        
        public string GetSign()
        {
            string sign = "noncestr=" + noncestr + "&timestamp=" + timestamp + "&key=" + "YOUR_SIGN_KEY";
            // GetMD5WithString returns lower-case hex; the signature is sent upper-case.
            sign = GetMD5WithString(sign).ToUpper();
            return sign;
        }
        public string GetMD5WithString(string source)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.UTF8.GetBytes(source);
            byte[] hashValue = md5.ComputeHash(bytes, 0, bytes.Length);
            md5.Clear();
            string result = string.Empty;
            for (int i = 0; i < hashValue.Length; i++)
            {
                // Convert.ToString(byte, 16) drops leading zeros, so 10 becomes "a" and the
                // padding turns it into "0a".
                result += Convert.ToString(hashValue[i], 16).PadLeft(2, '0');
            }
            result = result.PadLeft(32, '0');
            return result;
        }
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                StreamReader streamReader = new(fileName, Encoding.UTF8);
                MD5 md5 = new MD5CryptoServiceProvider();
                // Hashes the raw bytes of the underlying stream; the reader's UTF-8 setting does
                // not change them.
                byte[] retVal = md5.ComputeHash(streamReader.BaseStream);
                streamReader.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // "x2" gives lower-case hex, unlike the upper-case "X2" output of GetFileMD5.
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Any read failure is rethrown as a plain Exception carrying only the inner
                // message, so the constructor throws for an unreadable path.
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }
        
        public string GetTimeStamp()
        {
            // Seconds since 1970-01-01 UTC, rounded to a whole number.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        public string GetNoncestr()
        {
            // A GUID without dashes is exactly 32 hex characters, so the substring keeps all of
            // them.
            return System.Guid.NewGuid().ToString().Replace("-", "").Substring(0, 32);
        }
        public LantanexJsonModel(string path)
        {
            // GetSign reads noncestr and timestamp, so both must be set before the signature.
            noncestr = GetNoncestr();
            timestamp = GetTimeStamp();
            sign = GetSign();
            if (!string.IsNullOrEmpty(path))
            {
                // The extension keeps its dot, for example ".mp3".
                suffix = System.IO.Path.GetExtension(path);
                hash = GetMD5HashFromFile(path);
                // Example: "song.mp3" gives "song", which encodes to "c29uZw==".
                fileName = StringToBase64(System.IO.Path.GetFileNameWithoutExtension(path));
            }
        }

        /// <summary>
        /// Hashes the file in 1 MB blocks: every block but the last goes through TransformBlock,
        /// the last through TransformFinalBlock, and the digest comes out as upper-case hex.
        /// </summary>
        public static string GetFileMD5(string filepath)
        {
            FileStream file = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read);//打开流
            var bufferSize = 1024 * 1024 * 1;//1M缓冲区
            byte[] buffer = new byte[bufferSize];
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            md5.Initialize();
            long offset = 0;
            // Example with 1,572,864 bytes: the first 1,048,576-byte block goes through
            // TransformBlock; the second is cut to 524,288 bytes, reaches the end and is final;
            // offset becomes 2,097,152 and the loop stops.
            while (offset < file.Length)
            {
                long readSize = bufferSize;
                if (offset + readSize > file.Length)
                {
                    readSize = file.Length - offset;
                }

                file.Read(buffer, 0, Convert.ToInt32(readSize));

                if (offset + readSize < file.Length)
                {
                    md5.TransformBlock(buffer, 0, Convert.ToInt32(readSize), buffer, 0);
                }
                else
                {
                    md5.TransformFinalBlock(buffer, 0, Convert.ToInt32(readSize));
                }
                offset += bufferSize;
            }
            if (offset >= file.Length)
            {
                // An empty file has no final block yet; the hash is then that of no bytes.
                if (file.Length == 0)
                {
                    md5.TransformFinalBlock(buffer, 0, 0);
                }
                file.Close();
                byte[] result = md5.Hash;
                md5.Clear();
                StringBuilder sb = new StringBuilder(32);
                for (int i = 0; i < result.Length; i++)
                {
                    sb.Append(result[i].ToString("X2"));
                }
                return sb.ToString();
            }
            else
            {
                //文件读取失败
                file.Close();
                return null;
            }
        }

        /// <summary>
        /// Returns the input unchanged if encoding fails, and null for a null input, because the
        /// exception is swallowed.
        /// </summary>
        protected string StringToBase64(string str)
        {
            try
            {
                str = Convert.ToBase64String(Encoding.UTF8.GetBytes(str.ToCharArray()));
            }
            catch { }
            return str;
        }
        /// <summary>
        /// 字符串base64加密
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string Base64Encode(string s)
        {
            try
            {
                // A null input makes GetBytes throw, so null comes back.
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
            }
            catch
            {
                return null;
            }


        }
        /// <summary>
        /// base64字符串解密
        /// </summary>
        /// <param name="code_type"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string DecodeBase64(string code_type, string code)
        {

            string decode = "";
            // Invalid Base64 throws to the caller here; only an unknown encoding name falls back
            // to returning the input text.
            byte[] bytes = Convert.FromBase64String(code);
            try
            {
                decode = Encoding.GetEncoding(code_type).GetString(bytes);
            }
            catch
            {
                decode = code;
            }
            return decode;
        }
    }
}
