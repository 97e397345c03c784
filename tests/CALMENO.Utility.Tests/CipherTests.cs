/*
 * Checks that Cipher's string functions round-trip under a key and IV pair, and that its two fixed
 * algorithm sets each decrypt their own output while holding different keys.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CALMENO.Utility;
using Xunit;

namespace CALMENO.Utility.Tests
{
    public class CipherTests
    {
        [Fact]
        public void E_then_D_gives_the_text_back_and_a_short_text_gives_empty()
        {
            string strEnc = Cipher.E("注册信息 abc", "k1", "v1");
            Assert.NotEqual("注册信息 abc", strEnc);
            Assert.Equal("注册信息 abc", Cipher.D(strEnc, "k1", "v1"));
            // Text that was never Cipher output is expected to decrypt to an empty string rather
            // than throw.
            Assert.Equal("", Cipher.D("说明文字", "k1", "v1"));
        }

        [Fact]
        public void Key_sets_decrypt_what_they_encrypt()
        {
            // The encryptor and decryptor come from the same instance with nothing set in between,
            // so each set must already carry its own key and IV.
            foreach (SymmetricAlgorithm sa in new[] { Cipher.GetK_RL(), Cipher.GetK_RL_FILE() })
            {
                byte[] btPlain = Encoding.UTF8.GetBytes("licence|file");
                byte[] btEnc = sa.CreateEncryptor().TransformFinalBlock(btPlain, 0, btPlain.Length);
                Assert.Equal(btPlain, sa.CreateDecryptor().TransformFinalBlock(btEnc, 0, btEnc.Length));
            }
            Assert.NotEqual(Cipher.GetK_RL().Key, Cipher.GetK_RL_FILE().Key);
        }
    }
}
