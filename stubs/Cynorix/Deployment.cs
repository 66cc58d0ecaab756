// Stand-in for the FDT standard's interface assembly.
using System;

namespace Cynorix.Deployment
{
    [Serializable]
    public abstract class UiFunctionInfo
    {
        public string ClassName { get; set; }
    }

    [Serializable]
    public class UiControlFunctionInfo : UiFunctionInfo
    {
    }

    [Serializable]
    public class UiAppFunctionInfo : UiFunctionInfo
    {
    }

    [Serializable]
    public class UiCommandFunctionInfo : UiFunctionInfo
    {
    }
}
