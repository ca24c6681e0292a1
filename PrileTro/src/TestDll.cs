/*
 * Checks whether a native library can be loaded by name through kernel32, loading it and releasing
 * it straight away.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace PrileTro
{
    public class TestDll
    {
        [DllImport("kernel32")]
        public static extern IntPtr LoadLibrary(string lpLibFileName);// Return: 0 If unsuccessful
        [DllImport("kernel32")]
        public static extern bool FreeLibrary(IntPtr hLibModule);

        /// <summary>
        /// Only the handle from LoadLibrary decides the result: a zero handle, for a missing or
        /// unloadable library, gives false.
        /// </summary>
        public bool IsDllRegistered(string DllName)
        {
            IntPtr lib = LoadLibrary(DllName);
            if (lib != IntPtr.Zero)
                FreeLibrary(lib);


            if (lib != IntPtr.Zero)
                return true;
            return false;
        }

    }
}
