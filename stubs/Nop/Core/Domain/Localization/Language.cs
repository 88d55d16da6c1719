// Stand-in for nopCommerce 4.60 (Nop.Core): a language.
using Nop.Core.Domain.Stores;

namespace Nop.Core.Domain.Localization
{
    /// <summary>
    /// Represents a language
    /// </summary>
    public partial class Language : BaseEntity, IStoreMappingSupported
    {
        public string Name { get; set; }
        public string LanguageCulture { get; set; }
        public bool LimitedToStores { get; set; }
        public bool Published { get; set; }
        public int DisplayOrder { get; set; }
    }
}
