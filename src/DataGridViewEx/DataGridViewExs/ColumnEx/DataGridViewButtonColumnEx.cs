/*
 * Defines a grid column whose cell template is a DataGridViewButtonCellEx and which carries a
 * default button size and caption. Clone copies both settings onto the copy made by the base
 * class, so copied columns keep them and do not fall back to the defaults.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;

namespace DataGridViewEx.DataGridViewExs.ColumnEx
{
    public class DataGridViewButtonColumnEx : DataGridViewColumn
    {
        /// <summary>
        /// 矩形模板大小
        /// </summary>
        [Category("Ralvabex Design"), Browsable(true), Localizable(true), Description("按钮大小模板。")]
        public Size ButtonSize
        {
            get { return m_ButtonSize; }
            set { m_ButtonSize = value; }
        }

        /// <summary>
        /// 按纽文本
        /// </summary>
        [Category("Ralvabex Design"), Browsable(true), Localizable(true), Description("按钮默认文本")]
        public string ButtonText
        {
            get { return m_ButtonText; }
            set { m_ButtonText = value; }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // base.Clone creates a new instance of this type but copies only what
            // DataGridViewColumn knows about, so the two extra settings are assigned here.
            DataGridViewButtonColumnEx button = (DataGridViewButtonColumnEx)base.Clone();
            button.ButtonText = ButtonText;
            button.ButtonSize = ButtonSize;
            return button;
        }

        #region 数据成员
        /// <summary>
        /// Starts from the shared 80 by 24 default; the static field is initialised before any
        /// instance is built, so it is ready here.
        /// </summary>
        private Size m_ButtonSize = DefaultButtonSize;
        private string m_ButtonText = "操作";
        #endregion

        public DataGridViewButtonColumnEx()
        {
            CellTemplate = new DataGridViewButtonCellEx();
        }

        #region 静态成员
            private static Size DefaultButtonSize = new Size(80, 24);
        #endregion
    }
}
