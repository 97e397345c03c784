/*
 * Compresses a string to Base64 text and back. Compress encodes the string as UTF-8, GZips it, and
 * Base64-encodes the result; Decompress reverses those steps. Valid input to Decompress is
 * therefore Compress output or other Base64-encoded GZip data holding UTF-8 text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace LORVORIX.AspNetCore.Utility
{
    /// <summary>
    /// GZip工具类
    /// 用于字符串压缩
    /// </summary>
    public class GZip 
    {
        /// <summary>
        /// 压缩
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Compress(string str)
        {
            byte[] src = Encoding.UTF8.GetBytes(str);
            using (MemoryStream msobj = new MemoryStream())
            {
                GZipStream stream = new GZipStream(msobj, CompressionMode.Compress);
                stream.Write(src, 0, src.Length);
                // Closing the GZipStream writes the final compressed block and the GZip footer
                // into msobj, so ToArray must come after it; MemoryStream.ToArray still works on a
                // closed stream.
                stream.Close();
                return Convert.ToBase64String(msobj.ToArray());
            }
        }
        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Decompress(string str)
        {
            // Text that isn't valid Base64 throws FormatException here; bytes that aren't GZip
            // data throw when the stream is read.
            byte[] src = Convert.FromBase64String(str);
            using (MemoryStream ms = new MemoryStream())
            {
                using (MemoryStream msobj = new MemoryStream(src))
                {
                    GZipStream stream = new GZipStream(msobj, CompressionMode.Decompress);
                    // CopyTo reads to the end of the GZip data, so ms holds the whole decompressed
                    // output before it is decoded as UTF-8.
                    stream.CopyTo(ms);
                    stream.Close();
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
        }
    }
}
