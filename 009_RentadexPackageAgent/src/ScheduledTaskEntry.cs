/*
 * Holds a scheduled task's name, without ".job", and its job id, as filled in by
 * GetScheduledTasks.
 */
namespace Rentadex.PackageAgent
{
    public class ScheduledTaskEntry
    {
        public string Name { get; set; }

        public string JobId { get; set; }
    }
}
