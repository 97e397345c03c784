/*
 * Generic envelope for an API response: a status code and message, paging counts (total, page
 * index, page size) and a payload of type T, all settable.
 */
using System.Web;
using System.Web.UI;
using System.Xml.Serialization;

namespace CALMENO.Utility
{
    public class ApiResult<T>
    {
        public ApiResult()
        {

        }
        public int code { set; get; }
        public string message { set; get; }

        public int totalcount { set; get; }
        public int pageindex { set; get; }
        public int pagesize { set; get; }
        public T data { set; get; }
    }

}
