/*
 * Exposes a DTM's status to its user interfaces as read-only properties plus change events, where
 * each event is named after the property whose value it reports. Device status can also be read
 * asynchronously in the Begin/End pattern.
 */
using System;
using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.DataAccess;
using Cynorix.Dtm.Ui;

namespace OEMFDTContainer.Runtime.Callbacks
{
    /// <summary>
    /// The container's status facade of a DTM, for its user interfaces.
    /// </summary>
    internal interface IUiStatusFacade
    {
        event OnlineStateChangedEventHandler OnlineStateChanged;

        event CommunicationInProgressChangedEventHandler CommunicationInProgressChanged;

        event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged;

        event ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged;

        event DataSourceChangedHandler DataSourceChanged;

        event ParametersSummaryStateChangedHandler ParametersSummaryStateChanged;

        event ServiceModeActiveChangedHandler ServiceModeActiveChanged;

        event DeviceStatusChangedEventHandler DeviceStatusChanged;

        bool IsCommunicationAllowed { get; }

        OnlineState OnlineState { get; }

        bool CommunicationInProgress { get; }

        DataSource DataSource { get; }

        ModificationInDtm ModifiedInDtm { get; }

        /// <summary>
        /// Unlike the other states, this value is nullable, so readers must handle it having no
        /// value.
        /// </summary>
        ModificationInDevice? ModifiedInDevice { get; }

        ParametersSummaryState ParameterSummaryState { get; }

        bool ServiceModeIsActive { get; }

        string ServiceModeDescriptor { get; }

        bool SupportsOnlineOperation { get; }

        /// <summary>
        /// Holds the last known status; the Begin/End pair below reads it from the device.
        /// </summary>
        DeviceStatus CachedDeviceStatus { get; }

        IAsyncResult BeginReadDeviceStatus(ProgressCallback progress, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Pass the IAsyncResult returned by BeginReadDeviceStatus to get the status that was read.
        /// </summary>
        DeviceStatus EndReadDeviceStatus(IAsyncResult asyncResult);
    }
}
