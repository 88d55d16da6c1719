// Stand-in for nopCommerce 4.60 (Nop.Services): schedule task contract.
namespace Nop.Services.ScheduleTasks
{
    /// <summary>
    /// A task run by the task scheduler (registered in the ScheduleTask table by its type name)
    /// </summary>
    public partial interface IScheduleTask
    {
        /// <summary>Executes the task</summary>
        Task ExecuteAsync();
    }
}
