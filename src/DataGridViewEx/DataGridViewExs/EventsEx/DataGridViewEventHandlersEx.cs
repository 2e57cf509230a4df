using DataGridViewEx.DataGridViewExs.EventArgsEx;

namespace DataGridViewEx.DataGridViewExs.EventsEx
{
    /// <summary>
    /// Holds no members; it only imports the event-argument namespace.
    /// </summary>
    public class DataGridViewEventHandlersEx
    {

    }
}
