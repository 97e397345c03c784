/*
 * Builds a machine fingerprint from Windows Management Instrumentation (WMI). The signature of the
 * first non-USB disk, the first processor's ID and the first non-USB disk's model are joined and
 * fitted to 32 characters. GetBS then shifts each character through a fixed substitution and
 * returns the MD5 hash of the result as hexadecimal text. The substitution tables are static
 * arrays that GetBS refills on every call and that all instances share.
 */
using System;
using System.Management;
using System.Web.Security;

namespace CALMENO.Utility
{
    /// <summary>
    /// 硬件信息
    /// </summary>
    public class HardwareInfo
    {
        // 将作为 KEY 值
        private string getMNum()
        {
            // A missing part adds nothing: getCpu can return null, which concatenation treats as
            // empty, and the disk lookups return an empty string when no drive qualifies.
            string nums = GetDiskVolumeSerialNumber() + getCpu() + GetD();
            // Longer input is cut to its first 31 characters and shorter input is padded with '0'
            // to 32; GetBS reads only the first 31 either way.
            if (nums.Length > 32)
            { nums = nums.Substring(0, 31); }
            else
            {
                nums = nums.PadRight(32, '0');
            }
            return nums;
        }

        // c编码值前置表
        private static int[] intCode = new int[127];
        // c转换数前置表
        private static int[] intNumber = new int[32];
        // 接收字符变量
        private static char[] Charcode = new char[32];

        // 约定系统密钥
        private void setIntCode()
        {
            // Sets intCode[i] = i % 9 for character codes 1 to 126, giving each code an offset
            // from 0 to 8; intCode[0] stays 0.
            for (int i = 1; i < intCode.Length; i++)
            {
                intCode[i] = i % 9;
            }
        }

        public string GetBS()
        {
            // Slot 0 of Charcode and intNumber is never used, so fingerprint characters 0 to 30
            // land in slots 1 to 31.
            string strMNum = getMNum();
            setIntCode(); //赋码表值
            //获字串拆取
            for (int i = 1; i < Charcode.Length; i++)
            {
                Charcode[i] = Convert.ToChar(strMNum.Substring(i - 1, 1));
            }
            //转码前数字处理
            for (int i = 1; i < intNumber.Length; i++)
            {
                // A character code of 127 or more lies past the end of intCode and throws
                // IndexOutOfRangeException.
                intNumber[i] = intCode[Convert.ToInt32(Charcode[i])] + Convert.ToInt32(Charcode[i]);
            }
            //还原 数 成字，相当于解码
            string tempCode;
            tempCode = "";
            for (int i = 1; i < intNumber.Length; i++)
            {
                // Example: 'A' (65) gets offset 65 % 9 = 2, giving 67, which falls in 65–80 and
                // becomes 81, 'Q'. '5' (53) gets offset 8, giving 61, which matches no range and
                // becomes 50, '2'.
                if (intNumber[i] >= 48 && intNumber[i] <= 52)
                { tempCode += Convert.ToChar(intNumber[i] - 5).ToString(); }
                else if (intNumber[i] >= 65 && intNumber[i] <= 80)
                { tempCode += Convert.ToChar(intNumber[i] + 14).ToString(); }
                else if (intNumber[i] >= 97 && intNumber[i] <= 110)
                { tempCode += Convert.ToChar(intNumber[i] + 16).ToString(); }
                else if (intNumber[i] > 122)
                { tempCode += Convert.ToChar(intNumber[i] - 12).ToString(); }
                else
                { tempCode += Convert.ToChar(intNumber[i] - 11).ToString(); }
            }
            // With "MD5", this returns the 16-byte digest as 32 uppercase hexadecimal characters.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(tempCode, "MD5");
        }

        private string GetDiskVolumeSerialNumber()
        {
            //获取硬盘卷标号
            string HDInfo = "";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT  *  FROM   Win32_DiskDrive" );
            foreach (ManagementObject wmi_HD in searcher.Get())
            {
                try
                {
                    // Drives whose interface type reads as USB are skipped; if reading the
                    // property throws, the error is swallowed and the drive is still considered.
                    if (wmi_HD.Properties["InterfaceType"].Value.ToString().Trim().ToLower() == "USB".ToLower())
                    { continue; }
                }
                catch { }
                // The first remaining drive that has a signature wins; if none has one, the result
                // is empty.
                if (wmi_HD["signature"] != null)
                {
                    HDInfo = wmi_HD["signature"].ToString();
                    break;
                }
            }
            return HDInfo;
        }
        private string GetD()
        {
            //端口
            string PortInfo = string.Empty;
            ManagementClass mov = new ManagementClass("Win32_DiskDrive");
            foreach (ManagementObject mo in mov.GetInstances())
            {
                try
                {
                    if (mo.Properties["InterfaceType"].Value.ToString().Trim().ToLower() == "USB".ToLower())
                    { continue; }
                }
                catch { }
                // Unlike the signature lookup, this takes the first non-USB drive without checking
                // for a value, and removes all spaces from its model.
                PortInfo = mo.Properties["Model"].Value.ToString().Replace(" ", "");
                break;
            }
            return PortInfo;
        }

        private string getCpu()
        {
            //获取CPU序列号代码 
            string cpuInfo = null;//cpu序列号 
            ManagementObjectSearcher cimobject1 = new ManagementObjectSearcher("SELECT Processorid  FROM Win32_Processor");
            foreach (ManagementObject mo in cimobject1.Get())
            {
                // Only the first processor's ID is used; if no processor is returned, cpuInfo
                // stays null.
                cpuInfo = mo["Processorid"].ToString();
                break;
            }
            cimobject1.Dispose();
            return cpuInfo;
        }
    }
}
