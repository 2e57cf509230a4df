/*
 * Design-time property editor that shows a drop-down list holding "(None)" followed by the name of
 * each DataGridViewCheckBoxColumnEx in the designer container. Picking an entry closes the
 * drop-down through the SelectedIndexChanged handler, which uses the editor service saved in
 * EditValue. The chosen name is returned, "(None)" becomes an empty string, and with no selection
 * the incoming value is kept.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing.Design;
using DataGridViewEx.DataGridViewExs.ColumnEx;

namespace DataGridViewEx.DataGridViewExs.EditorEx
{
    public class DataGridViewFlagRowEditor : UITypeEditor
    {
        private const string NullValue = "(None)";
        private IWindowsFormsEditorService m_editorService = null;

        /// <summary>
        /// 重载
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The drop-down style is offered only when an actual component instance is being
            // edited; otherwise the base style applies.
            if (context != null && context.Instance != null)
            {
                return UITypeEditorEditStyle.DropDown;
            }
            return base.GetEditStyle(context);
        }
        /// <summary>
        /// 重载
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && context.Instance != null && provider != null)
            {
                m_editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

                //列表数据一定要在context对象Container中
                DataGridViewCheckBoxColumnEx columnEx = null;
                List<string> items = new List<string>();
                // context.Container is read without a null check, so the editor depends on running
                // inside a designer container.
                foreach (IComponent c in context.Container.Components)
                {
                    if (c is DataGridViewCheckBoxColumnEx)
                    {
                        columnEx = (DataGridViewCheckBoxColumnEx)c;
                        items.Add(columnEx.Name);
                    }
                }

                if (items.Count > 0 && m_editorService != null)
                {
                    int index = 0;
                    // The cast requires the property value to be a string or null.
                    string chosenName = (string)value;

                    ListBox lb = new ListBox();
                    lb.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);
                    // "(None)" sits at index 0, so column names start at index 1.
                    lb.Items.Add(NullValue);
                    foreach (string name in items)
                    {
                        index = lb.Items.Add(name);
                        // Preselecting the current name means closing the drop-down without a new
                        // pick returns that same name.
                        if (name == chosenName) lb.SelectedIndex = index;
                    }

                    // DropDownControl blocks until the drop-down closes, so the selection is read
                    // only afterwards.
                    m_editorService.DropDownControl(lb);
                    // The list box is released once the drop-down has closed.
                    object selected = lb.SelectedItem;
                    lb.Dispose();
                    if (selected != null)
                    {
                        // The "(None)" entry maps to an empty string rather than being stored
                        // literally.
                        if (selected.ToString() == NullValue) return string.Empty;
                            return selected;
                    }
                }
            }

            // Reached when there is no context, no editor service, no matching column or no
            // selection.
            return value;
        }

        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_editorService != null) m_editorService.CloseDropDown();
        }
    }
}
