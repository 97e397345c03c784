/*
 * Saves DataTables as XML files in a cache folder under the project path and reads them back by an
 * identifier, so a grid's data and column layout can be restored later. Each write first purges
 * every file in the folder that is 15 minutes or more old, then writes a schema file and a data
 * file. The three-argument write also stores a table of column settings and a copy of the layout
 * XML. UpateCacheDate restarts the 15-minute window for one identifier. Every path goes through
 * GetCacheFile, and failures come back as message strings instead of exceptions.
 */
using System;
using System.Web;
using System.Data;
using System.IO;
using System.Xml;

namespace CALMENO.Utility
{
    /// <summary>
    /// 数据本地缓存
    /// </summary>
    public class DataCache
    {
        #region 属性
        /// <summary>
        /// 缓存文件目录
        /// </summary>
        public string CacheDirectory
        {
            get
            {
                // Built again on each access by plain concatenation, so ProjectPath must end with
                // a separator for the folder to sit inside it. The trailing backslash lets
                // GetCacheFile append the identifier directly.
                return new Common().ProjectPath + @"Temporary Cache Files\";
            }
        }

        #endregion

        #region 公开方法：写本地缓存
        /// <summary>
        /// 写本地缓存
        /// </summary>
        /// <param name="dt">DataTable数据</param>
        /// <param name="strID">缓存的唯一标识</param>
        /// <param name="strTableXML">XML表结构</param>
        public string WriteCache(DataTable dt, string strID, string strTableXML)
        {
            string strReturn = "";
            try
            {
                // Renames the caller's table in place, so readers of the cache find the data as
                // "Table" and the column settings as "Table1".
                dt.TableName = "Table";
                // The purge covers all identifiers in the folder, not just strID.
                this.DeleteCache();

                string strDirectory = this.CacheDirectory;
                if (!Directory.Exists(strDirectory))
                {
                    Directory.CreateDirectory(strDirectory);
                }

                string strFileData = GetCacheFile(strDirectory, strID, ".xml");
                string strFileSchema = GetCacheFile(strDirectory, strID, "_schema.xml");
                string strFileTableXml = GetCacheFile(strDirectory, strID, "_xml.xml");

                #region 补充列参数缓存信息
                // One row per TableCol node, with row i filled from node i. Missing DataField or
                // Visible become "", and Visible is trimmed and lower-cased, e.g. " True " becomes
                // "true".
                DataTable dtPar = new DataTable("Table1");
                dtPar.Columns.Add("ColumnsName");
                dtPar.Columns.Add("DataField");
                dtPar.Columns.Add("Visible");
                XmlDocument xmlDocPar = new XmlDocument();
                xmlDocPar.LoadXml(strTableXML);
                XmlNodeList xnlT = xmlDocPar.SelectNodes("//NewDataSet/TableCol");  //所有列
                for (int i = 0; i < xnlT.Count; i++)
                {
                    XmlNode xnCN = xnlT[i].SelectSingleNode("ColumnsName");

                    dtPar.Rows.Add(dtPar.NewRow());
                    dtPar.Rows[i]["ColumnsName"] = xnCN.InnerText;


                    xnCN = xnlT[i].SelectSingleNode("DataField");
                    if (xnCN != null)
                        dtPar.Rows[i]["DataField"] = xnCN.InnerText;
                    else
                        dtPar.Rows[i]["DataField"] = "";


                    xnCN = xnlT[i].SelectSingleNode("Visible");
                    if (xnCN != null)
                        dtPar.Rows[i]["Visible"] = xnCN.InnerText.Trim().ToLower();
                    else
                        dtPar.Rows[i]["Visible"] = "";
                }

                #endregion
                // If dt already belongs to a DataSet, that whole DataSet, with any other tables in
                // it, is written; otherwise a new DataSet wraps dt.
                DataSet dsT = dt.DataSet;
                if (dsT == null)
                {
                    dsT = new DataSet();
                    dsT.Tables.Add(dt);
                }
                // dtPar is added to the caller's own DataSet when dt has one, and taken out again
                // once the files are written, or the write has failed.
                dsT.Tables.Add(dtPar);
                try
                {
                    // The schema is written before the data, and ReadCache reads them back in the
                    // same order so column types survive.
                    dsT.WriteXmlSchema(strFileSchema);
                    dsT.WriteXml(strFileData);
                }
                finally
                {
                    dsT.Tables.Remove(dtPar);
                }

                // Saved as _xml.xml, which ReadTableXML reads back.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strTableXML);
                xmlDoc.Save(strFileTableXml);
            }
            catch (System.Exception ex)
            {
                // An empty return means success. Files written before the failure stay on disk.
                strReturn = "数据缓存：" + ex.Message;
            }
            return strReturn;
        }
        /// <summary>
        /// 写本地缓存
        /// </summary>
        /// <param name="dt">DataTable数据</param>
        /// <param name="strID">缓存的唯一标识</param>
        public string WriteCache(DataTable dt, string strID)
        {
            // Same as the three-argument form, but without the rename, the column-settings table
            // or the _xml.xml file.
            string strReturn = "";
            try
            {
                this.DeleteCache();

                string strDirectory = this.CacheDirectory;
                if (!Directory.Exists(strDirectory))
                {
                    Directory.CreateDirectory(strDirectory);
                }

                string strFileData = GetCacheFile(strDirectory, strID, ".xml");
                string strFileSchema = GetCacheFile(strDirectory, strID, "_schema.xml");

                DataSet dsT = dt.DataSet;
                if (dsT == null)
                {
                    dsT = new DataSet();
                    dsT.Tables.Add(dt);
                }

                dsT.WriteXmlSchema(strFileSchema);
                dsT.WriteXml(strFileData);
            }
            catch (System.Exception ex)
            {
                strReturn = "数据缓存：" + ex.Message;
            }
            return strReturn;
        }

        #endregion

        #region 公开方法：读本地缓存
        /// <summary>
        /// 读本地缓存
        /// </summary>
        public DataSet ReadCache(string strID, out string strMsg)
        {
            // Reading does not touch file times, so an entry disappears at the next purge once it
            // is 15 minutes old unless UpateCacheDate renews it. A missing or purged file gives
            // null and a message.
            strMsg = "";
            DataSet dsReturn = new DataSet();
            try
            {
                string strDirectory = this.CacheDirectory;
                string strFileData = GetCacheFile(strDirectory, strID, ".xml");
                string strFileSchema = GetCacheFile(strDirectory, strID, "_schema.xml");

                dsReturn.ReadXmlSchema(strFileSchema);
                dsReturn.ReadXml(strFileData);
            }
            catch (System.Exception ex)
            {
                dsReturn = null;
                strMsg = "数据缓存：" + ex.Message;
            }
            return dsReturn;
        }

        /// <summary>
        /// 读本地缓存的XML
        /// </summary>
        public string ReadTableXML(string strID)
        {
            string strReturn = "";
            try
            {
                // Returns the DataSet's own serialisation of the saved layout, not the file text
                // as stored. Any failure, such as a missing file, gives "".
                DataSet dsT = new DataSet();
                string strFileTableXml = GetCacheFile(CacheDirectory, strID, "_xml.xml");
                dsT.ReadXml(strFileTableXml);
                strReturn = dsT.GetXml();
            }
            catch
            {
                strReturn = "";
            }
            return strReturn;
        }
        #endregion

        #region 公开方法：删除缓存

        /// <summary>
        /// 删除本地的缓存
        /// </summary>
        public string DeleteCache()
        {
            // A file is removed only if its last write is at least 15 minutes old. For example, a
            // file written at 10:00 goes on any call at or after 10:15.
            string strReturn = "";
            try
            {
                string strDirectory = this.CacheDirectory;
                if (!Directory.Exists(strDirectory))
                {
                    Directory.CreateDirectory(strDirectory);
                }

                DirectoryInfo dif = new DirectoryInfo(strDirectory);
                FileInfo[] fi = dif.GetFiles();
                if (fi.Length > 0)
                {
                    // Each deletion has its own try, so a file that cannot be deleted does not
                    // stop the others.
                    for (int i = 0; i < fi.Length; i++)
                    {
                        try
                        {
                            if (fi[i].LastWriteTime.AddMinutes(15) <= DateTime.Now)
                                File.Delete(fi[i].FullName);
                        }
                        catch
                        { }
                    }
                }
            }
            catch (System.Exception ex)
            {
                strReturn = "清除缓存：" + ex.Message;
            }
            return strReturn;
        }
        #endregion

        #region 公开方法：更新缓存文件时间

        /// <summary>
        /// 更新某个缓存文件的时间
        /// </summary>
        /// <param name="strID">缓存标识ID</param>
        [Ajax.AjaxMethod(Ajax.HttpSessionStateRequirement.Read)]
        public string UpateCacheDate(string strID)
        {
            // Sets the data, schema and layout files to the current time, restarting their
            // 15-minute window. The calls run in that order, so if one file is missing, e.g. no
            // _xml.xml after a two-argument write, the earlier files are still touched and the
            // exception message is returned.
            string strReturn = "";
            try
            {
                string strDirectory = this.CacheDirectory;
                if (!Directory.Exists(strDirectory))
                {
                    Directory.CreateDirectory(strDirectory);
                }

                string strFileData = GetCacheFile(strDirectory, strID, ".xml");
                string strFileSchema = GetCacheFile(strDirectory, strID, "_schema.xml");
                string strFileTableXml = GetCacheFile(strDirectory, strID, "_xml.xml");

                File.SetLastWriteTime(strFileData, System.DateTime.Now);
                File.SetLastWriteTime(strFileSchema, System.DateTime.Now);
                File.SetLastWriteTime(strFileTableXml, System.DateTime.Now);
            }
            catch (System.Exception ex)
            {
                strReturn = "更新缓存：" + ex.Message;
            }
            return strReturn;
        }

        /// <summary>
        /// 得到缓存目录下的缓存文件路径
        /// </summary>
        private string GetCacheFile(string strDirectory, string strID, string strSuffix)
        {
            // Both paths are resolved with GetFullPath so ".." segments collapse. An identifier
            // such as "..\x" then resolves outside the folder and throws, and each caller's catch
            // turns that into its message. The base ends in a backslash, so a sibling folder with
            // a similar name cannot pass the prefix test.
            string strBase = Path.GetFullPath(strDirectory);
            string strFile = Path.GetFullPath(strDirectory + strID + strSuffix);
            if (!strFile.StartsWith(strBase, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("缓存标识无效：" + strID);
            return strFile;
        }
        #endregion
    }
}
