// Stand-in for the FDT standard's interface assembly.
using System;
using Cynorix.Dtm.DataAccess;

namespace Cynorix.Dtm.AccessControl
{
    public interface ICustomConfiguration
    {
        IAsyncResult BeginGetAllDataInfo(AsyncCallback callback, object asyncState);

        DataInfo EndGetAllDataInfo(IAsyncResult asyncResult);

        IAsyncResult BeginEnableParameters(CynorixList<IdReference> accessibleDataItemIds, AsyncCallback callback, object asyncState);

        void EndEnableParameters(IAsyncResult asyncResult);
    }

    public interface IInstanceCustomConfiguration : ICustomConfiguration
    {
    }

    public interface IDeviceCustomConfiguration
    {
    }
}
