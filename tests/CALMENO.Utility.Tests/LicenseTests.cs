/*
 * Drives License.CheckRegistered with licence files written by hand, and checks Deal_RSA against a
 * freshly generated key pair. The licence file sits at a fixed path in the base directory. It is
 * deleted before and after use, so a stale file cannot decide the result.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using CALMENO.Utility;
using CALMENO.Utility.RSA;
using Xunit;

namespace CALMENO.Utility.Tests
{
    public class LicenseTests
    {
        private static readonly string strPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CALMENO.NET.License.config");

        // 按 CheckRegistered 读取的格式写一个许可文件：原文|签名|加密的注册信息
        private static void WriteLicenseFile(License lic, string strRegXml, string strSig)
        {
            // The registration XML must be encrypted with the License instance's private key pair,
            // which is read by reflection. Renaming these fields breaks this helper.
            string str1 = (string)typeof(License).GetField("_str1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lic);
            string str2 = (string)typeof(License).GetField("_str2", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lic);
            byte[] bt = Encoding.UTF8.GetBytes("msg|" + strSig + "|" + Cipher.E(strRegXml, str1, str2));
            // The whole text|signature|cipher line is then encrypted again with the GetK_RL set
            // and written as raw bytes.
            File.WriteAllBytes(strPath, Cipher.GetK_RL().CreateEncryptor().TransformFinalBlock(bt, 0, bt.Length));
        }

        [Fact]
        public void No_file_a_failed_signature_and_an_ended_trial_are_not_registered()
        {
            try
            {
                File.Delete(strPath);
                License lic = new License();
                lic.CheckRegistered();
                Assert.False(lic.Registered);
                Assert.StartsWith("未注册版本", lic.RegHtml);

                lic = new License();
                // A signature of 128 zero bytes is expected not to verify. The company name and
                // trial flag are still read, but the licence stays unregistered.
                WriteLicenseFile(lic, "<NewDataSet><Table><bTrial>0</bTrial><CorpName>某公司</CorpName></Table></NewDataSet>", Convert.ToBase64String(new byte[128]));
                lic.CheckRegistered();
                Assert.Equal("某公司", lic.RegName);
                Assert.False(lic.Trial);
                Assert.False(lic.Registered);
                Assert.StartsWith("未注册版本", lic.RegHtml);

                lic = new License();
                // A trial licence whose YXQ value has passed, with an empty signature, reads as a
                // trial and is not registered.
                WriteLicenseFile(lic, "<NewDataSet><Table><bTrial>1</bTrial><CorpName>某公司</CorpName><YXQ>2020-01-31</YXQ><RegTime>2020-01-01</RegTime></Table></NewDataSet>", "");
                lic.CheckRegistered();
                Assert.True(lic.Trial);
                Assert.False(lic.Registered);
                Assert.StartsWith("未注册版本", lic.RegHtml);
            }
            finally
            {
                File.Delete(strPath);
            }
        }

        [Fact]
        public void Deal_RSA_verifies_a_SHA256_signature_and_rejects_a_changed_message()
        {
            // The message is signed with SHA-256 and PKCS#1 v1.5 padding, and only the public half
            // is exported. Verifying a changed message with that key must fail.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
            {
                string strSig = Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes("注册信息"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
                string strPub = rsa.ToXmlString(false);
                Assert.True(Deal_RSA.rsa_pubkey_verify(strPub, "注册信息", strSig, KeyFormat.XML, 1024));
                Assert.False(Deal_RSA.rsa_pubkey_verify(strPub, "注册信息2", strSig, KeyFormat.XML, 1024));
            }
        }
    }
}
