/*
 * Checks that Print turns a table into an ADO rowset XML and byte data into hex for the print
 * script.
 */
using System;
using System.Data;
using CALMENO.Utility;
using Xunit;

namespace CALMENO.Utility.Tests
{
    public class PrintTests
    {
        [Fact]
        public void TableToXml_gives_an_ADO_rowset()
        {
            DataTable dt = new DataTable("Goods");
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("Day", typeof(DateTime));
            dt.Columns.Add("Pic", typeof(byte[]));
            dt.Rows.Add(7, new DateTime(2026, 3, 4, 5, 6, 7), new byte[] { 1 });
            dt.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value);

            string strXml = new Print().TableToXml(dt);

            Assert.Contains("<s:AttributeType name=\"ID\" rs:number=\"1\"", strXml);
            Assert.Contains("dt:type=\"int\"", strXml);
            Assert.Contains("dt:type=\"dateTime\"", strXml);
            // The byte[] column is left out of both the schema and the rows.
            Assert.DoesNotContain("name=\"Pic\"", strXml);
            // DateTime values are written in ISO form without an offset.
            Assert.Contains("<z:row ID=\"7\" Day=\"2026-03-04T05:06:07\" />", strXml);
            // A row that is null in every column gives an empty z:row.
            Assert.Contains("<z:row />", strXml);
        }

        [Fact]
        public void Byte_columns_become_hex_for_the_print_script()
        {
            Assert.Equal("000AFF", new Print().ByteToString(new byte[] { 0x00, 0x0A, 0xFF }));

            DataTable dt = new DataTable();
            dt.Columns.Add("ID");
            dt.Columns.Add("Pic", typeof(byte[]));
            dt.Rows.Add("p'1", new byte[] { 0x01, 0xAB });
            dt.Rows.Add("p2", DBNull.Value);
            // With an ID column given, the file name comes from that column. The DBNull picture
            // row adds nothing.
            Assert.Equal("_objPrint.SavePictureFile('p\\u00271' , '01AB' );", new Print().TablePictureToStr(dt, "Pic", "ID"));
        }
    }
}
