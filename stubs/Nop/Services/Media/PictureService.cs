// Stand-in for nopCommerce 4.60 (Nop.Services): picture service keeping pictures and their binaries in memory.
using Nop.Core.Domain.Media;
using Nop.Data;
using Nop.Services.Seo;

namespace Nop.Services.Media
{
    /// <summary>
    /// Picture service
    /// </summary>
    public partial class PictureService : IPictureService
    {
        #region Fields

        private readonly IRepository<Picture> _pictureRepository;
        private readonly IRepository<PictureBinary> _pictureBinaryRepository;
        private readonly IUrlRecordService _urlRecordService;

        #endregion

        #region Ctor

        public PictureService(IRepository<Picture> pictureRepository,
            IRepository<PictureBinary> pictureBinaryRepository,
            IUrlRecordService urlRecordService)
        {
            _pictureRepository = pictureRepository;
            _pictureBinaryRepository = pictureBinaryRepository;
            _urlRecordService = urlRecordService;
        }

        #endregion

        #region Utilities

        /// <summary>Cuts a string to the maximum length</summary>
        protected static string EnsureMaximumLength(string str, int maxLength)
        {
            return str?.Length > maxLength ? str[..maxLength] : str;
        }

        #endregion

        #region Methods

        public virtual async Task<Picture> GetPictureByIdAsync(int pictureId)
        {
            return await _pictureRepository.GetByIdAsync(pictureId);
        }

        public virtual async Task<PictureBinary> GetPictureBinaryByPictureIdAsync(int pictureId)
        {
            return _pictureBinaryRepository.Table.FirstOrDefault(pb => pb.PictureId == pictureId);
        }

        public virtual async Task<string> GetFileExtensionFromMimeTypeAsync(string mimeType)
        {
            if (mimeType == null)
                return null;

            return mimeType.Split('/')[^1] switch
            {
                "pjpeg" => "jpg",
                "x-png" => "png",
                "x-icon" => "ico",
                var lastPart => lastPart
            };
        }

        public virtual async Task<string> GetPictureSeNameAsync(string name)
        {
            return await _urlRecordService.GetSeNameAsync(name, true, false);
        }

        public virtual async Task<Picture> InsertPictureAsync(byte[] pictureBinary, string mimeType, string seoFilename,
            string altAttribute = null, string titleAttribute = null, bool isNew = true, bool validateBinary = true)
        {
            mimeType = EnsureMaximumLength(mimeType ?? string.Empty, 20);
            seoFilename = EnsureMaximumLength(seoFilename, 100);

            if (validateBinary)
                pictureBinary = await ValidatePictureAsync(pictureBinary, mimeType, seoFilename);

            var picture = new Picture
            {
                MimeType = mimeType,
                SeoFilename = seoFilename,
                AltAttribute = altAttribute,
                TitleAttribute = titleAttribute,
                IsNew = isNew
            };
            await _pictureRepository.InsertAsync(picture);
            await _pictureBinaryRepository.InsertAsync(new PictureBinary { PictureId = picture.Id, BinaryData = pictureBinary });

            return picture;
        }

        public virtual async Task<Picture> UpdatePictureAsync(Picture picture)
        {
            ArgumentNullException.ThrowIfNull(picture);

            picture.SeoFilename = EnsureMaximumLength(picture.SeoFilename, 100);
            await _pictureRepository.UpdateAsync(picture);

            return picture;
        }

        public virtual async Task DeletePictureAsync(Picture picture)
        {
            ArgumentNullException.ThrowIfNull(picture);

            await _pictureBinaryRepository.DeleteAsync(_pictureBinaryRepository.Table.Where(pb => pb.PictureId == picture.Id).ToList());
            await _pictureRepository.DeleteAsync(picture);
        }

        public virtual async Task<byte[]> ValidatePictureAsync(byte[] pictureBinary, string mimeType, string fileName = null)
        {
            // This stub returns the bytes unchanged, so InsertPictureAsync stores every binary as
            // given; nopCommerce's version shrinks images that are larger than the maximum size in
            // the media settings.
            return pictureBinary;
        }

        public virtual async Task<bool> IsStoreInDbAsync()
        {
            // This stub always returns true, so pictures always stay in the binary table;
            // nopCommerce reads this from the media setting for storing images in the database.
            return true;
        }

        #endregion
    }
}
