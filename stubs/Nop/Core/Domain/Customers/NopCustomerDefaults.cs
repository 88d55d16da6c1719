// Stand-in for nopCommerce 4.60 (Nop.Core): customer defaults.
namespace Nop.Core.Domain.Customers
{
    /// <summary>
    /// Represents default values related to customers data
    /// </summary>
    public static partial class NopCustomerDefaults
    {
        /// <summary>Gets a system name of 'administrators' customer role</summary>
        public static string AdministratorsRoleName => "Administrators";

        /// <summary>Gets a system name of 'registered' customer role</summary>
        public static string RegisteredRoleName => "Registered";
    }
}
