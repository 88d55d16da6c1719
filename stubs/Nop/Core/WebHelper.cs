// Stand-in for nopCommerce 4.60 (Nop.Core): web helper answering from the current store's URL.
namespace Nop.Core
{
    /// <summary>
    /// Web helper
    /// </summary>
    public partial class WebHelper : IWebHelper
    {
        #region Fields

        private readonly IStoreContext _storeContext;

        #endregion

        #region Ctor

        public WebHelper(IStoreContext storeContext)
        {
            _storeContext = storeContext;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the store location: the current store's URL with a trailing slash ("/" when there is no store);
        /// useSsl is not used, the store URL keeps its own scheme
        /// </summary>
        public virtual string GetStoreLocation(bool? useSsl = null)
        {
            var url = _storeContext.GetCurrentStoreAsync().GetAwaiter().GetResult()?.Url ?? string.Empty;

            return url.EndsWith('/') ? url : url + "/";
        }

        #endregion
    }
}
