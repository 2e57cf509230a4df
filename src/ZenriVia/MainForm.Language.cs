/*
 * Chooses the UI language from the current UI culture and, for English, rewrites the form's
 * visible texts through a table read lazily from a JSON file beside the executable. set_lanaguage
 * must run before tranlate_str, because lookups happen only while language_state is "English".
 * tranlate then walks the control tree and the status strip. Any text missing from the table stays
 * as it is.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace ZenriVia
{
    public partial class MainForm : TX.Framework.WindowUI.Forms.MainForm
    {
        /// <summary>
        /// 英文对照表, 与 exe 同目录
        /// </summary>
        private const string EnglishMapFile = "Language.en.json";
        /// <summary>
        /// Null until the first English lookup and never null after it, so the file is read at most
        /// once per form.
        /// </summary>
        private Dictionary<string, string> englishMap;

        /// <summary>
        /// 中文界面文化下用中文, 其它一律英文
        /// </summary>
        private void set_lanaguage()
        {
            // Any name starting with zh, such as zh-CN or zh-TW, selects Chinese. The invariant
            // culture, whose name is empty, falls to English.
            if (CultureInfo.CurrentUICulture.Name.StartsWith("zh", StringComparison.OrdinalIgnoreCase))
            {
                language_state = "Chinese";
            }
            else
            {
                language_state = "English";
            }
        }

        /// <summary>
        /// 英文时查表; 中文或表中没有时原样返回
        /// </summary>
        private string tranlate_str(string text)
        {
            // Chinese, any other state, and null input all return the input unchanged, so null
            // never reaches the dictionary, whose lookup throws on a null key.
            if (language_state != "English" || text == null)
            {
                return text;
            }
            if (englishMap == null)
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, EnglishMapFile);
                // A missing file and a null deserializer result both end as an empty table, so
                // every text then passes through unchanged.
                englishMap = File.Exists(path) ? JsonHelper.DeserializeJsonToObject<Dictionary<string, string>>(File.ReadAllText(path)) : null;
                if (englishMap == null)
                {
                    englishMap = new Dictionary<string, string>();
                }
            }
            string english;
            return englishMap.TryGetValue(text, out english) ? english : text;
        }

        /// <summary>
        /// 窗口上显示的文字全部过一遍 tranlate_str
        /// </summary>
        private void tranlate()
        {
            tranlate_control(this);
            // Status strip items are ToolStripItems rather than child controls, so the control
            // walk never reaches them.
            foreach (ToolStripItem item in txStatusStrip1.Items)
            {
                item.Text = tranlate_str(item.Text);
            }
        }

        private void tranlate_control(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (child is Label || child is ButtonBase || child is GroupBox || child is TabPage)
                {
                    child.Text = tranlate_str(child.Text);
                }
                else if (child is TreeView)
                {
                    tranlate_nodes(((TreeView)child).Nodes);
                }
                else if (child is DataGridView)
                {
                    foreach (DataGridViewColumn column in ((DataGridView)child).Columns)
                    {
                        column.HeaderText = tranlate_str(column.HeaderText);
                    }
                }
                // Recursion runs for every child, translated or not, so labels inside tab pages,
                // group boxes and panels are reached too.
                tranlate_control(child);
            }
        }

        private void tranlate_nodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                node.Text = tranlate_str(node.Text);
                tranlate_nodes(node.Nodes);
            }
        }
    }
}
