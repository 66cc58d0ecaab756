using System;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Interop;

namespace OEMFDTContainer.Runtime.Utilities.DtmUiHosting
{
    /// <summary>
    /// Hosts the control of a DTM UI function in a window whose handle the host process can parent.
    /// </summary>
    internal sealed class WpfHost : IDisposable
    {
        private const int WsChild = 0x40000000;
        private const int WsVisible = 0x10000000;
        private const int WsClipChildren = 0x02000000;

        // A child window needs a parent when it is created: it stays message-only until the host parents it.
        private static readonly IntPtr HwndMessage = new IntPtr(-3);

        private readonly HwndSource _hwndSource;

        private WpfHost(HwndSource hwndSource)
        {
            _hwndSource = hwndSource;
        }

        public IntPtr HwndSourceHandle
        {
            get { return _hwndSource.Handle; }
        }

        /// <summary>
        /// Wraps a WPF element, or a Windows Forms control, in a new child window.
        /// </summary>
        public static WpfHost WrapDtmUiControl(object control, string name)
        {
            var element = control as UIElement ?? new WindowsFormsHost { Child = (System.Windows.Forms.Control)control };
            var parameters = new HwndSourceParameters(name)
            {
                ParentWindow = HwndMessage,
                WindowStyle = WsChild | WsVisible | WsClipChildren
            };

            return new WpfHost(new HwndSource(parameters) { RootVisual = element });
        }

        public void Dispose()
        {
            _hwndSource.Dispose();
        }
    }
}
