/*
 * Converts between managed strings and zero-terminated UTF-8 buffers in unmanaged memory, for
 * passing text across native interop.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace RC2
{
    public static class StringUtils
    {
        /// <summary>
        /// Allocates the UTF-8 bytes plus one zero terminator with AllocHGlobal, so "é" takes 3
        /// bytes. The caller owns the pointer and must release it with Marshal.FreeHGlobal.
        /// </summary>
        public static IntPtr AllocNativeUtf8FromString(string managedString)
        {
            int len = Encoding.UTF8.GetByteCount(managedString);
            byte[] buffer = new byte[len + 1];
            int bytesGot = Encoding.UTF8.GetBytes(managedString, 0, managedString.Length, buffer, 0);
            if (bytesGot != len)
            {
                UnityEngine.Debug.LogError(string.Format("StringUtils.AllocNativeUtf8FromString : UTF8.GetBytes returned {0}, but expected {1}", bytesGot, len));
            }
            buffer[buffer.Length - 1] = 0;
            IntPtr nativeUtf8 = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, nativeUtf8, buffer.Length);
            return nativeUtf8;
        }

        public static string GetStringFromNativeUtf8(IntPtr nativeUtf8)
        {
            // Counts bytes up to the first zero, so the pointer must reference a zero-terminated
            // buffer; a zero in the first byte returns an empty string.
            int len = 0;
            while (Marshal.ReadByte(nativeUtf8, len) != 0) ++len;
            if (len == 0)
                return string.Empty;
            byte[] buffer = new byte[len];
            Marshal.Copy(nativeUtf8, buffer, 0, buffer.Length);
            return Encoding.UTF8.GetString(buffer);
        }
    }
}
