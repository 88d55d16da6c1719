// Stand-in for nopCommerce 4.60 (Nop.Services): encryption service contract (the plug-in only resolves it; no member is called).
namespace Nop.Services.Security
{
    /// <summary>
    /// Encryption service
    /// </summary>
    public partial interface IEncryptionService
    {
    }
}
