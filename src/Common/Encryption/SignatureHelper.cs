/*
 * Computes the signature for online replies. The input is the object's public properties, the
 * timestamp and the SignKey setting, and the result is an SM3 hash in hex.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Utilities.Encoders;

namespace MedicalManage.Common.Encryption
{
    /// <summary>
    /// 签名帮助类
    /// </summary>
    public static class SignatureHelper
    {
        private static readonly string SignKey = ConfigurationManager.AppSettings["SignKey"];

        /// <summary>
        /// 取对象中值不为空的公共属性，按名称（序数）排序拼成 name=value&amp;…，
        /// 再拼上 &amp;timestamp=时间戳&amp;key=签名密钥（Web.config 中 SignKey），取其 UTF-8 字节的 SM3 摘要（小写十六进制）
        /// </summary>
        public static string GetSignatureInfo(object value, string timestamp)
        {
            // Example: { OutTradeNo = "A1", Subject = null, TotalAmount = 12.5 } gives
            // OutTradeNo=A1&TotalAmount=12.5. Null and empty values are dropped, an enum value
            // appears as its name, and ordinal order sorts uppercase names before lowercase ones.
            var pairs = value.GetType().GetProperties()
                .Select(p => new { p.Name, Value = Convert.ToString(p.GetValue(value, null), CultureInfo.InvariantCulture) })
                .Where(p => !string.IsNullOrEmpty(p.Value))
                .OrderBy(p => p.Name, StringComparer.Ordinal)
                .Select(p => p.Name + "=" + p.Value);
            // An object with no non-empty property still signs, as a text that starts with
            // "&timestamp=".
            string text = string.Join("&", pairs) + "&timestamp=" + timestamp + "&key=" + SignKey;

            byte[] input = Encoding.UTF8.GetBytes(text);
            var digest = new SM3Digest();
            digest.BlockUpdate(input, 0, input.Length);
            byte[] hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);
            // SM3 gives 32 bytes, so the signature is 64 lowercase hex characters.
            return Hex.ToHexString(hash);
        }
    }
}
