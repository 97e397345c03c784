using System.Security.Cryptography;
using System.Text;

namespace CALMENO.Utility.RSA
{
    /// <summary>
    /// 密钥格式
    /// </summary>
    public enum KeyFormat
    {
        XML
    }

    /// <summary>
    /// RSA签名处理
    /// </summary>
    public static class Deal_RSA
    {
        /// <summary>
        /// 用公钥验证签名(PKCS#1 v1.5，SHA-256)
        /// </summary>
        /// <param name="strPubKey">公钥(RSAKeyValue XML)</param>
        /// <param name="strMsg">原文</param>
        /// <param name="strSig">签名的Base64</param>
        /// <param name="kfFormat">公钥格式</param>
        /// <param name="iKeyLen">密钥长度</param>
        public static bool rsa_pubkey_verify(string strPubKey, string strMsg, string strSig, KeyFormat kfFormat, int iKeyLen)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(iKeyLen))
            {
                rsa.FromXmlString(strPubKey);
                return rsa.VerifyData(Encoding.UTF8.GetBytes(strMsg), System.Convert.FromBase64String(strSig), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }
    }
}
