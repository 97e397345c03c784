/*
 * Drives Tools' message boxes and its grid template loader under a real display. ClickWhenShown
 * starts a timer before the modal call. The box's own message loop keeps the timer ticking, so a
 * tick finds the box among the open forms, records its title, text and icon through private fields
 * of the MessageBoxForm type, then clicks the named button. The recorded strings are read only
 * after the modal call returns.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CALMENO.Utility;
using Xunit;

namespace CALMENO.Utility.Tests
{
    /// <summary>
    /// 需要显示器的方法，在 Xvfb 下运行
    /// </summary>
    public class WinFormsTests
    {
        // 对话框出现后记下它的标题、文字和图标，再点击名为 strButton 的按钮(没有这个按钮就关闭它)
        private static string[] ClickWhenShown(string strButton)
        {
            // The array is returned empty and filled later by the tick, before the box closes and
            // the modal call that the caller makes next returns.
            string[] strSeen = new string[3];
            // A Windows Forms timer ticks on the UI thread, so the handler may touch the box
            // directly.
            Timer tm = new Timer { Interval = 100 };
            tm.Tick += (s, e) =>
            {
                foreach (Form frm in Application.OpenForms)
                {
                    if (frm.GetType().Name != "MessageBoxForm")
                        continue;
                    // Stopping first keeps a later tick from handling a box that has already been
                    // answered.
                    tm.Stop();
                    strSeen[0] = frm.Text;
                    strSeen[1] = Convert.ToString(frm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm));
                    strSeen[2] = Convert.ToString(frm.GetType().GetField("alert_type", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm));
                    foreach (Control ctl in frm.Controls)
                    {
                        if (ctl is Button btn && btn.Text == strButton)
                        {
                            btn.PerformClick();
                            return;
                        }
                    }
                    frm.Close();
                    return;
                }
            };
            tm.Start();
            return strSeen;
        }

        [Fact]
        public void Boxes_show_their_text_under_the_title_and_return_the_clicked_button()
        {
            ClickWhenShown("No");
            // Clicking No must give DialogResult.No whichever button is the default.
            Assert.Equal(DialogResult.No, Tools.ShowYesNoBox("删除吗？", MessageBoxDefaultButton.Button1));
            ClickWhenShown("OK");
            Assert.Equal(DialogResult.OK, Tools.ShowOKCancelBox("保存吗？", MessageBoxDefaultButton.Button2));

            string[] strSeen = ClickWhenShown("OK");
            Tools.ShowWarnBox("警告文字");
            // All three kinds of box are expected to use the title 提示! and differ only in text and
            // icon.
            Assert.Equal(new[] { "提示!", "警告文字", "Warning" }, strSeen);
            strSeen = ClickWhenShown("OK");
            Tools.ShowInfoBox("信息文字");
            Assert.Equal(new[] { "提示!", "信息文字", "Information" }, strSeen);
            strSeen = ClickWhenShown("OK");
            Tools.ShowErrorBox("错误文字");
            Assert.Equal(new[] { "提示!", "错误文字", "Error" }, strSeen);
        }

        [Fact]
        public void Grid_columns_come_from_the_template_and_a_bad_template_leaves_none()
        {
            string strFile = Path.Combine(Application.StartupPath, "BaseTemplate", "ListTP", "test_list.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(strFile));
            // Four template rows are written. The Unknown column type is expected to be dropped,
            // which leaves three columns.
            File.WriteAllText(strFile,
                "<NewDataSet>" +
                "<TableCol><Name>编号</Name><DataPropertyName>ID</DataPropertyName><Width>60</Width><Align>right</Align></TableCol>" +
                "<TableCol><ColType>ComboBox</ColType><Name>状态</Name><DataPropertyName>State</DataPropertyName><ItemsText>新,旧</ItemsText><Visible>false</Visible></TableCol>" +
                "<TableCol><ColType>CheckBox</ColType><DataPropertyName>Done</DataPropertyName><Width>abc</Width><Align>center</Align></TableCol>" +
                "<TableCol><ColType>Unknown</ColType><Name>X</Name></TableCol>" +
                "</NewDataSet>");

            DataGridView dgv = new DataGridView();
            try
            {
                // The template file is removed even if loading throws.
                new Tools().LoadDataGridColFromXML(dgv, "test_list.xml");
            }
            finally
            {
                File.Delete(strFile);
            }

            Assert.Equal(3, dgv.Columns.Count);
            Assert.False(dgv.AutoGenerateColumns);
            DataGridViewColumn col = dgv.Columns[0];
            Assert.IsType<DataGridViewTextBoxColumn>(col);
            Assert.Equal("编号", col.Name);
            Assert.Equal("ID", col.DataPropertyName);
            // A numeric Width is used as is, and Align right maps to MiddleRight.
            Assert.Equal(60, col.Width);
            Assert.True(col.Visible);
            Assert.Equal(DataGridViewContentAlignment.MiddleRight, col.DefaultCellStyle.Alignment);
            DataGridViewComboBoxColumn cbc = Assert.IsType<DataGridViewComboBoxColumn>(dgv.Columns[1]);
            // ItemsText is split on commas into the combo box items.
            Assert.Equal(new object[] { "新", "旧" }, new System.Collections.ArrayList(cbc.Items).ToArray());
            Assert.False(cbc.Visible);
            col = Assert.IsType<DataGridViewCheckBoxColumn>(dgv.Columns[2]);
            // The row with no Name is expected to get the name 默认2, and its Width of abc falls
            // back to 100.
            Assert.Equal("默认2", col.Name);
            Assert.Equal(100, col.Width);
            Assert.Equal(DataGridViewContentAlignment.MiddleCenter, col.DefaultCellStyle.Alignment);

            // The timer is started before the load, because a missing template is expected to open
            // a Warning box naming the file and to leave the grid with no columns.
            string[] strSeen = ClickWhenShown("OK");
            new Tools().LoadDataGridColFromXML(dgv, "no_such_list.xml");
            Assert.Empty(dgv.Columns);
            Assert.Contains("no_such_list.xml", strSeen[1]);
            Assert.Equal("Warning", strSeen[2]);
        }
    }
}
