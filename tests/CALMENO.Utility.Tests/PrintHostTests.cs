/*
 * Builds a temporary site with the test assemblies in bin, a four-byte image and a text file, then
 * hosts it with ApplicationHost. PrintPage.Run executes in that domain through its
 * MarshalByRefObject proxy and returns only strings, and the assertions check those strings. The
 * site folder is removed afterwards.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Hosting;
using CALMENO.Utility;
using Xunit;

namespace CALMENO.Utility.Tests
{
    /// <summary>
    /// Print 的文件方法在真正的 ASP.NET 应用程序域里运行
    /// </summary>
    public class PrintHostTests
    {
        public class PrintPage : MarshalByRefObject
        {
            public string[] Run()
            {
                // Gives the code a current HttpContext for a request to default.aspx with an empty
                // query.
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", new StringWriter()));
                DataTable dt = new DataTable();
                dt.Columns.Add("Pic");
                // Of these four rows, only the existing file produces script. The empty name, the
                // missing file and DBNull add nothing.
                dt.Rows.Add("a'1.png");
                dt.Rows.Add("");
                dt.Rows.Add("missing.png");
                dt.Rows.Add(DBNull.Value);
                Print pr = new Print();
                return new[] { pr.FileToString("Image/a'1.png"), pr.FileToString("Image/missing.png"), pr.TablePictureToStr(dt, "Pic"), pr.ReadFileString("note.txt") };
            }
        }

        [Fact]
        public void Files_and_pictures_become_hex_for_the_print_script()
        {
            string strSite = Path.Combine(Path.GetTempPath(), "print_site_" + Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(Path.Combine(strSite, "bin"));
                Directory.CreateDirectory(Path.Combine(strSite, "Image"));
                // CreateApplicationHost loads PrintPage's assembly from the site's bin folder, so
                // every DLL beside the tests is copied there.
                foreach (string strDll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                    File.Copy(strDll, Path.Combine(strSite, "bin", Path.GetFileName(strDll)));
                File.WriteAllBytes(Path.Combine(strSite, "Image", "a'1.png"), new byte[] { 0x00, 0x0A, 0xFF, 0x7B });
                File.WriteAllText(Path.Combine(strSite, "note.txt"), "打印说明");

                PrintPage page = (PrintPage)ApplicationHost.CreateApplicationHost(typeof(PrintPage), "/", strSite);
                string[] strResults = page.Run();

                Assert.Equal("000AFF7B", strResults[0]);
                Assert.Equal("", strResults[1]);
                Assert.Equal("_objPrint.SavePictureFile('a\\u00271.png' , '000AFF7B' );", strResults[2]);
                Assert.Equal("打印说明", strResults[3]);
            }
            finally
            {
                Directory.Delete(strSite, true);
            }
        }
    }
}
