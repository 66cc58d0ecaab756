/*
 * The P/Invoke declaration of SetProcessDPIAware, with its Win32 BOOL result marshalled to bool.
 */
using System.Runtime.InteropServices;

namespace OEMFDTContainer.Runtime.Utilities.Native
{
    internal static class User32
    {
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetProcessDPIAware();
    }
}
