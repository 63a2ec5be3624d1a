using System.Windows;
using System.Windows.Controls;

namespace Alrator.JALVOMEX.Wizard.Lite.Controls
{
    /// <summary>
    /// A plain button for a page's side actions; its caption is Content and it raises Click.
    /// </summary>
    public class SecondaryButton : Button
    {
        public SecondaryButton()
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            Padding = new Thickness(12, 4, 12, 4);
            Margin = new Thickness(0, 0, 0, 8);
        }

        public bool Disabled
        {
            get => !IsEnabled;
            set => IsEnabled = !value;
        }
    }
}
