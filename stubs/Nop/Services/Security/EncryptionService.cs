// Stand-in for nopCommerce 4.60 (Nop.Services): encryption service (no member is called).
namespace Nop.Services.Security
{
    /// <summary>
    /// Encryption service
    /// </summary>
    public partial class EncryptionService : IEncryptionService
    {
    }
}
