/*
 * Writes a three-row goods table to the data cache under the ID "Example", reads it back and shows
 * it in a grid whose columns come from the Goods.xml template. If the write or the read fails, its
 * message appears in an error box and the program ends without opening a window.
 */
using System;
using System.Data;
using System.Windows.Forms;
using CALMENO.Utility;

namespace Example
{
    /// <summary>
    /// 示例：表格的列来自 BaseTemplate/ListTP/Goods.xml，数据经本地缓存写入再读回
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            DataTable dt = new DataTable("Goods");
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("State", typeof(string));
            dt.Columns.Add("InStock", typeof(bool));
            dt.Rows.Add(1, "铅笔", "在售", true);
            dt.Rows.Add(2, "橡皮", "在售", false);
            dt.Rows.Add(3, "墨水", "停售", false);

            DataCache dc = new DataCache();
            string strMsg = dc.WriteCache(dt, "Example");
            // An empty message means the write succeeded. Otherwise the read is skipped, ds stays
            // null, and strMsg still holds the write error for the box below.
            DataSet ds = strMsg == "" ? dc.ReadCache("Example", out strMsg) : null;
            if (ds == null)
            {
                Tools.ShowErrorBox(strMsg);
                return;
            }

            Form frm = new Form { Text = "CALMENO.Utility 示例", Width = 480, Height = 220 };
            DataGridView dgv = new DataGridView { Dock = DockStyle.Fill };
            // The template columns are loaded before DataSource is set, so the table binds to
            // those columns rather than to generated ones.
            new Tools().LoadDataGridColFromXML(dgv, "Goods.xml");
            dgv.DataSource = ds.Tables[0];
            frm.Controls.Add(dgv);
            Application.Run(frm);
        }
    }
}
