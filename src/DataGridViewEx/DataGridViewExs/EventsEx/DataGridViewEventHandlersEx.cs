/*
 * Declares the handler delegate for cell button clicks, which receives
 * DataGridViewButtonClickEventArgs; the class beside it has no members.
 */
using DataGridViewEx.DataGridViewExs.EventArgsEx;

namespace DataGridViewEx.DataGridViewExs.EventsEx
{
    public class DataGridViewEventHandlersEx
    {

    }

    /// <summary>
    /// 单元格按钮点击事件
    /// </summary>
    public delegate void DataGridViewButtonClickEventHandler(object sender, DataGridViewButtonClickEventArgs e);
}
