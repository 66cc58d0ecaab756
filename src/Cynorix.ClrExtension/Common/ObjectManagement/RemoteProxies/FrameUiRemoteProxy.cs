/*
 * Forwards frame UI calls to a remote object. The ShowMessageBox overloads and ShowProgress run
 * synchronously, while opening, closing and modally opening a DTM UI use Begin/End pairs. Each
 * call names its remote member and gives the result type first, then the argument types, as the
 * helper's type arguments. Each Begin returns the IAsyncResult that the matching End takes; no
 * cancel call is offered here.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class FrameUiRemoteProxy : RemoteProxyBase, Cynorix.Frame.Ui.IFrameUi
	{
		public FrameUiRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : 
			base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		/// <summary>
		/// All five overloads share the member name ShowMessageBox and differ only in which
		/// arguments are sent, from the text alone up to text, caption, buttons, icon and default
		/// result.
		/// </summary>
		System.Windows.MessageBoxResult  Cynorix.Frame.Ui.IFrameUi.ShowMessageBox(string messageBoxText)
		{
			return this.InvokeSynchroneousMethod<System.Windows.MessageBoxResult, string>("ShowMessageBox", messageBoxText);
		}

		System.Windows.MessageBoxResult  Cynorix.Frame.Ui.IFrameUi.ShowMessageBox(string messageBoxText, string caption)
		{
			return this.InvokeSynchroneousMethod<System.Windows.MessageBoxResult, string, string>("ShowMessageBox", messageBoxText, caption);
		}

		System.Windows.MessageBoxResult  Cynorix.Frame.Ui.IFrameUi.ShowMessageBox(string messageBoxText, string caption, System.Windows.MessageBoxButton button)
		{
			return this.InvokeSynchroneousMethod<System.Windows.MessageBoxResult, string, string, System.Windows.MessageBoxButton>("ShowMessageBox", messageBoxText, caption, button);
		}

		System.Windows.MessageBoxResult  Cynorix.Frame.Ui.IFrameUi.ShowMessageBox(string messageBoxText, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon)
		{
			return this.InvokeSynchroneousMethod<System.Windows.MessageBoxResult, string, string, System.Windows.MessageBoxButton, System.Windows.MessageBoxImage>("ShowMessageBox", messageBoxText, caption, button, icon);
		}

		System.Windows.MessageBoxResult  Cynorix.Frame.Ui.IFrameUi.ShowMessageBox(string messageBoxText, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon, System.Windows.MessageBoxResult defaultResult)
		{
			return this.InvokeSynchroneousMethod<System.Windows.MessageBoxResult, string, string, System.Windows.MessageBoxButton, System.Windows.MessageBoxImage, System.Windows.MessageBoxResult>("ShowMessageBox", messageBoxText, caption, button, icon, defaultResult);
		}

		/// <summary>
		/// The cancel callback is a delegate passed as an ordinary argument to the remote call, and
		/// the result is returned as an IProgressUi.
		/// </summary>
		Cynorix.Frame.Ui.IProgressUi  Cynorix.Frame.Ui.IFrameUi.ShowProgress(string message, Cynorix.Frame.Ui.CancelEventHandler cancelCallback)
		{
			return this.InvokeSynchroneousMethod<Cynorix.Frame.Ui.IProgressUi, string, Cynorix.Frame.Ui.CancelEventHandler>("ShowProgress", message, cancelCallback);
		}

		/// <summary>
		/// Only the UiFunction argument is typed; no progress callback is passed.
		/// </summary>
		IAsyncResult  Cynorix.Frame.Ui.IFrameUi.BeginOpenDtmUi(Cynorix.Dtm.Functions.UiFunction function, AsyncCallback callback, object asyncState)
		{
			return this.InvokeBeginAsyncMethod<Cynorix.Dtm.Functions.UiFunction>("BeginOpenDtmUi", function, callback, asyncState);
		}

		/// <summary>
		/// Void End calls use InvokeEndAsyncMethodVoid, which takes no result type.
		/// </summary>
		void  Cynorix.Frame.Ui.IFrameUi.EndOpenDtmUi(IAsyncResult asyncResult)
		{
			this.InvokeEndAsyncMethodVoid("EndOpenDtmUi", asyncResult);
		}

		IAsyncResult  Cynorix.Frame.Ui.IFrameUi.BeginCloseDtmUi(Cynorix.InvokeId invokeId, AsyncCallback callback, object asyncState)
		{
			return this.InvokeBeginAsyncMethod<Cynorix.InvokeId>("BeginCloseDtmUi", invokeId, callback, asyncState);
		}

		void  Cynorix.Frame.Ui.IFrameUi.EndCloseDtmUi(IAsyncResult asyncResult)
		{
			this.InvokeEndAsyncMethodVoid("EndCloseDtmUi", asyncResult);
		}

		/// <summary>
		/// Same argument shape as BeginOpenDtmUi, but the paired EndOpenDtmUiModal returns a
		/// FunctionResult.
		/// </summary>
		IAsyncResult  Cynorix.Frame.Ui.IFrameUi.BeginOpenDtmUiModal(Cynorix.Dtm.Functions.UiFunction function, AsyncCallback callback, object asyncState)
		{
			return this.InvokeBeginAsyncMethod<Cynorix.Dtm.Functions.UiFunction>("BeginOpenDtmUiModal", function, callback, asyncState);
		}

		Cynorix.Dtm.Functions.FunctionResult  Cynorix.Frame.Ui.IFrameUi.EndOpenDtmUiModal(IAsyncResult asyncResult)
		{
			return this.InvokeEndAsyncMethod<Cynorix.Dtm.Functions.FunctionResult>("EndOpenDtmUiModal", asyncResult);
		}

	}
}
