/*
 * Summary-row text cell that always reports itself read-only and ignores clicks through an empty
 * OnClick.
 */
using System.Windows.Forms;

namespace DataGridViewEx.DataGridViewExs.RowEx
{
    /// <summary>
    /// DataGridView合计行单元格
    /// </summary>
    public class DataGridSummaryCellEx : DataGridViewTextBoxCell
    {
        protected override void OnClick(DataGridViewCellEventArgs e)
        {
        }

        #region 属性
        public override bool ReadOnly
        {
            get { return true; }
            // The setter still reaches the base, but the getter ignores what it stored.
            set { base.ReadOnly = value; }
        }
        #endregion
    }
}
