/*
 * Contract for the table of shared objects. Local objects are registered to obtain an
 * ObjectReference, references are resolved or added as remote objects, and arguments are wrapped
 * into ParameterCarriers. ConsoleWindow polls GetAllObjects on each timer tick.
 */
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement.Interfaces
{
    internal interface IManagedObjectTable
    {
        IGenericInvocation LocalInvocation { get; }

        ObjectReference AddLocalObject<TInterface>(TInterface localObject);

        TInterface GetObject<TInterface>(ObjectReference objectReference);

        void ForceRemoveRemoteObject(ObjectReference reference);

        void KeepAlive(object o);

        void AllowCollection(object o);

        object GetOrAddRemoteObject(ObjectReference reference);

        ParameterCarrier WrapArgument<TArgumentType>(TArgumentType argument);

        void AddAsyncCall(ObjectManagement.RemoteProxies.AsyncResultRemoteProxy asyncResult);

        System.Collections.ObjectModel.ReadOnlyCollection<ManagedObject> GetAllObjects();
    }
}
