// Stand-in for nopCommerce 4.60 (Nop.Core): a schedule task.
namespace Nop.Core.Domain.ScheduleTasks
{
    /// <summary>
    /// Represents a schedule task
    /// </summary>
    public partial class ScheduleTask : BaseEntity
    {
        public string Name { get; set; }
        public int Seconds { get; set; }
        public string Type { get; set; }
        public bool Enabled { get; set; }
        public bool StopOnError { get; set; }
        public DateTime? LastStartUtc { get; set; }
        public DateTime? LastEndUtc { get; set; }
        public DateTime? LastSuccessUtc { get; set; }
    }
}
