// Stand-in for nopCommerce 4.60 (Nop.Core): engine interface.
using Microsoft.Extensions.DependencyInjection;

namespace Nop.Core.Infrastructure
{
    /// <summary>
    /// Classes implementing this interface can serve as a portal for the various services composing the Nop engine
    /// </summary>
    public partial interface IEngine
    {
        /// <summary>Resolve dependency</summary>
        /// <param name="scope">Scope; null to use the current request's scope (or the root provider)</param>
        T Resolve<T>(IServiceScope scope = null) where T : class;

        /// <summary>Resolve dependency</summary>
        object Resolve(Type type, IServiceScope scope = null);

        /// <summary>Resolve all dependencies of the type</summary>
        IEnumerable<T> ResolveAll<T>();

        /// <summary>Create an instance of a type that is not registered, injecting its constructor parameters</summary>
        object ResolveUnregistered(Type type);
    }
}
