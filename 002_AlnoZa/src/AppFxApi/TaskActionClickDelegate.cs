using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
    /// <summary>A row button of a task list was clicked: the item and its task id.</summary>
    public delegate void TaskActionClickDelegate(DliItem item, ulong id);
}
