// Stand-in for the TX.Framework.WindowUI skin library (outside code that no registry serves):
// each control is a thin subclass of the matching Windows Forms control, with no members of its own.
namespace TX.Framework.WindowUI.Controls
{
    public class TXStatusStrip : System.Windows.Forms.StatusStrip
    {
    }

    public class TXTabControl : System.Windows.Forms.TabControl
    {
    }

    public class Panel : System.Windows.Forms.Panel
    {
    }

    public class TXButton : System.Windows.Forms.Button
    {
    }

    public class TXComboBox : System.Windows.Forms.ComboBox
    {
    }

    public class TXPanel : System.Windows.Forms.Panel
    {
    }

    public class TXRadioButton : System.Windows.Forms.RadioButton
    {
    }

    public class TXTableLayoutPanel : System.Windows.Forms.TableLayoutPanel
    {
    }

    public class TXGroupBox : System.Windows.Forms.GroupBox
    {
    }

    public class TXTextBox : System.Windows.Forms.TextBox
    {
    }
}
