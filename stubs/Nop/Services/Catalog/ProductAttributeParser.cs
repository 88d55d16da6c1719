// Stand-in for nopCommerce 4.60 (Nop.Services): product attribute parser working on nop's attributes XML.
using System.Xml.Linq;
using Nop.Core.Domain.Catalog;
using Nop.Data;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Product attribute parser
    /// </summary>
    public partial class ProductAttributeParser : IProductAttributeParser
    {
        #region Fields

        private readonly IProductAttributeService _productAttributeService;
        private readonly IRepository<ProductAttributeMapping> _productAttributeMappingRepository;

        #endregion

        #region Ctor

        public ProductAttributeParser(IProductAttributeService productAttributeService,
            IRepository<ProductAttributeMapping> productAttributeMappingRepository)
        {
            _productAttributeService = productAttributeService;
            _productAttributeMappingRepository = productAttributeMappingRepository;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Parses the attributes XML: mapping id -> values (trimmed); attributes of non-combinable mappings
        /// (text box, multiline text box, date picker, file upload) are left out when asked
        /// </summary>
        protected virtual IDictionary<int, List<string>> ParseValues(string attributesXml, bool ignoreNonCombinableAttributes)
        {
            var result = new Dictionary<int, List<string>>();
            if (string.IsNullOrEmpty(attributesXml))
                return result;

            // Malformed XML makes XDocument.Parse throw here, while nop's parser catches the error
            // and treats the XML as holding no attributes.
            foreach (var attribute in XDocument.Parse(attributesXml).Root?.Elements("ProductAttribute") ?? Enumerable.Empty<XElement>())
            {
                if (!int.TryParse(attribute.Attribute("ID")?.Value.Trim(), out var mappingId))
                    continue;

                // An ID that matches no mapping is kept when ignoreNonCombinableAttributes is
                // false, whereas nop looks each ID up and drops those with no mapping in either
                // case.
                if (ignoreNonCombinableAttributes)
                {
                    var mapping = _productAttributeMappingRepository.Table.FirstOrDefault(pam => pam.Id == mappingId);
                    if (mapping == null || mapping.AttributeControlType is AttributeControlType.TextBox or AttributeControlType.MultilineTextbox
                            or AttributeControlType.Datepicker or AttributeControlType.FileUpload)
                        continue;
                }

                if (!result.TryGetValue(mappingId, out var values))
                    result[mappingId] = values = new List<string>();
                values.AddRange(attribute.Elements("ProductAttributeValue").Select(v => (v.Element("Value")?.Value ?? string.Empty).Trim()));
            }

            return result;
        }

        #endregion

        #region Methods

        public virtual string AddProductAttribute(string attributesXml, ProductAttributeMapping productAttributeMapping, string value, int? quantity = null)
        {
            // Malformed XML throws from Parse here, whereas nop catches the error and returns an
            // empty string instead.
            var document = string.IsNullOrEmpty(attributesXml) ? new XDocument(new XElement("Attributes")) : XDocument.Parse(attributesXml);
            var root = document.Root;

            var attributeElement = root.Elements("ProductAttribute")
                .FirstOrDefault(e => int.TryParse(e.Attribute("ID")?.Value.Trim(), out var id) && id == productAttributeMapping.Id);
            if (attributeElement == null)
            {
                attributeElement = new XElement("ProductAttribute", new XAttribute("ID", productAttributeMapping.Id));
                root.Add(attributeElement);
            }

            var valueElement = new XElement("ProductAttributeValue", new XElement("Value", value));
            if (quantity.HasValue)
                valueElement.Add(new XElement("Quantity", quantity.Value));
            attributeElement.Add(valueElement);

            return document.ToString(SaveOptions.DisableFormatting);
        }

        public virtual async Task<ProductAttributeCombination> FindProductAttributeCombinationAsync(Product product, string attributesXml, bool ignoreNonCombinableAttributes = true)
        {
            ArgumentNullException.ThrowIfNull(product);

            if (string.IsNullOrEmpty(attributesXml))
                return null;

            var wanted = ParseValues(attributesXml, ignoreNonCombinableAttributes);

            //same attribute mappings, each with the same values (case-insensitive, in any order)
            return (await _productAttributeService.GetAllProductAttributeCombinationsAsync(product.Id)).FirstOrDefault(combination =>
            {
                var existing = ParseValues(combination.AttributesXml, ignoreNonCombinableAttributes);
                return existing.Count == wanted.Count && wanted.All(w => existing.TryGetValue(w.Key, out var values)
                    && values.Count == w.Value.Count
                    && w.Value.All(v => values.Contains(v, StringComparer.InvariantCultureIgnoreCase)));
            });
        }

        #endregion
    }
}
