/*
 * The contract for creating each kind of DTM object from a DtmObjectLoadingInfo.
 * AppDomainExtensionManager calls Initialize(true) before it loads a UI function.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;

namespace Cynorix.InteractionManagement
{
    internal interface IInteractionManager
    {
        void Initialize(bool isSurrogateProcess);

        IDtm LoadDtm(DtmObjectLoadingInfo objectLoadingInfo);

        IDtmInfoBuilder LoadDtmInfoBuilder(DtmObjectLoadingInfo objectLoadingInfo);

        IStaticFunction LoadStaticFunction(DtmObjectLoadingInfo objectLoadingInfo);

        IDtmUiFunction LoadDtmUiFunction(DtmObjectLoadingInfo objectLoadingInfo);
    }
}
