/*
 * Decides whether the product is registered by reading a license file from the project folder. The
 * file is decrypted with the TripleDES settings from Cipher.GetK_RL and split on '|' into a
 * message, a signature and a DES-encrypted XML record. Sy parses that record to set the trial
 * flag, registrant name, registered flag and display text. Only if Sy marks the product registered
 * is the message verified against the embedded RSA public key. CheckRegistered must run before the
 * properties mean anything, and any exception on the way leaves the product unregistered.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Data;

namespace CALMENO.Utility
{
    public class License
    {
        bool _blnRegistered = false;
        string _strRegName = "";
        string _strRegHtml = "未注册版本，请联系作者(微信：example_wechat)。未注册版本无法使用列类型Refer、色标、数据格式化等功能。";
        /// <summary>
        /// Static, so the trial flag set by one instance's Sy is what Trial reports on every
        /// instance.
        /// </summary>
        static int _iTrial; //试用版
        /// <summary>
        /// RSA public key in .NET XML form, used only to verify the signature over the file's first
        /// field.
        /// </summary>
        private string _strPub_key = "<RSAKeyValue><Modulus>tI89S8RD71SA/4RhwVQRpfzKP1GJ03/1xGjarXw3D/axPziojnRq9XVDuC4IvA5EuhogGmN5V64aTLDGVixZfULs0qL35gO5rvArr2gwgplzbRWHs/r9JRFvpgxbvWBLW7cwY0wV2sQbP5BbiUgGbomzK5sq1KOhx1a2/vxV5CE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Passed to Cipher.D as key and IV for the file's third field; Cipher.D pads or cuts each
        /// one to eight characters.
        /// </summary>
        private string _str1 = "KEY_PLACEHOLDER";
        private string _str2 = "IV_PLACEHOLDER";
        CALMENO.Utility.RSA.KeyFormat key_type = CALMENO.Utility.RSA.KeyFormat.XML;

        /// <summary>
        /// 是否已注册
        /// </summary>
        public bool Registered
        {
            get { return _blnRegistered; }
        }

        public bool Trial
        {
            get { return _iTrial == 1; }
        }
        public string RegHtml
        {
            get { return _strRegHtml; }
        }
        public string RegName
        {
            get { return _strRegName; }
        }

        /// <summary>
        /// 检测是否已已注册
        /// </summary>
        public void CheckRegistered()
        {
            try
            {
                _blnRegistered = false;
                // When the file is absent, nothing else runs: the result stays unregistered and
                // the default text is kept.
                string strPath = new Common().ProjectPath + "CALMENO.NET.License.config";
                if (System.IO.File.Exists(strPath))
                {
                    // Fewer than three '|'-separated parts throws IndexOutOfRangeException, which
                    // the catch below turns into unregistered.
                    string[] reglist = DF2(strPath, Cipher.GetK_RL()).Split('|');
                    string _strv2 = Cipher.D(reglist[2], _str1, _str2);
                    string msg = reglist[0];
                    string sig = reglist[1];
                    string strSig = _strv2;

                    // Sy runs first and can set _blnRegistered to true from the XML alone; the RSA
                    // check afterwards can only turn it back to false.
                    Sy(strSig);

                    if (_blnRegistered)
                    {
                        // Verifies sig against msg with the public key, assuming a 1024-bit key
                        // size.
                        bool b = CALMENO.Utility.RSA.Deal_RSA.rsa_pubkey_verify(_strPub_key, msg, sig, key_type, 1024);
                        _blnRegistered = b;
                        if (_blnRegistered == false)
                        {
                            _strRegHtml = "未注册版本，请联系作者(微信：example_wechat)。未注册版本无法使用列类型Refer、色标、数据格式化等功能。";
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetErrorInfo(ex);
                _blnRegistered = false;
            }
        }
        private void Sy(string _strv2)
        {
            // Expects XML whose first table's first row holds bTrial and CorpName, plus YXQ and
            // RegTime for trials. A missing row throws here, and a missing column or unparsable
            // value throws from the indexer or Convert.
            DataSet ds = new Tools().GetDataSetFromXML(_strv2);

            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                throw new Exception("注册信息不正确。");
            }
            _iTrial = Convert.ToInt32(ds.Tables[0].Rows[0]["bTrial"]);
            _strRegName = ds.Tables[0].Rows[0]["CorpName"].ToString();

            if (_iTrial == 1)
            {//试用版

                // Each date is formatted as yyyy-MM-dd and parsed back to drop the time of day, so
                // the window is compared in whole days.
                DateTime dtEnd = Convert.ToDateTime(Convert.ToDateTime(ds.Tables[0].Rows[0]["YXQ"]).ToString("yyyy-MM-dd"));
                DateTime dtStart = Convert.ToDateTime(Convert.ToDateTime(ds.Tables[0].Rows[0]["RegTime"]).ToString("yyyy-MM-dd"));
                DateTime now = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd"));
                // Both ends are inclusive. The remaining count shown is 3 when the end day is
                // three days ahead, and 0 on the last day.
                if (dtStart <= now && now <= dtEnd)
                {
                    _blnRegistered = true;
                    TimeSpan slspan = dtEnd - now;
                    _strRegHtml = string.Format("{0}设计，试用版本，剩余时间{1}天，您可以使用全部功能。要注册请联系作者(微信：example_wechat)。", _strRegName, slspan.TotalDays);
                    return;
                }
                else
                {
                    _blnRegistered = false;
                    _strRegHtml = "未注册版本，请联系作者(微信：example_wechat)。未注册版本无法使用列类型Refer、色标、数据格式化等功能。";
                    return;
                }
            }
            //注册版
            _blnRegistered = true;
            // A full registration shows an empty text for one specific registrant name, compared
            // after upper-casing; any other name gets its name followed by a "designed,
            // registered" suffix.
            _strRegHtml = _strRegName.ToUpper() == "LORVORIX" ? "" : _strRegName + "设计，已注册";
        }

        /// <summary>
        /// 文件解密函数
        /// </summary>
        /// <param name="strOrg">原文件</param>
        /// <param name="symAlgm">密钥与IV内容</param>
        private string DF(string strOrg, SymmetricAlgorithm symAlgm)
        {
            // Reads the whole file through a decrypting stream and returns the plaintext. A
            // CryptographicException, such as a wrong key or bad padding, yields an empty string;
            // other errors, such as a missing file, propagate to the caller.
            string str = "";
            // 密文文件
            FileStream fsOut = null;
            // 解密流
            CryptoStream csDecrypt = null;
            StreamReader srReader = null;
            try
            {
                // 读取密文文件
                fsOut = new FileStream(strOrg, FileMode.Open, FileAccess.Read);

                // 建立解密流
                csDecrypt = new CryptoStream(fsOut, symAlgm.CreateDecryptor(), CryptoStreamMode.Read);

                // StreamReader decodes as UTF-8 by default, switching encoding if it finds a
                // byte-order mark.
                srReader = new StreamReader(csDecrypt);

                str = srReader.ReadToEnd();

                return str;
            }
            catch (CryptographicException)
            {
                str = "";
                return str;
            }
            finally
            {
                srReader.Close();
                csDecrypt.Close();
                fsOut.Close();
            }
        }



        private string DF2(string strOrg, SymmetricAlgorithm symAlgm)
        {
            return DF(strOrg, symAlgm);
        }

    }



}
