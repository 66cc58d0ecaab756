// Stand-in for the FDT standard's interface assembly.
using System;

namespace Cynorix.Datatypes
{
    [Serializable]
    public class ProgressInfo<T> : ProgressInfo
    {
    }
}
