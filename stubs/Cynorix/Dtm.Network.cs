// Stand-in for the FDT standard's interface assembly.
using System;

namespace Cynorix.Dtm.Network
{
    public interface INetworkData
    {
        event AddressInfoChangedEventHandler AddressInfoChanged;

        event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged;

        CynorixList<BusCategory> ActiveProtocols { get; set; }

        AddressInfo GetAddressInfo(Guid protocolId);

        void SetAddressInfo(AddressInfo deviceAddresses);

        NetworkDataInfo GetNetworkDataInfo(Guid protocolId);

        void SetNetworkData(NetworkData networkData);
    }

    public interface IPorts
    {
        IAsyncResult BeginGetPortInfo(AsyncCallback callback, object asyncState);

        PortInfo EndGetPortInfo(IAsyncResult asyncResult);
    }

    public delegate void AddressInfoChangedEventHandler();

    public delegate void NetworkDataInfoChangedEventHandler();

    /// <summary>
    /// AddressInfo holds no fields in this stub, so GetAddressInfo and SetAddressInfo move no
    /// address data, unlike the standard's class.
    /// </summary>
    [Serializable]
    public class AddressInfo
    {
    }

    [Serializable]
    public class NetworkDataInfo
    {
    }

    [Serializable]
    public class NetworkData
    {
    }

    [Serializable]
    public class PortInfo
    {
    }
}
