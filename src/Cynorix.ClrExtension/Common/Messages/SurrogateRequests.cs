/*
 * Serializable messages exchanged with the surrogate: initializing it with configuration, loading
 * a DTM, an info builder, a static function or a UI function, opening and closing a UI function's
 * client window, and changing the culture. Each load response returns an ObjectReference to the
 * object created on the surrogate side, together with a resolved root path.
 */
using System;

namespace Cynorix.ClrExtension.Common.Messages
{
    [Serializable]
    internal class SurrogateConfiguration
    {
        /// <summary>
        /// Both configurations travel as strings, left for the receiver to parse.
        /// </summary>
        public string AppDomainExtensionConfiguration { get; set; }

        public string InteractionManagerConfiguration { get; set; }
    }

    /// <summary>
    /// Names the class to create and the folder that its assembly path is relative to.
    /// </summary>
    [Serializable]
    internal class DtmObjectLoadingInfo
    {
        public Dtm.DynamicClassReference DtmObjectRef { get; set; }

        /// <summary>
        /// InteractionManager combines a relative assembly path with this folder, and it treats
        /// null as an empty string.
        /// </summary>
        public string DtmRootPath { get; set; }
    }

    [Serializable]
    internal class InitializeRequest : TransporterRequest
    {
        public SurrogateConfiguration SurrogateConfiguration { get; set; }
    }

    [Serializable]
    internal class InitializeResponse : TransporterResponse
    {
    }

    [Serializable]
    internal class LoadDtmRequest : TransporterRequest
    {
        public DtmObjectLoadingInfo LoadingInfo { get; set; }

        public string UiCulture { get; set; }
    }

    [Serializable]
    internal class LoadDtmResponse : TransporterResponse
    {
        public ObjectReference DtmReference { get; set; }

        public string ResolvedDtmRootPath { get; set; }
    }

    [Serializable]
    internal class LoadDtmInfoBuilderRequest : TransporterRequest
    {
        public DtmObjectLoadingInfo LoadingInfo { get; set; }
    }

    [Serializable]
    internal class LoadDtmInfoBuilderResponse : TransporterResponse
    {
        public ObjectReference DtmInfoReference { get; set; }

        public string ResolvedDtmRootPath { get; set; }
    }

    [Serializable]
    internal class LoadDtmUiRequest : TransporterRequest
    {
        public DtmObjectLoadingInfo LoadingInfo { get; set; }

        public string UiCulture { get; set; }
    }

    [Serializable]
    internal class LoadDtmUiResponse : TransporterResponse
    {
        public ObjectReference DtmUiReference { get; set; }

        public string ResolvedDtmRootPath { get; set; }
    }

    [Serializable]
    internal class LoadStaticFunctionRequest : TransporterRequest
    {
        public DtmObjectLoadingInfo LoadingInfo { get; set; }
    }

    [Serializable]
    internal class LoadStaticFunctionResponse : TransporterResponse
    {
        public ObjectReference StaticFunctionReference { get; set; }

        public string ResolvedDtmRootPath { get; set; }
    }

    [Serializable]
    internal class CreateClientWindowRequest : TransporterRequest
    {
        public ObjectReference DtmUiFunction { get; set; }
    }

    [Serializable]
    internal class CreateClientWindowResponse : TransporterResponse
    {
        /// <summary>
        /// A long holds an IntPtr of either width, such as the handle that
        /// AppDomainExtensionManager.CreateDtmUiFunctionControl returns.
        /// </summary>
        public long WindowHandle { get; set; }
    }

    [Serializable]
    internal class CloseClientWindowRequest : TransporterRequest
    {
        public ObjectReference DtmUiFunction { get; set; }
    }

    [Serializable]
    internal class CloseClientWindowResponse : TransporterResponse
    {
    }

    [Serializable]
    internal class ChangeCultureRequest : TransporterRequest
    {
        /// <summary>
        /// The culture travels by name, as a string rather than a CultureInfo.
        /// </summary>
        public string CultureName { get; set; }
    }

    [Serializable]
    internal class ChangeCultureResponse : TransporterResponse
    {
    }
}
