/*
 * Feeds HardwareInfo.GetBS through the wmi folder XML files that the System.Management classes
 * under stubs read, one file per WMI class. It checks that the machine code is 32 uppercase hex
 * digits, that it changes when the disk signature and the processor ID change, and that USB drives
 * are skipped.
 */
using System;
using System.IO;
using CALMENO.Utility;
using Xunit;

namespace CALMENO.Utility.Tests
{
    public class HardwareInfoTests
    {
        /// <summary>
        /// Each call overwrites both class files before computing, so the codes are produced one
        /// after another from whatever files were written last.
        /// </summary>
        private static string Code(string strDisks, string strCpu)
        {
            string strDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi") + "/";
            Directory.CreateDirectory(strDir);
            File.WriteAllText(strDir + "Win32_DiskDrive.xml", "<NewDataSet>" + strDisks + "</NewDataSet>");
            File.WriteAllText(strDir + "Win32_Processor.xml", "<NewDataSet><Win32_Processor><ProcessorId>" + strCpu + "</ProcessorId></Win32_Processor></NewDataSet>");
            return new HardwareInfo().GetBS();
        }

        [Fact]
        public void GetBS_gives_a_code_of_disk_and_cpu_and_passes_over_USB_disks()
        {
            const string strUsb = "<Win32_DiskDrive><InterfaceType>USB</InterfaceType><Signature>999</Signature><Model>Stick</Model></Win32_DiskDrive>";
            const string strDisk = "<Win32_DiskDrive><InterfaceType>SCSI</InterfaceType><Signature>123456</Signature><Model>Disk A 500</Model></Win32_DiskDrive>";

            string strCode1 = Code(strDisk, "BFEBFBFF000906EA");
            string strCode2 = Code(strDisk.Replace("123456", "654321"), "BFEBFBFF000906EB");
            // The USB drive is listed first and must be passed over, so the code equals the one
            // for the plain disk alone.
            string strCodeUsb = Code(strUsb + strDisk, "BFEBFBFF000906EA");

            Assert.Matches("^[0-9A-F]{32}$", strCode1);
            Assert.NotEqual(strCode1, strCode2);
            Assert.Equal(strCode1, strCodeUsb);
        }
    }
}
