// Stand-in for nopCommerce 4.60 (Nop.Services): download service over the in-memory repository.
using Nop.Core.Domain.Media;
using Nop.Data;

namespace Nop.Services.Media
{
    /// <summary>
    /// Download service
    /// </summary>
    public partial class DownloadService : IDownloadService
    {
        #region Fields

        private readonly IRepository<Download> _downloadRepository;

        #endregion

        #region Ctor

        public DownloadService(IRepository<Download> downloadRepository)
        {
            _downloadRepository = downloadRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<Download> GetDownloadByIdAsync(int downloadId)
        {
            return await _downloadRepository.GetByIdAsync(downloadId);
        }

        public virtual async Task InsertDownloadAsync(Download download)
        {
            await _downloadRepository.InsertAsync(download);
        }

        public virtual async Task DeleteDownloadAsync(Download download)
        {
            await _downloadRepository.DeleteAsync(download);
        }

        #endregion
    }
}
