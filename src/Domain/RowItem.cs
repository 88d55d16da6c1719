using System.Collections.Generic;

namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// One parsed input row. Key locates the target record, and each NewValue pairs a destination
    /// identifier with its raw string value.
    /// </summary>
    public class RowItem
    {
        /// <summary>
        /// Gets or sets the key (the product identifier, SKU, GTIN, etc)
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the product language identifier
        /// </summary>
        public int? LanguageId { get; set; }

        /// <summary>
        /// Gets or sets the new values for cells in row
        /// </summary>
        public IList<NewValue> NewValues { get; set; }

        public RowItem()
        {
            // The list always starts empty, so callers can add values without a null check. An
            // empty list means the row carries no cells.
            NewValues = new List<NewValue>();
        }

        public class NewValue
        {
            /// <summary>
            /// Gets or sets the value destination identifier (attribute, column, etc)
            /// </summary>
            public string DestinationId { get; set; }

            /// <summary>
            /// Gets or sets the value
            /// </summary>
            public string Value { get; set; }
        }

    }
}
