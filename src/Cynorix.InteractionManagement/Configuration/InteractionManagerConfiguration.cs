using System;
using System.Runtime.Serialization;

namespace Cynorix.InteractionManagement.Configuration
{
    /// <summary>
    /// The configuration of the <see cref="InteractionManager"/>; it reads no setting. Serializable so that it reaches the AppDomains of the AppDomain extension.
    /// </summary>
    [DataContract]
    [Serializable]
    internal class InteractionManagerConfiguration
    {
    }
}
