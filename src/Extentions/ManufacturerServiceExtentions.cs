using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Extentions
{
    /// <summary>
    /// Extentions methodss for ManufacturerService
    /// </summary>
    public static class ManufacturerServiceExtentions
    {
        /// <summary>
        /// Returns manufacturer object searched by name. 
        /// Note: returned first entry, because .FirstOrDefault()
        /// </summary>
        /// <param name="manufacturerService">Manufacturer service</param>
        /// <param name="name">Manufacturer name</param>
        /// <returns></returns>
        public static async Task<Manufacturer> GetManufacturerByNameAsync(this IManufacturerService manufacturerService, string name)
        {
            IRepository<Manufacturer> manufacturerRepository = EngineContext.Current.Resolve<IRepository<Manufacturer>>();
            // Exact name match, with deleted manufacturers excluded. The query has no ordering, so
            // which match is returned among duplicate names is not fixed. The service parameter is
            // used only for extension syntax.
            return await manufacturerRepository.Table.Where(manufacturer => manufacturer.Name == name && !manufacturer.Deleted).FirstOrDefaultAsync();
        }
    }
}
