/*
 * The P/Invoke declaration of SetProcessDpiAwareness, which returns its HRESULT as an int.
 */
using System.Runtime.InteropServices;

namespace OEMFDTContainer.Runtime.Utilities.Native
{
    internal static class Shcore
    {
        [DllImport("shcore.dll")]
        public static extern int SetProcessDpiAwareness(ProcessDpiAwareness value);
    }
}
