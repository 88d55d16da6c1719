// Stand-in for nopCommerce 4.60 (Nop.Services): vendor service over the in-memory repository.
using Nop.Core;
using Nop.Core.Domain.Vendors;
using Nop.Data;

namespace Nop.Services.Vendors
{
    /// <summary>
    /// Vendor service
    /// </summary>
    public partial class VendorService : IVendorService
    {
        #region Fields

        private readonly IRepository<Vendor> _vendorRepository;

        #endregion

        #region Ctor

        public VendorService(IRepository<Vendor> vendorRepository)
        {
            _vendorRepository = vendorRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<IPagedList<Vendor>> GetAllVendorsAsync(string name = "", string email = "", int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
        {
            return await _vendorRepository.GetAllPagedAsync(query =>
            {
                // Contains is ordinal and case-sensitive over the in-memory table, so "acme"
                // misses "Acme", whereas a database query follows its collation.
                if (!string.IsNullOrWhiteSpace(name))
                    query = query.Where(v => v.Name.Contains(name));
                if (!string.IsNullOrWhiteSpace(email))
                    query = query.Where(v => v.Email.Contains(email));
                if (!showHidden)
                    query = query.Where(v => v.Active);

                return query.Where(v => !v.Deleted).OrderBy(v => v.Name).ThenBy(v => v.Id);
            }, pageIndex, pageSize);
        }

        #endregion
    }
}
