// Stand-in for the FDT standard's interface assembly.
using System;
using System.Windows;
using Cynorix.Dtm.Functions;

namespace Cynorix.Frame.Ui
{
    public interface IFrameUi
    {
        MessageBoxResult ShowMessageBox(string messageBoxText);

        MessageBoxResult ShowMessageBox(string messageBoxText, string caption);

        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button);

        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);

        IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback);

        IAsyncResult BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState);

        void EndOpenDtmUi(IAsyncResult asyncResult);

        IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState);

        void EndCloseDtmUi(IAsyncResult asyncResult);

        IAsyncResult BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState);

        FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult);
    }

    public interface IProgressUi
    {
        void UpdateProgress(ProgressInfo progressInfo);
    }

    public delegate bool CancelEventHandler();
}
