/*
 * Supplies two kinds of symmetric encryption. GetK_RL and GetK_RL_FILE return TripleDES objects
 * whose IV is fixed in code and whose key is computed from that IV. E and D form a DES string
 * round trip: they pad or cut the caller's key and IV with built-in digits, Base64-encode the
 * ciphertext and hide eight random filler characters in it. D must receive exactly what E produced
 * with the same key and IV, because it strips the filler by position before decoding.
 */
using System;
using System.Text;
using System.Security.Cryptography;


namespace CALMENO.Utility
{
    public class Cipher
    {
        //获取密钥前的处理
        private static string GetKeyCode()
        {
            // Builds a fixed eight-character string one character per loop step; E and D append it
            // to the caller's key so a key shorter than eight characters still fills a DES key.
            string strcode = "";
            for (int i = 0; i < 8; i++)
            {
                if (i == 0) { strcode = strcode + "2"; }
                else if (i == 1) { strcode = strcode + "0"; }
                else if (i == 2) { strcode = strcode + "1"; }
                else if (i == 3) { strcode = strcode + "4"; }
                else if (i == 4) { strcode = strcode + "0"; }
                else if (i == 5) { strcode = strcode + "9"; }
                else if (i == 6) { strcode = strcode + "2"; }
                else if (i == 7) { strcode = strcode + "5"; }
            }
            return strcode;
        }
        private static string GetIVCode()
        {
            // Same construction as GetKeyCode with different digits; E and D append it to the
            // caller's IV.
            string strcode = "";
            for (int i = 0; i < 8; i++)
            {
                if (i == 0) { strcode = strcode + "2"; }
                else if (i == 1) { strcode = strcode + "0"; }
                else if (i == 2) { strcode = strcode + "1"; }
                else if (i == 3) { strcode = strcode + "4"; }
                else if (i == 4) { strcode = strcode + "0"; }
                else if (i == 5) { strcode = strcode + "8"; }
                else if (i == 6) { strcode = strcode + "1"; }
                else if (i == 7) { strcode = strcode + "8"; }
            }
            return strcode;
        }
        public static SymmetricAlgorithm GetK_RL()
        {
            // Returns a TripleDES instance whose 24-byte key is computed only from the IV below,
            // so every call yields the same key and IV pair.
            SymmetricAlgorithm crypt = SymmetricAlgorithm.Create("TripleDES");
            byte[] btIV = { 1, 2, 3, 4, 5, 6, 7, 8 };//标识向量
            byte[] btKey = new byte[24];//密钥
            for (int i = 0; i < 24; i++)
            {
                // Key byte i mixes IV[i / 3] and IV[7 - i / 3]. Over the 24 indexes, i / 3 runs
                // from 0 to 7, so each IV byte feeds three key bytes from the front and three from
                // the back, and % 256 keeps each result in one byte.
                btKey[i] = (byte)((i * btIV[i / 3] + (24 - i - 1) * btIV[7 - i / 3]) % 256);
            }
            crypt.IV = btIV;
            crypt.Key = btKey;
            return crypt;
        }
        public static SymmetricAlgorithm GetK_RL_FILE()
        {
            SymmetricAlgorithm crypt = SymmetricAlgorithm.Create("TripleDES");
            // Identical to GetK_RL except that the IV is reversed, which also changes every key
            // byte derived from it.
            byte[] btIV = { 8, 7, 6, 5, 4, 3, 2, 1 };//标识向量
            byte[] btKey = new byte[24];//密钥
            for (int i = 0; i < 24; i++)
            {
                btKey[i] = (byte)((i * btIV[i / 3] + (24 - i - 1) * btIV[7 - i / 3]) % 256);
            }
            crypt.IV = btIV;
            crypt.Key = btKey;
            return crypt;
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes with DES in the provider's default CBC mode and PKCS7 padding.
        /// Even the shortest output is 20 characters: one padded 8-byte block gives 12 Base64
        /// characters, plus the 8 fillers.
        /// </summary>
        public static string E(string encryptStr, string key, string IV)
        {
            key = key + GetKeyCode();
            IV = IV + GetIVCode();
            // DES takes exactly eight key bytes, so only the first eight characters are kept.
            // Non-ASCII characters among them encode to more than eight UTF-8 bytes, and the Key
            // setter then rejects the key.
            key = key.Substring(0, 8);
            IV = IV.Substring(0, 8);
            SymmetricAlgorithm myDES = new DESCryptoServiceProvider()
            {
                Key = Encoding.UTF8.GetBytes(key),
                IV = Encoding.UTF8.GetBytes(IV)
            };
            ICryptoTransform desencrypt = myDES.CreateEncryptor();
            byte[] myArr = Encoding.UTF8.GetBytes(encryptStr);
            var ms = new System.IO.MemoryStream();
            CryptoStream cst = new CryptoStream(ms, desencrypt, CryptoStreamMode.Write);
            cst.Write(myArr, 0, myArr.Length);
            // FlushFinalBlock writes the padded last block; reading ms before this call would lose
            // the tail of the ciphertext.
            cst.FlushFinalBlock();
            cst.Close();
            string strEncrypt = Convert.ToBase64String(ms.ToArray());
            Random ms_random = new Random();
            //添加8位随机校验码
            for (int i = 0; i < 8; i++)
            {
                // Next(36) + 65 gives character codes 65 to 100: the letters 'A' to 'Z', six
                // punctuation marks, and 'a' to 'd'.
                char msg = Convert.ToChar(ms_random.Next(36) + 65);
                // Inserting at 2 * i + 1 on the growing string leaves fillers at the odd indexes
                // 1, 3, …, 15. For Base64 text b0 b1 b2 …, the result begins b0 r0 b1 r1 b2 r2.
                strEncrypt = strEncrypt.Substring(0, 2 * i + 1) + msg.ToString() + strEncrypt.Substring(2 * i + 1);
            }
            return strEncrypt;
        }

        /// <summary>
        /// Reverses E. Input shorter than 16 characters returns an empty string. If Base64 decoding
        /// or decryption fails, it returns the filler-stripped text instead of throwing.
        /// </summary>
        public static string D(string encryptedValue, string key, string IV)
        {
            var d = encryptedValue;
            if (d.Length < 16)
            {//存的是说明 
                return "";
            }
            for (int i = 0; i < 8; i++)
            {
                // Removing index i + 1 on each pass strips E's fillers: once r0 at index 1 is
                // gone, r1 has shifted to index 2, r2 to index 3, and so on.
                d = d.Substring(0, i + 1) + d.Substring(i + 2);
            }
            encryptedValue = d;
            key = key + GetKeyCode();
            IV = IV + GetIVCode();
            key = key.Substring(0, 8);
            IV = IV.Substring(0, 8);
            try
            {
                SymmetricAlgorithm myDES = new DESCryptoServiceProvider()
                {
                    Key = Encoding.UTF8.GetBytes(key),
                    IV = Encoding.UTF8.GetBytes(IV)
                };
                ICryptoTransform desdecrypt = myDES.CreateDecryptor();
                byte[] cipher = Convert.FromBase64String(encryptedValue);
                var ms = new System.IO.MemoryStream();
                CryptoStream cst = new CryptoStream(ms, desdecrypt, CryptoStreamMode.Write);
                cst.Write(cipher, 0, cipher.Length);
                cst.FlushFinalBlock();
                cst.Close();
                return Encoding.UTF8.GetString(ms.ToArray());
            }
            catch (Exception)
            {
                return encryptedValue;
            }
        }
    }
}
