/*
 * Result codes: success, not available or error.
 */
namespace SWorker
{
    public enum SocialWorkerResult
    {
        Success = 0,
        NotAvailable = 1,
        Error = 2,
    }
}
