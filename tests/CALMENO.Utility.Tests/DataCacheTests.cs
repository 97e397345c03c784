/*
 * Exercises DataCache end to end: writing a table with or without a column layout, reading data
 * and layout back, refreshing a cache's date, purging old files, and refusing IDs that point
 * outside the cache folder. Each test uses a fresh GUID as its ID, so leftovers from earlier runs
 * in the shared folder do not collide. Results are strings, where "" means success and a failure
 * starts with its stage, such as 数据缓存： or 更新缓存：.
 */
using System;
using System.Data;
using System.IO;
using CALMENO.Utility;
using Xunit;

namespace CALMENO.Utility.Tests
{
    public class DataCacheTests
    {
        /// <summary>
        /// The first layout row's Visible of True is expected back as "true". The second row has no
        /// DataField and is expected to read back as an empty string, not DBNull.
        /// </summary>
        private const string strTableXml = "<NewDataSet><TableCol><ColumnsName>编号</ColumnsName><DataField>ID</DataField><Visible>True</Visible></TableCol><TableCol><ColumnsName>名称</ColumnsName></TableCol></NewDataSet>";

        private static DataTable NewTable()
        {
            DataTable dt = new DataTable("Goods");
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Price", typeof(decimal));
            dt.Rows.Add(1, "笔", 2.5m);
            dt.Rows.Add(2, "纸", 10m);
            return dt;
        }

        [Fact]
        public void Table_with_layout_is_read_back_with_types_and_layout_and_can_be_written_again()
        {
            DataCache dc = new DataCache();
            string strID = Guid.NewGuid().ToString("N");
            DataTable dt = NewTable();

            Assert.Equal("", dc.WriteCache(dt, strID, strTableXml));
            // 数据文件正被读取时写入失败，调用方的 DataSet 也不留下列参数表，下次照常写入
            using (File.Open(dc.CacheDirectory + strID + ".xml", FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.StartsWith("数据缓存：", dc.WriteCache(dt, strID, strTableXml));
            Assert.Equal("", dc.WriteCache(dt, strID, strTableXml));
            // After the writes, dt belongs to a DataSet that must still hold only dt itself.
            Assert.Single(dt.DataSet.Tables);
            // The cache folder is "Temporary Cache Files" under the base directory.
            Assert.True(Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temporary Cache Files")));

            DataSet ds = dc.ReadCache(strID, out string strMsg);
            Assert.Equal("", strMsg);
            // The read-back set names the data table "Table" and the layout "Table1", not "Goods".
            // The int and decimal column types and the values come back intact.
            DataTable dtRead = ds.Tables["Table"];
            Assert.Equal(typeof(int), dtRead.Columns["ID"].DataType);
            Assert.Equal(typeof(decimal), dtRead.Columns["Price"].DataType);
            Assert.Equal(2.5m, dtRead.Rows[0]["Price"]);
            Assert.Equal("纸", dtRead.Rows[1]["Name"]);
            DataTable dtPar = ds.Tables["Table1"];
            Assert.Equal("ID", dtPar.Rows[0]["DataField"]);
            Assert.Equal("true", dtPar.Rows[0]["Visible"]);
            Assert.Equal("", dtPar.Rows[1]["DataField"]);

            // ReadTableXML gives the stored layout as XML text, which GetDataSetFromXML parses
            // back into a TableCol table.
            DataSet dsXml = new Tools().GetDataSetFromXML(dc.ReadTableXML(strID));
            Assert.Equal("名称", dsXml.Tables["TableCol"].Rows[1]["ColumnsName"]);
        }

        [Fact]
        public void Data_only_write_has_no_layout_and_a_missing_cache_reports_why()
        {
            DataCache dc = new DataCache();
            string strID = Guid.NewGuid().ToString("N");

            Assert.Equal("", dc.WriteCache(NewTable(), strID));
            Assert.Equal(2, dc.ReadCache(strID, out string strMsg).Tables[0].Rows.Count);
            // A data-only write still reads back its two rows but has no layout text, and
            // refreshing its date is expected to fail.
            Assert.Equal("", dc.ReadTableXML(strID));
            Assert.StartsWith("更新缓存：", dc.UpateCacheDate(strID));

            // An unknown ID gives null, with the reason in the out message.
            Assert.Null(dc.ReadCache("missing" + strID, out strMsg));
            Assert.StartsWith("数据缓存：", strMsg);
        }

        [Fact]
        public void Update_keeps_a_cache_alive_and_delete_purges_old_files()
        {
            DataCache dc = new DataCache();
            string strKept = Guid.NewGuid().ToString("N");
            string strOld = Guid.NewGuid().ToString("N");
            dc.WriteCache(NewTable(), strKept, strTableXml);
            dc.WriteCache(NewTable(), strOld, strTableXml);
            string strDir = dc.CacheDirectory;
            // Both caches are backdated by 16 minutes. The test expects DeleteCache to remove them
            // unless their date was refreshed.
            foreach (string strFile in Directory.GetFiles(Path.GetFullPath(strDir), "*.xml"))
            {
                if (strFile.Contains(strKept) || strFile.Contains(strOld))
                    File.SetLastWriteTime(strFile, DateTime.Now.AddMinutes(-16));
            }

            Assert.Equal("", dc.UpateCacheDate(strKept));
            Assert.Equal("", dc.DeleteCache());

            Assert.NotNull(dc.ReadCache(strKept, out string strMsg));
            // A cache written with a layout leaves three files under its ID, and the refresh keeps
            // all of them.
            Assert.Equal(3, Directory.GetFiles(Path.GetFullPath(strDir), strKept + "*").Length);
            Assert.Empty(Directory.GetFiles(Path.GetFullPath(strDir), strOld + "*"));
        }

        [Fact]
        public void An_ID_that_leaves_the_folder_is_refused()
        {
            DataCache dc = new DataCache();
            // A relative "..\x" ID must not create x.xml in the base directory, which is the cache
            // folder's parent. Read and refresh refuse the same ID.
            string strMsg = dc.WriteCache(NewTable(), @"..\x", strTableXml);
            Assert.Contains("缓存标识无效", strMsg);
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x.xml")));
            Assert.Null(dc.ReadCache(@"..\x", out strMsg));
            Assert.Contains("缓存标识无效", dc.UpateCacheDate(@"..\x"));
        }
    }
}
