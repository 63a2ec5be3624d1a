/*
 * Shows a page's content alone in the window; FillLayout only swaps in that content.
 */
using System.Windows.Controls;

namespace Alrator.JALVOMEX.Wizard.Lite.Layouts
{
    public partial class EmptyLayout : UserControl
    {
        public EmptyLayout()
        {
            InitializeComponent();
        }

        public void FillLayout(EmptyLayoutData data)
        {
            PageContent.Content = data.Content;
        }
    }
}
