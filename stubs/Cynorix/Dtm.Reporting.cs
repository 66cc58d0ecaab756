// Stand-in for the FDT standard's interface assembly.
using System;

namespace Cynorix.Dtm.Reporting
{
    [Serializable]
    public class ReportInfo
    {
    }
}
