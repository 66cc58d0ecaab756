// Stand-in for the FDT standard's interface assembly.
using System;

namespace Cynorix.Dtm.Comparison
{
    [Serializable]
    public class ComparisonResult
    {
    }
}
