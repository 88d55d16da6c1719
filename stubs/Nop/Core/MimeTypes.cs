// Stand-in for nopCommerce 4.60 (Nop.Core): MIME type names.
namespace Nop.Core
{
    /// <summary>
    /// Collection of MimeType Constants for using to avoid Typos
    /// </summary>
    public static partial class MimeTypes
    {
        /// <summary>Type: application/octet-stream</summary>
        public static string ApplicationOctetStream => "application/octet-stream";

        /// <summary>Type: image/bmp</summary>
        public static string ImageBmp => "image/bmp";

        /// <summary>Type: image/gif</summary>
        public static string ImageGif => "image/gif";

        /// <summary>Type: image/jpeg</summary>
        public static string ImageJpeg => "image/jpeg";

        /// <summary>Type: image/png</summary>
        public static string ImagePng => "image/png";

        /// <summary>Type: image/tiff</summary>
        public static string ImageTiff => "image/tiff";

        /// <summary>Type: image/webp</summary>
        public static string ImageWebp => "image/webp";
    }
}
