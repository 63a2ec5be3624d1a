/*
 * Signpost code-behind. It shows exactly one of three panels for the dongle status, and its two
 * options open project creation or project selection.
 */
using System.Windows;
using System.Windows.Input;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.Signpost
{
    public partial class SignpostPage
    {
        /// <summary>
        /// Starts in the no-dongle state, so the options stay hidden until MainWindow reports
        /// Connected.
        /// </summary>
        public SignpostPage()
        {
            InitializeComponent();
            SignPostOptionsPanel.Visibility = Visibility.Hidden;
            NoDonglePanel.Visibility = Visibility.Visible;
            UnsupportedDonglePanel.Visibility = Visibility.Hidden;
        }

        private void NewProjectMouseUp(object sender, MouseButtonEventArgs e)
        {
            // GoTo pushes onto Navigator's history, so Back from BaseProjectSetup returns here.
            Navigator.GoTo(Page.BaseProjectSetup);
        }

        private void EditProjectMouseUp(object sender, MouseButtonEventArgs e)
        {
            Navigator.GoTo(Page.ProjectSelection);
        }

        /// <summary>
        /// Each case makes exactly one panel visible. A value outside the three cases leaves
        /// visibility unchanged.
        /// </summary>
        public void SetParams(DongleStatus dongleStatus)
        {
            switch (dongleStatus)
            {
                case DongleStatus.Connected:
                    SignPostOptionsPanel.Visibility = Visibility.Visible;
                    NoDonglePanel.Visibility = Visibility.Hidden;
                    UnsupportedDonglePanel.Visibility = Visibility.Hidden;
                    break;
                case DongleStatus.Disconnected:
                    SignPostOptionsPanel.Visibility = Visibility.Hidden;
                    NoDonglePanel.Visibility = Visibility.Visible;
                    UnsupportedDonglePanel.Visibility = Visibility.Hidden;
                    break;
                case DongleStatus.Unsupported:
                    SignPostOptionsPanel.Visibility = Visibility.Hidden;
                    NoDonglePanel.Visibility = Visibility.Hidden;
                    UnsupportedDonglePanel.Visibility = Visibility.Visible;
                    break;
            }
        }
    }
}
