using System;

namespace OEMFDTContainer.Runtime.Callbacks
{
    /// <summary>
    /// Handles <see cref="IUiStatusFacade.ModifiedInDeviceChanged"/>.
    /// </summary>
    internal delegate void ModifiedInDeviceChangedEventHandler(object sender, EventArgs e);
}
