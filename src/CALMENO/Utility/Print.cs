/*
 * Prepares data for a client-side print component. TableToXml serializes a DataTable into the
 * rowset XML layout of the urn:schemas-microsoft-com:rowset namespace: a schema section describing
 * the columns, then one z:row element per data row. FileToString and ByteToString turn binary
 * content into uppercase hexadecimal text. The TablePictureToStr overloads use them to build a
 * string of JavaScript _objPrint.SavePictureFile calls, one per picture, taken either from files
 * under the Image folder or from byte-array columns. The methods that read files resolve paths
 * with HttpContext.Current.Server.MapPath, so they need a current ASP.NET request.
 */
using System;
using System.Text;
using System.Data;
using System.IO;
using System.Web;
using System.Xml;

namespace CALMENO.Utility
{
    public class Print
    {
        /// <summary>
        /// Only columns of ten CLR types (Int64, Boolean, String, DateTime, Decimal, Double, Int32,
        /// Single, Int16, Byte) appear in either the schema or the data; columns of any other type
        /// are left out of both.
        /// </summary>
        public string TableToXml(DataTable DtTable)
        {
            StringBuilder s = new StringBuilder();
            XmlWriterSettings sett = new XmlWriterSettings();
            sett.Indent = true;
            sett.OmitXmlDeclaration = true;
            using (XmlWriter xw = XmlWriter.Create(s, sett))
            {
                // Declares the s, dt, rs and z prefixes on the root element. Every later element
                // and attribute passes a null namespace and relies on these in-scope bindings to
                // resolve its prefix.
                xw.WriteStartElement("xml");
                xw.WriteAttributeString("xmlns", "s", null, "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
                xw.WriteAttributeString("xmlns", "dt", null, "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882");
                xw.WriteAttributeString("xmlns", "rs", null, "urn:schemas-microsoft-com:rowset");
                xw.WriteAttributeString("xmlns", "z", null, "#RowsetSchema");
                //定义Xml开始

                xw.WriteStartElement("s", "Schema", null);//定义 Schema开始 
                xw.WriteAttributeString("id", "RowsetSchema");
                xw.WriteStartElement("s", "ElementType", null);
                xw.WriteAttributeString("name", "row");
                xw.WriteAttributeString("content", "eltOnly");
                xw.WriteAttributeString("rs", "updatable", null, "true");
                // Each supported column becomes an s:AttributeType carrying its name, base table
                // and column, and nullability flags, with a nested s:datatype giving the rowset
                // type and byte length.
                foreach (DataColumn dc in DtTable.Columns)
                {
                    if (dc.DataType.Name == "Int64" ||
                    dc.DataType.Name == "Boolean" ||
                    dc.DataType.Name == "String" ||
                    dc.DataType.Name == "DateTime" ||
                    dc.DataType.Name == "Decimal" ||
                    dc.DataType.Name == "Double" ||
                    dc.DataType.Name == "Int32" ||
                    dc.DataType.Name == "Single" ||
                    dc.DataType.Name == "Int16" ||
                    dc.DataType.Name == "Byte"
                        )
                    {
                        xw.WriteStartElement("s", "AttributeType", null);
                        xw.WriteAttributeString("name", dc.ColumnName);
                        // rs:number is the column's one-based ordinal in the whole table, so when
                        // the second column has an unsupported type, the third column is still
                        // numbered 3.
                        xw.WriteAttributeString("rs", "number", null, (dc.Ordinal + 1).ToString());
                        xw.WriteAttributeString("rs", "nullable", null, "true");
                        xw.WriteAttributeString("rs", "maydefer", null, "true");
                        xw.WriteAttributeString("rs", "writeunknown", null, "true");
                        // Uses DtTable.TableName, which is empty for a table created without a
                        // name.
                        xw.WriteAttributeString("rs", "basetable", null, DtTable.TableName);
                        xw.WriteAttributeString("rs", "basecolumn", null, dc.ColumnName);
                        //生成列信息
                        if (dc.DataType.Name == "Int64")
                        {
                            xw.WriteStartElement("s", "datatype", null);
                            xw.WriteAttributeString("dt", "type", null, "i8");
                            xw.WriteAttributeString("dt", "maxLength", null, "8");
                            xw.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Boolean")
                        {
                            xw.WriteStartElement("s", "datatype", null);
                            xw.WriteAttributeString("dt", "type", null, "boolean");
                            xw.WriteAttributeString("dt", "maxLength", null, "2");
                            xw.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "String")
                        {
                            xw.WriteStartElement("s", "datatype", null);
                            xw.WriteAttributeString("dt", "type", null, "string");
                            // String length comes from DataColumn.MaxLength, which is -1 unless
                            // the column sets a limit.
                            xw.WriteAttributeString("dt", "maxLength", null, dc.MaxLength.ToString());
                            xw.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "DateTime")
                        {
                            xw.WriteStartElement("s", "datatype", null);
                            xw.WriteAttributeString("dt", "type", null, "dateTime");
                            xw.WriteAttributeString("dt", "maxLength", null, "16");
                            xw.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Decimal")
                        {
                            xw.WriteStartElement("s", "datatype", null);
                            xw.WriteAttributeString("dt", "type", null, "number");
                            xw.WriteAttributeString("dt", "maxLength", null, "19");
                            xw.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Double")
                        {
                            xw.WriteStartElement("s", "datatype", null);
                            xw.WriteAttributeString("dt", "type", null, "float");
                            xw.WriteAttributeString("dt", "maxLength", null, "8");
                            xw.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Int32")
                        {
                            xw.WriteStartElement("s", "datatype", null);
                            xw.WriteAttributeString("dt", "type", null, "int");
                            xw.WriteAttributeString("dt", "maxLength", null, "4");
                            xw.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Single")
                        {
                            xw.WriteStartElement("s", "datatype", null);
                            xw.WriteAttributeString("dt", "type", null, "r4");
                            xw.WriteAttributeString("dt", "maxLength", null, "4");
                            xw.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Int16")
                        {
                            xw.WriteStartElement("s", "datatype", null);
                            xw.WriteAttributeString("dt", "type", null, "i2");
                            xw.WriteAttributeString("dt", "maxLength", null, "2");
                            xw.WriteEndElement();
                        }
                        else if (dc.DataType.Name == "Byte")
                        {
                            xw.WriteStartElement("s", "datatype", null);
                            xw.WriteAttributeString("dt", "type", null, "ui1");
                            xw.WriteAttributeString("dt", "maxLength", null, "1");
                            xw.WriteEndElement();
                        }
                        // Closes the s:AttributeType; each nested s:datatype was already closed
                        // right after its attributes.
                        xw.WriteEndElement();
                    }
                }
                // These two calls end s:ElementType and then s:Schema, in that order, before the
                // data section starts.
                xw.WriteEndElement();
                xw.WriteEndElement();//定义 Schema结束

                //填充数据
                xw.WriteStartElement("rs", "data", null);
                // Each row becomes one z:row whose attributes are the row's non-null values in
                // supported columns; a null value produces no attribute at all rather than an
                // empty one.
                foreach (DataRow r in DtTable.Rows)
                {
                    xw.WriteStartElement("z", "row", null);
                    foreach (DataColumn dc in DtTable.Columns)
                    {
                        if (!r.IsNull(dc))
                        {
                            if (dc.DataType.Name == "Int64" ||
                                dc.DataType.Name == "Boolean" ||
                                dc.DataType.Name == "String" ||
                                dc.DataType.Name == "DateTime" ||
                                dc.DataType.Name == "Decimal" ||
                                dc.DataType.Name == "Double" ||
                                dc.DataType.Name == "Int32" ||
                                dc.DataType.Name == "Single" ||
                                dc.DataType.Name == "Int16" ||
                                dc.DataType.Name == "Byte"
                                )
                            {
                                // Values other than DateTime are written with ToString(), which
                                // for Decimal, Double and Single follows the current culture, so
                                // the decimal separator can be a comma.
                                if (dc.DataType.Name == "DateTime")
                                {
                                    DateTime Tm = Convert.ToDateTime(r[dc]);
                                    // Writes the date, a literal T, then the time, such as
                                    // 14:05:09; fractions of a second and any time zone are
                                    // dropped.
                                    String FDate = Tm.ToString("yyyy-MM-dd") + "T" + Tm.ToString("HH:mm:ss");
                                    xw.WriteAttributeString(dc.ColumnName, FDate);
                                }
                                else xw.WriteAttributeString(dc.ColumnName, r[dc].ToString());
                            }
                        }
                    }
                    xw.WriteEndElement();
                }
                // Closes rs:data and then the root xml element.
                xw.WriteEndElement();
                xw.WriteEndElement();
                //定义Xml结束
            }
            // The StringBuilder holds the complete text only after the using block disposes the
            // writer, which flushes what it has buffered.
            return s.ToString();
        }


        /// <summary>
        /// 文件转为字符串(用于存储打印文件中的照片等信息)
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public string FileToString(string FileName)
        {
            //Byte[] RPBuffer 中为BinarStream数据，即为File
            string[] Hx = new string[256];
            // Lookup table of two-character uppercase hex for every byte value: 10 gives "0A" and
            // 255 gives "FF". The i == 0 case gives the same "00" that the i < 16 branch would.
            for (int i = 0; i < 256; i++)
            {
                if (i == 0) Hx[i] = "00";
                else if (i < 16) Hx[i] = "0" + Convert.ToString(i, 16).ToUpper();
                else Hx[i] = Convert.ToString(i, 16).ToUpper();
            }
            // A missing file returns an empty string, the same result as an existing empty file.
            if (!File.Exists( HttpContext.Current.Server.MapPath(FileName)))
            {
                return "";
            }
            // The whole file is read into memory, and the returned text has two characters per
            // byte.
            Byte[] RPBuffer = File.ReadAllBytes(HttpContext.Current.Server.MapPath(FileName));

            StringBuilder buffer = new StringBuilder();
            for (int i = 0; i < RPBuffer.Length; i++)
            {
                buffer.Append(Hx[RPBuffer[i]]);
            }
            RPBuffer = null;
            return buffer.ToString();

        }
        /// <summary>
        /// 二进制字节转换
        /// </summary>
        /// <param name="bytContent"></param>
        /// <returns></returns>
        public string ByteToString(Byte[] bytContent)
        {
            // Same table and encoding as FileToString, for content already in memory; a null array
            // throws when its Length is read.
            string[] Hx = new string[256];
            for (int i = 0; i < 256; i++)
            {
                if (i == 0) Hx[i] = "00";
                else if (i < 16) Hx[i] = "0" + Convert.ToString(i, 16).ToUpper();
                else Hx[i] = Convert.ToString(i, 16).ToUpper();
            }
            StringBuilder buffer = new StringBuilder();
            for (int i = 0; i < bytContent.Length; i++)
            {
                buffer.Append(Hx[bytContent[i]]);
            }
            bytContent = null;
            return buffer.ToString();

        }
        /// <summary>
        /// 读取字符串
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public string ReadFileString(string FileName)
        {
            // Returns the file's text decoded by ReadAllText's default UTF-8 detection; unlike
            // FileToString, a missing file throws.
            return File.ReadAllText(HttpContext.Current.Server.MapPath(FileName));

        }

        /// <summary>
        /// 打印表格中的照片转换成 Print VML 格式(照片存储方式为路径)
        /// </summary>
        /// <param name="DtTable"></param>
        /// <param name="PictureFieldName"></param>
        /// <returns></returns>
        public string TablePictureToStr(DataTable DtTable, string PictureFieldName)
        {
            // Appends one SavePictureFile call per row whose picture field is non-empty after
            // trimming and whose file exists; rows failing either test add nothing.
            string str = "";
            foreach (DataRow r in DtTable.Rows)
            {
                string strIm = r[PictureFieldName].ToString().Trim();
                if (strIm == "") continue;

                string strFileName = ".\\Image\\" + strIm;
              
                // FileToString would return an empty string for a missing file; this test keeps
                // such rows from adding a call with no data.
                if (File.Exists( HttpContext.Current.Server.MapPath(strFileName))) //判断图片路径是否存在
                {
                    String strF = FileToString(strFileName);
                    // The name is escaped for a single-quoted JavaScript literal. The hex text
                    // needs no escaping because it contains only 0–9 and A–F.
                    str = str + "_objPrint.SavePictureFile('" + HttpUtility.JavaScriptStringEncode(strIm) + "' , '" + strF + "' );";
                }
            }
            return str;
            
            
        }
        /// <summary>
        /// 打印表格中的照片转换成 Print VML 格式(数据库中存储的信息)
        /// </summary>
        /// <param name="DtTable"></param>
        /// <param name="PictureFieldName"></param>
        /// <returns></returns>
        public string TablePictureToStr(DataTable DtTable, string PictureFieldName, string strFieldIDName)
        {
            string str = "";
            foreach (DataRow r in DtTable.Rows)
            {
                // DBNull or any value that isn't a byte array becomes null through the as cast,
                // and that row is skipped. The ID column, converted to text, serves as the picture
                // name.
                Byte[] bytContent = r[PictureFieldName] as Byte[];
                string strFileID = r[strFieldIDName].ToString();
                if (bytContent == null) continue;
                String strF = ByteToString(bytContent);
                str = str + "_objPrint.SavePictureFile('" + HttpUtility.JavaScriptStringEncode(strFileID) + "' , '" + strF + "' );";
            }
            return str;
        }

    }
}
