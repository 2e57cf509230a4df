using System;

namespace DataGridViewEx.DataGridViewExs.EventArgsEx
{
    /// <summary>
    /// DataGridViewButton点击事件参数
    /// </summary>
    public class DataGridViewButtonClickEventArgs : EventArgs
    {
        /// <summary>
        /// DataGridViewButton点击事件参数
        /// </summary>
        /// <param name="columnIndex"></param>
        /// <param name="rowIndex"></param>
        /// <param name="value"></param>
        public DataGridViewButtonClickEventArgs(int columnIndex,int rowIndex,object value)
        {
            // Indexes are stored unchecked, so negative values pass through as given.
            ColumnIndex = columnIndex;
            RowIndex = rowIndex;
            // Value may be null and is kept as the caller's reference.
            Value = value;
        }

        /// <summary>
        /// 列标
        /// </summary>
        public int ColumnIndex
        {
            // Setters are public, so handlers can overwrite these values.
            get;
            set;
        }

        /// <summary>
        /// 行标
        /// </summary>
        public int RowIndex
        {
            get;
            set;
        }

        /// <summary>
        /// 值
        /// </summary>
        public object Value
        {
            get;
            set;
        }
    }
}
