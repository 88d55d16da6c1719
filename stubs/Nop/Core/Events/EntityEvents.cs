// Stand-in for nopCommerce 4.60 (Nop.Core): entity inserted/updated/deleted events.
namespace Nop.Core.Events
{
    /// <summary>
    /// A container for entities that have been inserted
    /// </summary>
    public partial class EntityInsertedEvent<T> where T : BaseEntity
    {
        /// <summary>Ctor</summary>
        public EntityInsertedEvent(T entity) => Entity = entity;

        /// <summary>Entity</summary>
        public T Entity { get; }
    }

    /// <summary>
    /// A container for entities that are updated
    /// </summary>
    public partial class EntityUpdatedEvent<T> where T : BaseEntity
    {
        /// <summary>Ctor</summary>
        public EntityUpdatedEvent(T entity) => Entity = entity;

        /// <summary>Entity</summary>
        public T Entity { get; }
    }

    /// <summary>
    /// A container for passing entities that have been deleted
    /// </summary>
    public partial class EntityDeletedEvent<T> where T : BaseEntity
    {
        /// <summary>Ctor</summary>
        public EntityDeletedEvent(T entity) => Entity = entity;

        /// <summary>Entity</summary>
        public T Entity { get; }
    }
}
