/*
 * Checks Tools' XML-to-DataSet reader and JSON-to-object filler, and the GZip helper's round trip.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CALMENO.Utility;
using LORVORIX.AspNetCore.Utility;
using Xunit;

namespace CALMENO.Utility.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void GetDataSetFromXML_reads_tables_and_gives_an_empty_set_for_no_text()
        {
            DataSet ds = new Tools().GetDataSetFromXML("<NewDataSet><Table><A>1</A></Table><Table><A>2</A></Table></NewDataSet>");
            Assert.Equal("2", ds.Tables["Table"].Rows[1]["A"]);
            // Null text gives an empty DataSet, while malformed XML is expected to throw.
            Assert.Empty(new Tools().GetDataSetFromXML(null).Tables);
            Assert.ThrowsAny<Exception>(() => new Tools().GetDataSetFromXML("<NewDataSet>"));
        }

        [Fact]
        public void GetJosnObject_fills_an_ApiResult()
        {
            // The JSON fills the ApiResult that is passed in, including a generic List data field.
            var result = (ApiResult<List<string>>)new Tools().GetJosnObject("list", "{\"code\":200,\"message\":\"成功\",\"totalcount\":2,\"data\":[\"甲\",\"乙\"]}", new ApiResult<List<string>>());
            Assert.Equal(200, result.code);
            Assert.Equal("成功", result.message);
            Assert.Equal(2, result.totalcount);
            Assert.Equal(new List<string> { "甲", "乙" }, result.data);
            // Null JSON gives null instead of the passed object.
            Assert.Null(new Tools().GetJosnObject("list", null, new ApiResult<int>()));
        }

        [Fact]
        public void GZip_decompresses_what_it_compresses()
        {
            string strText = "压缩的文本 " + new string('a', 500);
            string strZip = GZip.Compress(strText);
            // Repetitive text must come out shorter once compressed and encoded.
            Assert.True(strZip.Length < strText.Length);
            Assert.Equal(strText, GZip.Decompress(strZip));
        }
    }
}
