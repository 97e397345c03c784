/*
 * Gathers shared WinForms helpers. Static wrappers show MessageBox dialogs titled "提示!" with
 * warning, information, error, OK/Cancel or Yes/No buttons, each with an overload that needs no
 * owner window. Instance methods turn a DataSet XML string into a DataSet and deserialize JSON
 * with DataContractJsonSerializer. They also build DataGridView columns from an XML layout file.
 * The grid builder reads each TableCol node through small private readers that substitute defaults
 * for missing or empty elements.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Data;
using System.Xml;
using System.Drawing;
using System.Web;
using System.IO;

namespace CALMENO.Utility
{
    /// <summary>
    /// 工具类，用来存储公用的函数
    /// </summary>
    public class Tools
    {
        public static string _strParamError = "";

        #region 弹出对话框提示:



        /// <summary>
        /// Passes a null owner, which selects the MessageBox.Show call without a parent window.
        /// </summary>
        public static void ShowWarnBox(string strMessage)
        {
            ShowWarnBox(null, strMessage);
        }
        public static void ShowWarnBox(IWin32Window iwin, string strMessage)
        {
            // With an owner the box opens modal to that window; with null it uses the ownerless
            // overload.
            if (iwin == null)
                MessageBox.Show(strMessage, "提示!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else
                MessageBox.Show(iwin, strMessage, "提示!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }


        public static void ShowInfoBox(string strMessage)
        {
            ShowInfoBox(null, strMessage);
        }
        public static void ShowInfoBox(IWin32Window iwin, string strMessage)
        {
            if (iwin == null)
                MessageBox.Show(strMessage, "提示!", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show(iwin, strMessage, "提示!", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowErrorBox(string strMessage)
        {
            ShowErrorBox(null, strMessage);
        }
        public static void ShowErrorBox(IWin32Window iwin, string strMessage)
        {
            if (iwin == null)
                MessageBox.Show(strMessage, "提示!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                MessageBox.Show(iwin, strMessage, "提示!", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Returns DialogResult.OK or Cancel. _mbdb chooses which button starts with focus.
        /// </summary>
        public static DialogResult ShowOKCancelBox(string strMessage, MessageBoxDefaultButton _mbdb)
        {
            return ShowOKCancelBox(null, strMessage, _mbdb);
        }
        public static DialogResult ShowOKCancelBox(IWin32Window iwin, string strMessage, MessageBoxDefaultButton _mbdb)
        {
            if (iwin == null)
                return MessageBox.Show(strMessage, "提示!", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, _mbdb);
            else
                return MessageBox.Show(iwin, strMessage, "提示!", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, _mbdb);
        }

        /// <summary>
        /// Returns DialogResult.Yes or No, with _mbdb choosing the focused button.
        /// </summary>
        public static DialogResult ShowYesNoBox(string strMessage, MessageBoxDefaultButton _mbdb)
        {
            return ShowYesNoBox(null, strMessage, _mbdb);
        }
        public static DialogResult ShowYesNoBox(IWin32Window iwin, string strMessage, MessageBoxDefaultButton _mbdb)
        {
            if (iwin == null)
                return MessageBox.Show(strMessage, "提示!", MessageBoxButtons.YesNo, MessageBoxIcon.Question, _mbdb);
            else
               return MessageBox.Show(iwin, strMessage, "提示!", MessageBoxButtons.YesNo, MessageBoxIcon.Question, _mbdb);
        }
        #endregion
        #region 得到DataSet
        /// <summary>
        /// 数据集字符串转换为数据集
        /// </summary>
        public DataSet GetDataSetFromXML(string strXML)
        {
            // A null or empty string gives an empty DataSet without parsing. Otherwise ReadXml
            // uses an inline schema if the string has one, and infers string columns if it does
            // not.
            DataSet dsT = new DataSet();
            if (!string.IsNullOrEmpty(strXML))
            {
                XmlTextReader xtrT = null;
                try
                {
                    xtrT = new XmlTextReader(new StringReader(strXML));
                    // With no resolver, external entities and DTD references in the string are not
                    // fetched.
                    xtrT.XmlResolver = null;
                    dsT.ReadXml(xtrT);
                }
                catch
                {
                    // Parse errors reach the caller unchanged, and the finally block closes the
                    // reader either way.
                    throw;
                }
                finally
                {
                    if (xtrT != null)
                        xtrT.Close();
                }
            }
            return dsT;
        }
        #endregion

        #region 格式化XML用DataGridView
        /// <summary>
        /// 用XML格式化DataGridView
        /// </summary>
        public void LoadDataGridColFromXML(DataGridView dgv, string strFileName)
        {
            // The test is case-sensitive, and "https:" does not contain "http:". Any name without
            // that exact text is taken as relative to StartupPath/BaseTemplate/ListTP/; other
            // names go to XmlDocument.Load as given.
            string strFile = strFileName;
            if (strFileName.IndexOf("http:") == -1)
                strFile = Application.StartupPath + "/BaseTemplate/ListTP/" + strFileName;
            LoadDataGridColFromXMLPath(dgv, strFile);
        }

        /// <summary>
        /// 用XML格式化DataGridView
        /// </summary>
        private void LoadDataGridColFromXMLPath(DataGridView dgv, string _strFilePath)
        {
            // Columns are cleared before loading, so a file that fails to load leaves the grid
            // without columns after the warning.
            dgv.Columns.Clear();
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(_strFilePath);
                // With auto-generation off, binding a data source adds no columns beyond those
                // built here. DataPropertyName links each column to its field.
                dgv.AutoGenerateColumns = false;
                dgv.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
                dgv.AllowUserToOrderColumns = true;
                DataGridViewCellStyle dgvcstNew = new DataGridViewCellStyle();

                dgvcstNew.Alignment = DataGridViewContentAlignment.MiddleCenter;

                dgv.ColumnHeadersDefaultCellStyle = dgvcstNew;

                XmlNodeList xnlT = xmlDoc.SelectNodes("//NewDataSet/TableCol");  //所有列
                XmlNode xn = null;
                for (int i = 0; i < xnlT.Count; i++)
                {
                    // ColType is matched case-insensitively and defaults to a text box. An unknown
                    // type adds no column, so later grid indexes stop matching TableCol positions.
                    string strColType = "TextBox".ToLower(); //列类型

                    xn = xnlT[i].SelectSingleNode("ColType");
                    if (xn != null && xn.InnerText != "")
                        strColType = xn.InnerText.ToLower();

                    if (strColType == "TextBox".ToLower())
                    {
                        DataGridViewTextBoxColumn dgvtbc = new DataGridViewTextBoxColumn();
                        // Header text and column name both come from GetName, so a node without
                        // Name gets "默认" plus its zero-based index.
                        dgvtbc.HeaderText = GetName(xnlT[i], i);
                        dgvtbc.Name = GetName(xnlT[i], i);
                        dgvtbc.DataPropertyName = GetValueByName(xnlT[i], "DataPropertyName");
                        dgvtbc.ToolTipText = GetValueByName(xnlT[i], "ToolTipText");
                        string strColor = GetValueByName(xnlT[i], "BackColor");
                        // FromHtml accepts forms such as "#FF0000" or "Red". A value it cannot
                        // parse throws into the catch below, which skips the remaining nodes while
                        // keeping the columns already added.
                        if (!string.IsNullOrEmpty(strColor))
                            dgvtbc.DefaultCellStyle.BackColor = System.Drawing.ColorTranslator.FromHtml(strColor);
                        dgvtbc.Width = GetWidth(xnlT[i]);
                        // A missing or empty ReadOnly or Visible element counts as true.
                        dgvtbc.ReadOnly = GetBOOL(xnlT[i], "ReadOnly");
                        dgvtbc.Visible = GetBOOL(xnlT[i], "Visible");
                        dgvtbc.DefaultCellStyle.Alignment = GetAlign(xnlT[i]);

                        dgv.Columns.Add(dgvtbc);
                    }
                    else if (strColType == "ComboBox".ToLower())
                    {
                        DataGridViewComboBoxColumn dgvcmbc = new DataGridViewComboBoxColumn();
                        dgvcmbc.HeaderText = GetName(xnlT[i], i);
                        dgvcmbc.Name = GetName(xnlT[i], i);
                        dgvcmbc.DataPropertyName = GetValueByName(xnlT[i], "DataPropertyName");
                        dgvcmbc.ToolTipText = GetValueByName(xnlT[i], "ToolTipText");
                        string strColor = GetValueByName(xnlT[i], "BackColor");
                        if (!string.IsNullOrEmpty(strColor))
                            dgvcmbc.DefaultCellStyle.BackColor = System.Drawing.ColorTranslator.FromHtml(strColor);
                        dgvcmbc.Width = GetWidth(xnlT[i]);
                        dgvcmbc.ReadOnly = GetBOOL(xnlT[i], "ReadOnly");
                        dgvcmbc.Visible = GetBOOL(xnlT[i], "Visible");
                        dgvcmbc.DefaultCellStyle.Alignment = GetAlign(xnlT[i]);

                        string[] strItemsText;
                        // Items are split on commas without trimming, e.g. "是,否" gives two items
                        // but "A, B" gives "A" and " B".
                        string strItemsAll = GetValueByName(xnlT[i], "ItemsText");
                        dgvcmbc.Items.Clear();
                        if (!string.IsNullOrEmpty(strItemsAll))
                        {
                            strItemsText = strItemsAll.Split(',');
                            for (int j = 0; j < strItemsText.Length; j++)
                            {
                                dgvcmbc.Items.Add(strItemsText[j]);
                            }
                        }
                        dgv.Columns.Add(dgvcmbc);
                    }
                    else if (strColType == "CheckBox".ToLower())
                    {
                        DataGridViewCheckBoxColumn dgvchkc = new DataGridViewCheckBoxColumn();
                        dgvchkc.HeaderText = GetName(xnlT[i], i);
                        dgvchkc.Name = GetName(xnlT[i], i);
                        dgvchkc.DataPropertyName = GetValueByName(xnlT[i], "DataPropertyName");
                        dgvchkc.ToolTipText = GetValueByName(xnlT[i], "ToolTipText");
                        string strColor = GetValueByName(xnlT[i], "BackColor");
                        if (!string.IsNullOrEmpty(strColor))
                            dgvchkc.DefaultCellStyle.BackColor = System.Drawing.ColorTranslator.FromHtml(strColor);
                        dgvchkc.Width = GetWidth(xnlT[i]);
                        dgvchkc.ReadOnly = GetBOOL(xnlT[i], "ReadOnly");
                        dgvchkc.Visible = GetBOOL(xnlT[i], "Visible");
                        dgvchkc.DefaultCellStyle.Alignment = GetAlign(xnlT[i]);
                        // Only check-box columns read FlatStyle.
                        dgvchkc.FlatStyle = GetFlatStyle(xnlT[i]);

                        dgv.Columns.Add(dgvchkc);
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the error text, the file path and a contact instruction, and does not
                // rethrow.
                ShowWarnBox(ex.Message + "\r\n" + _strFilePath + "\r\n请您联系公司客服处理。");
            }
        }

        /// <summary>
        /// 得到列名HeadText
        /// </summary>
        private string GetName(XmlNode xnT, int iIndex)
        {
            // For example, the third node without a Name gives "默认2".
            string strName = "默认" + iIndex.ToString();
            XmlNode xn = xnT.SelectSingleNode("Name");
            if (xn != null && xn.InnerText != "")
                strName = xn.InnerText;
            return strName;
        }

        /// <summary>
        /// A missing or empty element gives "", so callers cannot tell the two apart.
        /// </summary>
        private string GetValueByName(XmlNode xnT, string strName)
        {
            string strText = "";
            XmlNode xn = xnT.SelectSingleNode(strName);
            if (xn != null && xn.InnerText != "")
                strText = xn.InnerText;
            return strText;
        }
        /// <summary>
        /// 得到列宽Width
        /// </summary>
        private int GetWidth(XmlNode xnT)
        {
            // Missing, empty or non-integer text such as "12px" gives 100. int.Parse accepts
            // surrounding whitespace.
            int intWidth = 100;
            XmlNode xn = xnT.SelectSingleNode("Width");
            if (xn != null && xn.InnerText != "")
            {
                try
                {
                    intWidth = int.Parse(xn.InnerText);
                }
                catch
                {
                    intWidth = 100;
                }

            }
            return intWidth;
        }
        private bool GetBOOL(XmlNode xnT, string strName)
        {
            // A missing or empty element gives true. bool.Parse accepts "true" or "false" in any
            // case, and any other text, e.g. "1" or "yes", gives false.
            bool blT = true;
            XmlNode xn = xnT.SelectSingleNode(strName);
            if (xn != null && xn.InnerText != "")
            {
                try
                {
                    blT = bool.Parse(xn.InnerText);
                }
                catch
                {
                    blT = false;
                }
            }
            return blT;
        }

        private DataGridViewContentAlignment GetAlign(XmlNode xnT)
        {
            // Accepts left, center or right in any case, always in the middle row. Missing or
            // other text gives MiddleLeft.
            DataGridViewContentAlignment dgvAlign = DataGridViewContentAlignment.MiddleLeft;
            XmlNode xn = xnT.SelectSingleNode("Align");
            if (xn != null && xn.InnerText != "")
            {
                string strAlign = xn.InnerText.ToLower();
                if (strAlign == "left")
                    dgvAlign = DataGridViewContentAlignment.MiddleLeft;
                else if (strAlign == "center")
                    dgvAlign = DataGridViewContentAlignment.MiddleCenter;
                else if (strAlign == "right")
                    dgvAlign = DataGridViewContentAlignment.MiddleRight;
            }
            return dgvAlign;
        }

        private FlatStyle GetFlatStyle(XmlNode xnT)
        {
            // Accepts the four FlatStyle names in any case. Missing or unknown text gives
            // Standard.
            FlatStyle fsT = FlatStyle.Standard;
            XmlNode xn = xnT.SelectSingleNode("FlatStyle");
            if (xn != null && xn.InnerText != "")
            {
                string strFlatStyle = xn.InnerText.ToLower();
                if (strFlatStyle == "Flat".ToLower())
                    fsT = FlatStyle.Flat;
                else if (strFlatStyle == "Popup".ToLower())
                    fsT = FlatStyle.Popup;
                else if (strFlatStyle == "Standard".ToLower())
                    fsT = FlatStyle.Standard;
                else if (strFlatStyle == "System".ToLower())
                    fsT = FlatStyle.System;
            }
            return fsT;
        }


        /// <summary>
        /// Json字符串转对象
        /// </summary>
        /// <param name="strFunctionName">调用方法名</param>
        /// <param name="strJson">传入的Json字符串</param>
        /// <param name="obj">根据Json数据结构构造函数的类型</param>
        public object GetJosnObject(string strFunctionName, string strJson, object obj)
        {
            // Only null returns null. An empty or malformed string makes ReadObject throw to the
            // caller.
            if (strJson == null)
                return null;

            var ms = new MemoryStream(Encoding.UTF8.GetBytes(strJson));
            // obj supplies only its runtime type, so it must not be null. The result is a new
            // instance of that type built from the UTF-8 bytes of strJson.
            var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(obj.GetType());
            ms.Position = 0;
            return ser.ReadObject(ms);
        }

        #endregion
    }
}
