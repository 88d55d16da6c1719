// Stand-in for nopCommerce 4.60 (Nop.Core): a picture binary data.
namespace Nop.Core.Domain.Media
{
    /// <summary>
    /// Represents a picture binary data
    /// </summary>
    public partial class PictureBinary : BaseEntity
    {
        public byte[] BinaryData { get; set; }
        public int PictureId { get; set; }
    }
}
