// Stand-in for the FDT standard's interface assembly.
using System;

namespace Cynorix.Frame.AuditTrail
{
    [Serializable]
    public class AuditTrailNotification
    {
    }
}
