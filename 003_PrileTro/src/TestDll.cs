using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace PrileTro
{
    public class TestDll
    {
        [DllImport("kernel32")]
        public static extern int LoadLibrary(string lpLibFileName);// Return: 0 If unsuccessful
        [DllImport("kernel32")]
        public static extern bool FreeLibrary(int hLibModule);

        /// <summary>
        /// Loads the library only to test it and frees the handle at once, so the check leaves
        /// nothing loaded.
        /// </summary>
        public bool IsDllRegistered(string DllName)
        {
            int lib = LoadLibrary(DllName);
            if (lib > 0)
                FreeLibrary(lib);


            if (lib > 0)
                return true;
            return false;
        }

    }
}
