using System.Windows.Controls;

namespace Alrator.JALVOMEX.Wizard.Lite.Controls
{
    /// <summary>
    /// A device setting: its label above the text box the page reads and fills.
    /// </summary>
    public partial class DeviceTextValue : UserControl
    {
        public DeviceTextValue()
        {
            InitializeComponent();
        }

        public string Label
        {
            get => LabelTextBlock.Text;
            set => LabelTextBlock.Text = value;
        }
    }
}
