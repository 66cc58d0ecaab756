using System.Drawing;

namespace Cynorix.ClrExtension.Common.ObjectManagement
{
    /// <summary>
    /// A WinForms control or WPF element of a DTM UI, offered to the other side.
    /// </summary>
    internal interface IUiControl
    {
        /// <summary>
        /// Requested remotely under the method name "#GetControlSize"; the table measures the
        /// control directly.
        /// </summary>
        Size GetControlSize();
    }
}
