/*
 * Name prefixes for the cross-process semaphores; App appends the server id to each and opens them
 * with Semaphore.OpenExisting.
 */
namespace Cynorix.ClrExtension.Common.Transporters
{
    internal static class IpcConstants
    {
        public const string SurrogateProcessStartedPrefix = "SurrogateProcessStarted_";

        public const string ShutdownSurrogateProcessPrefix = "ShutdownSurrogateProcess_";
    }
}
