// Stand-in for Sitecore (Sitecore.Kernel): the items that the scheduler hands to a task, each made
// from the Command or Schedule item it wraps.
using Sitecore.Data.Items;

namespace Sitecore.Tasks
{
    // The task reads nothing of its command item.
    public class CommandItem
    {
        public CommandItem(Item item)
        {
        }
    }

    public class ScheduleItem
    {
        private readonly Item item;

        public ScheduleItem(Item item)
        {
            this.item = item;
        }

        public string Name => item.Name;
    }
}
