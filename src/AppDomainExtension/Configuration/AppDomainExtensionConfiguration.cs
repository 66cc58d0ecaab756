/*
 * A data-contract settings object whose one value chooses how DTM UI functions are given
 * AppDomains.
 */
using System.Runtime.Serialization;

namespace AppDomainExtension.Configuration
{
    [DataContract]
    internal class AppDomainExtensionConfiguration
    {
        [DataMember]
        public AppDomainCreationMode AppDomainCreationMode { get; set; }
    }
}
