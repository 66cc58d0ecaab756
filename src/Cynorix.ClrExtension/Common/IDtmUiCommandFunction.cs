using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;

namespace Cynorix.ClrExtension.Common
{
    /// <summary>
    /// A DTM UI function that is also a command function.
    /// </summary>
    internal interface IDtmUiCommandFunction : IDtmUiFunction, ICommandFunction
    {
    }
}
