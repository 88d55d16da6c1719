// Stand-in for nopCommerce 4.60 (Nop.Core): engine over the application's service provider.
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Nop.Core.Infrastructure
{
    /// <summary>
    /// Represents Nop engine
    /// </summary>
    public partial class NopEngine : IEngine
    {
        #region Utilities

        /// <summary>
        /// Get the current request's service provider, else the root one
        /// </summary>
        /// <param name="scope">Scope</param>
        protected virtual IServiceProvider GetServiceProvider(IServiceScope scope = null)
        {
            if (scope != null)
                return scope.ServiceProvider;

            if (ServiceProvider == null)
                throw new InvalidOperationException("The engine has no service provider yet");

            var accessor = ServiceProvider.GetService<IHttpContextAccessor>();
            return accessor?.HttpContext?.RequestServices ?? ServiceProvider;
        }

        #endregion

        #region Methods

        /// <summary>Resolve dependency</summary>
        public virtual T Resolve<T>(IServiceScope scope = null) where T : class
        {
            return (T)Resolve(typeof(T), scope);
        }

        /// <summary>Resolve dependency</summary>
        public virtual object Resolve(Type type, IServiceScope scope = null)
        {
            return GetServiceProvider(scope).GetService(type);
        }

        /// <summary>Resolve all dependencies of the type</summary>
        public virtual IEnumerable<T> ResolveAll<T>()
        {
            return GetServiceProvider().GetServices<T>();
        }

        /// <summary>Create an instance of a type that is not registered, injecting its constructor parameters</summary>
        public virtual object ResolveUnregistered(Type type)
        {
            return ActivatorUtilities.CreateInstance(GetServiceProvider(), type);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the root service provider (set by UseNopEngine once the container is built)
        /// </summary>
        public virtual IServiceProvider ServiceProvider { get; set; }

        #endregion
    }
}
