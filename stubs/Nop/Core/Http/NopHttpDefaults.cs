// Stand-in for nopCommerce 4.60 (Nop.Core): HTTP defaults.
namespace Nop.Core.Http
{
    /// <summary>
    /// Represents default values related to HTTP features
    /// </summary>
    public static partial class NopHttpDefaults
    {
        /// <summary>Gets the name of the default HTTP client</summary>
        public static string DefaultHttpClient => "default";
    }
}
