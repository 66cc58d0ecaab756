namespace OEMFDTContainer.Runtime.Utilities.Native
{
    /// <summary>
    /// The PROCESS_DPI_AWARENESS values of shcore.dll.
    /// </summary>
    internal enum ProcessDpiAwareness
    {
        ProcessDpiUnaware = 0,

        ProcessSystemDpiAware = 1,

        ProcessPerMonitorDpiAware = 2
    }
}
