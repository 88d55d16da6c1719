// Stand-in for nopCommerce 4.60 (Nop.Core): startup interface of a plug-in.
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Nop.Core.Infrastructure
{
    /// <summary>
    /// Represents object for the configuring services and middleware on application startup
    /// </summary>
    public partial interface INopStartup
    {
        /// <summary>Add and configure any of the middleware</summary>
        void ConfigureServices(IServiceCollection services, IConfiguration configuration);

        /// <summary>Configure the using of added middleware</summary>
        void Configure(IApplicationBuilder application);

        /// <summary>Gets order of this startup configuration implementation</summary>
        int Order { get; }
    }
}
