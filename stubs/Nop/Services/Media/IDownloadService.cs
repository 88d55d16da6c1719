// Stand-in for nopCommerce 4.60 (Nop.Services): download service contract (members the plug-in calls).
using Nop.Core.Domain.Media;

namespace Nop.Services.Media
{
    /// <summary>
    /// Download service
    /// </summary>
    public partial interface IDownloadService
    {
        /// <summary>Gets a download</summary>
        Task<Download> GetDownloadByIdAsync(int downloadId);

        /// <summary>Inserts a download (its Id is set)</summary>
        Task InsertDownloadAsync(Download download);

        /// <summary>Deletes a download</summary>
        Task DeleteDownloadAsync(Download download);
    }
}
