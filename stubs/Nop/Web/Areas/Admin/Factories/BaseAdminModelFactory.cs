// Stand-in for nopCommerce 4.60 (Nop.Web): factory of the common admin select lists, read from the repositories.
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Vendors;
using Nop.Data;
using Nop.Services.Localization;

namespace Nop.Web.Areas.Admin.Factories
{
    /// <summary>
    /// Represents the implementation of the base model factory that implements a most common admin model factories methods
    /// </summary>
    public partial class BaseAdminModelFactory : IBaseAdminModelFactory
    {
        #region Fields

        private readonly ILocalizationService _localizationService;
        private readonly IRepository<Manufacturer> _manufacturerRepository;
        private readonly IRepository<Vendor> _vendorRepository;
        private readonly IRepository<Warehouse> _warehouseRepository;

        #endregion

        #region Ctor

        public BaseAdminModelFactory(ILocalizationService localizationService,
            IRepository<Manufacturer> manufacturerRepository,
            IRepository<Vendor> vendorRepository,
            IRepository<Warehouse> warehouseRepository)
        {
            _localizationService = localizationService;
            _manufacturerRepository = manufacturerRepository;
            _vendorRepository = vendorRepository;
            _warehouseRepository = warehouseRepository;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Prepare default item
        /// </summary>
        /// <param name="items">Available items</param>
        /// <param name="withSpecialDefaultItem">Whether to insert the first special item for the default value</param>
        /// <param name="defaultItemText">Default item text; pass null to use "All" text</param>
        /// <param name="defaultItemValue">Default item value; defaults 0</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        protected virtual async Task PrepareDefaultItemAsync(IList<SelectListItem> items, bool withSpecialDefaultItem, string defaultItemText = null, string defaultItemValue = "0")
        {
            ArgumentNullException.ThrowIfNull(items);

            //whether to insert the first special item for the default value
            if (!withSpecialDefaultItem)
                return;

            //prepare item text
            defaultItemText ??= await _localizationService.GetResourceAsync("Admin.Common.All");

            //insert this default item at first
            items.Insert(0, new SelectListItem { Text = defaultItemText, Value = defaultItemValue });
        }

        /// <summary>
        /// Add the items, then the default item
        /// </summary>
        /// <param name="items">Available items</param>
        /// <param name="values">Identifiers and names to add</param>
        /// <param name="withSpecialDefaultItem">Whether to insert the first special item for the default value</param>
        /// <param name="defaultItemText">Default item text</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        protected virtual async Task PrepareItemsAsync(IList<SelectListItem> items, IEnumerable<(int Id, string Name)> values, bool withSpecialDefaultItem, string defaultItemText)
        {
            ArgumentNullException.ThrowIfNull(items);

            foreach (var (id, name) in values)
                items.Add(new SelectListItem { Value = id.ToString(), Text = name });

            await PrepareDefaultItemAsync(items, withSpecialDefaultItem, defaultItemText);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prepare available warehouses
        /// </summary>
        /// <param name="items">Warehouse items</param>
        /// <param name="withSpecialDefaultItem">Whether to insert the first special item for the default value</param>
        /// <param name="defaultItemText">Default item text; pass null to use default value of the default item text</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task PrepareWarehousesAsync(IList<SelectListItem> items, bool withSpecialDefaultItem = true, string defaultItemText = null)
        {
            var warehouses = await _warehouseRepository.GetAllAsync(query => query.OrderBy(warehouse => warehouse.Name));

            await PrepareItemsAsync(items, warehouses.Select(warehouse => (warehouse.Id, warehouse.Name)), withSpecialDefaultItem, defaultItemText);
        }

        /// <summary>
        /// Prepare available manufacturers
        /// </summary>
        /// <param name="items">Manufacturer items</param>
        /// <param name="withSpecialDefaultItem">Whether to insert the first special item for the default value</param>
        /// <param name="defaultItemText">Default item text; pass null to use default value of the default item text</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task PrepareManufacturersAsync(IList<SelectListItem> items, bool withSpecialDefaultItem = true, string defaultItemText = null)
        {
            var manufacturers = await _manufacturerRepository.GetAllAsync(query => query
                .OrderBy(manufacturer => manufacturer.DisplayOrder).ThenBy(manufacturer => manufacturer.Id), includeDeleted: false);

            await PrepareItemsAsync(items, manufacturers.Select(manufacturer => (manufacturer.Id, manufacturer.Name)), withSpecialDefaultItem, defaultItemText);
        }

        /// <summary>
        /// Prepare available vendors
        /// </summary>
        /// <param name="items">Vendor items</param>
        /// <param name="withSpecialDefaultItem">Whether to insert the first special item for the default value</param>
        /// <param name="defaultItemText">Default item text; pass null to use default value of the default item text</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task PrepareVendorsAsync(IList<SelectListItem> items, bool withSpecialDefaultItem = true, string defaultItemText = null)
        {
            var vendors = await _vendorRepository.GetAllAsync(query => query.OrderBy(vendor => vendor.Name), includeDeleted: false);

            await PrepareItemsAsync(items, vendors.Select(vendor => (vendor.Id, vendor.Name)), withSpecialDefaultItem, defaultItemText);
        }

        #endregion
    }
}
