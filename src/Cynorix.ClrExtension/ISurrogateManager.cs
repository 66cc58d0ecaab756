/*
 * Extends IGenericInvocation with configuration, several loaders that each return an
 * ObjectReference for the loaded object, creation and closing of a client window keyed by a UI
 * function reference with the window handle returned as an IntPtr, and a culture change.
 */
using System;
using System.Globalization;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement;

namespace Cynorix.ClrExtension.Common.ObjectManagement.Interfaces
{
    internal interface ISurrogateManager : IGenericInvocation, IDisposable
    {
        void Initialize(SurrogateConfiguration surrogateConfiguration);

        ObjectReference LoadDtm(DtmObjectLoadingInfo objectLoadingInfo);

        ObjectReference LoadDtmUi(DtmObjectLoadingInfo objectLoadingInfo);

        ObjectReference LoadDtmInfoBuilder(DtmObjectLoadingInfo objectLoadingInfo);

        ObjectReference LoadStaticFunction(DtmObjectLoadingInfo objectLoadingInfo);

        IntPtr CreateClientWindow(ObjectReference dtmUiFunctionRef);

        void CloseClientWindow(ObjectReference dtmUiFunctionRef);

        void ChangeCulture(CultureInfo culture);
    }
}
