// Stand-in for nopCommerce 4.60 (Nop.Services): installation service contract.
namespace Nop.Services.Installation
{
    /// <summary>
    /// Installation service
    /// </summary>
    public partial interface IInstallationService
    {
        /// <summary>
        /// Seeds the data a fresh nopCommerce holds that the plug-in reads: a store at the URL, the English language,
        /// the customer roles Administrators and Registered, and an admin customer in both roles
        /// </summary>
        Task InstallRequiredDataAsync(string storeUrl);
    }
}
