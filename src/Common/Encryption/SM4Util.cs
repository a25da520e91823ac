/*
 * SM4-encrypts UTF-8 text to Base64 and decrypts it back with BouncyCastle. The key is decoded
 * once from the SM4Key hex setting, and both directions go through Process, which builds a new
 * cipher for each call.
 */
using System;
using System.Configuration;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;

namespace MedicalManage.Common.Encryption
{
    /// <summary>
    /// SM4 加解密（ECB 模式，PKCS7 填充，UTF-8 文本，密文 Base64；密钥为 Web.config 中 SM4Key 的 32 位十六进制）
    /// </summary>
    public class SM4Util
    {
        /// <summary>
        /// BouncyCastle's SM4 needs a 16-byte key, so the setting must be 32 hex characters; any
        /// other length fails when the cipher is initialised.
        /// </summary>
        private static readonly byte[] Key = Hex.Decode(ConfigurationManager.AppSettings["SM4Key"]);

        /// <summary>
        /// 加密
        /// </summary>
        public string Encrypt_ECB(string plainText)
        {
            return Convert.ToBase64String(Process(true, Encoding.UTF8.GetBytes(plainText)));
        }

        /// <summary>
        /// 解密
        /// </summary>
        public string Decrypt_ECB(string cipherText)
        {
            // Throws if the input is not valid Base64, or if the PKCS7 padding is not valid after
            // decryption.
            return Encoding.UTF8.GetString(Process(false, Convert.FromBase64String(cipherText)));
        }

        private static byte[] Process(bool forEncryption, byte[] data)
        {
            // Cipher objects hold state between Init and DoFinal, so each call gets its own cipher
            // and concurrent requests do not share one.
            var cipher = CipherUtilities.GetCipher("SM4/ECB/PKCS7Padding");
            cipher.Init(forEncryption, new KeyParameter(Key));
            return cipher.DoFinal(data);
        }
    }
}
