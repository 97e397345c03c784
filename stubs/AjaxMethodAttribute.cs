// 替身：Ajax.NET 的 AjaxMethod 特性与会话枚举，没有可用的包，仅供编译和运行本库。
// 它不注册任何 Ajax 处理程序，方法仍作普通方法调用。
using System;

namespace Ajax
{
    public enum HttpSessionStateRequirement
    {
        Read
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxMethodAttribute : Attribute
    {
        /// <summary>
        /// The requirement is discarded here, unlike Ajax.NET, which keeps it.
        /// </summary>
        public AjaxMethodAttribute(HttpSessionStateRequirement requirement)
        {
        }
    }
}
