using System.Windows.Controls;

namespace Alrator.JALVOMEX.Wizard.Lite.Controls
{
    /// <summary>
    /// The battery level as a bar.
    /// </summary>
    public partial class Battery : UserControl
    {
        private int _percentage;

        public Battery()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 0 to 100.
        /// </summary>
        public int Percentage
        {
            get => _percentage;
            set
            {
                _percentage = value;
                LevelBar.Value = value;
            }
        }
    }
}
