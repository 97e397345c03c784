/*
 * Gives the running application domain's base directory with a trailing separator, so a file name
 * can be appended directly: a base of /app becomes /app/, and /app/ is returned unchanged.
 */
using System;
using System.IO;

namespace CALMENO.Utility
{
    /// <summary>
    /// 公共信息
    /// </summary>
    public class Common
    {
        /// <summary>
        /// 程序或站点的运行目录，以路径分隔符结尾
        /// </summary>
        public string ProjectPath
        {
            get
            {
                string strPath = AppDomain.CurrentDomain.BaseDirectory;
                // 测试宿主等自建的应用程序域给出的目录可能不带结尾的分隔符
                if (!strPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !strPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                    strPath += Path.DirectorySeparatorChar;
                return strPath;
            }
        }
    }
}
