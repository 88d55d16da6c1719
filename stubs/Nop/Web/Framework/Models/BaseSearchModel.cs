// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): base search model of the DataTables grids.
namespace Nop.Web.Framework.Models
{
    /// <summary>
    /// Represents base search model
    /// </summary>
    public abstract partial record BaseSearchModel : BaseNopModel, IPagingRequestModel
    {
        #region Fields

        //nopCommerce defaults of AdminAreaSettings.DefaultGridPageSize and GridPageSizes
        private const int DEFAULT_GRID_PAGE_SIZE = 15;
        private const string GRID_PAGE_SIZES = "7, 15, 20, 50, 100";

        #endregion

        #region Ctor

        protected BaseSearchModel()
        {
            //set the default values
            Length = 10;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Set grid page parameters
        /// </summary>
        public void SetGridPageSize()
        {
            SetGridPageSize(DEFAULT_GRID_PAGE_SIZE, GRID_PAGE_SIZES);
        }

        /// <summary>
        /// Set grid page parameters
        /// </summary>
        /// <param name="pageSize">Page size; pass null to use default value</param>
        /// <param name="availablePageSizes">Available page sizes; pass null to use default value</param>
        public void SetGridPageSize(int pageSize, string availablePageSizes = null)
        {
            Start = 0;
            Length = pageSize;
            AvailablePageSizes = availablePageSizes;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a page number
        /// </summary>
        public int Page => (Start / Length) + 1;

        /// <summary>
        /// Gets a page size
        /// </summary>
        public int PageSize => Length;

        /// <summary>
        /// Gets or sets a comma-separated list of available page sizes
        /// </summary>
        public string AvailablePageSizes { get; set; }

        /// <summary>
        /// Gets or sets draw. Draw counter (DataTables)
        /// </summary>
        public string Draw { get; set; }

        /// <summary>
        /// Gets or sets skipping number of rows count. Paging first record indicator (DataTables)
        /// </summary>
        public int Start { get; set; }

        /// <summary>
        /// Gets or sets paging length. Number of records that the table can display in the current draw (DataTables)
        /// </summary>
        public int Length { get; set; }

        #endregion
    }
}
