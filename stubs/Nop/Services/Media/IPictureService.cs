// Stand-in for nopCommerce 4.60 (Nop.Services): picture service contract (members the plug-in and the stand-in call).
using Nop.Core.Domain.Media;

namespace Nop.Services.Media
{
    /// <summary>
    /// Picture service: pictures with their binaries (tables Picture and PictureBinary)
    /// </summary>
    public partial interface IPictureService
    {
        /// <summary>Gets a picture</summary>
        Task<Picture> GetPictureByIdAsync(int pictureId);

        /// <summary>Gets the binary of a picture</summary>
        Task<PictureBinary> GetPictureBinaryByPictureIdAsync(int pictureId);

        /// <summary>Gets the file extension (without dot) of a MIME type: "image/jpeg" -> "jpeg", "image/pjpeg" -> "jpg"</summary>
        Task<string> GetFileExtensionFromMimeTypeAsync(string mimeType);

        /// <summary>Gets the SEO file name of a picture name (lower case, URL friendly, western characters)</summary>
        Task<string> GetPictureSeNameAsync(string name);

        /// <summary>Inserts a picture and its binary</summary>
        Task<Picture> InsertPictureAsync(byte[] pictureBinary, string mimeType, string seoFilename,
            string altAttribute = null, string titleAttribute = null, bool isNew = true, bool validateBinary = true);

        /// <summary>Updates the picture</summary>
        Task<Picture> UpdatePictureAsync(Picture picture);

        /// <summary>Deletes a picture and its binary</summary>
        Task DeletePictureAsync(Picture picture);

        /// <summary>
        /// Validates a picture binary before it is stored and returns the bytes to store (nop resizes an image larger
        /// than the maximum size; the stand-in has no image library and returns the bytes as they are)
        /// </summary>
        Task<byte[]> ValidatePictureAsync(byte[] pictureBinary, string mimeType, string fileName = null);

        /// <summary>Gets whether pictures are stored in the database (the stand-in keeps them in PictureBinary: always true)</summary>
        Task<bool> IsStoreInDbAsync();
    }
}
