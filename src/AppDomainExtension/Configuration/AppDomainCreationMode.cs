namespace AppDomainExtension.Configuration
{
    internal enum AppDomainCreationMode
    {
        /// <summary>
        /// DTM UI functions are loaded in the surrogate's own AppDomain.
        /// </summary>
        Default,

        /// <summary>
        /// Each DTM UI function is loaded in an AppDomain of its own.
        /// </summary>
        PerDtmUiFunction
    }
}
