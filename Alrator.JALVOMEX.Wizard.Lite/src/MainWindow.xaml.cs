/*
 * Hosts the wizard. It gives Navigator its layout callback, opens Signpost, and turns dongle state
 * changes into a DongleStatus that it sends to Signpost. The window switches between two layouts
 * by making one visible and hiding the other, according to the layout type of the page being
 * shown.
 */
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;
using Alrator.JALVOMEX.Wizard.Lite.Pages;
using Alrator.JALVOMEX.Wizard.Lite.Pages.Signpost;
using System.Windows;

namespace Alrator.JALVOMEX.Wizard.Lite
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // GetService here may create the service, which starts the polling that later calls
            // DongleStateChanged.
            DongleService.GetService().DongleStateChanged += DongleStateChanged;
            // This must be assigned before GoTo, because GoTo calls UpdateLayout when it shows a
            // new page.
            Navigator.UpdateLayout = OnUpdateLayout;
            Navigator.GoTo(Page.Signpost);
        }

        private void DongleStateChanged(object sender)
        {

            if (!DongleService.GetService().IsDongleConnected)
            {
                // Losing the dongle sends the user to Signpost from any page. GoTo pushes Signpost
                // onto the history unless it is already on top.
                Navigator.GoTo(Page.Signpost, DongleStatus.Disconnected);
            }
            else
            {
                // The version is read on every connect. A failed read counts as disconnected, and
                // values below 408 count as unsupported: 407 shows Unsupported, while 408 passes.
                DongleResponse<int> version = DongleManager.GetInstance().GetDongleVersion();

                if (!version.Success)
                {
                    Navigator.GoTo(Page.Signpost, DongleStatus.Disconnected);
                }
                else if (version.Data < 408)
                {
                    Navigator.GoTo(Page.Signpost, DongleStatus.Unsupported);
                }
                else if (Navigator.Current == Page.Signpost)
                {
                    // Connected is sent only while Signpost is on screen, so a reconnect never
                    // pulls the user off another page.
                    Navigator.GoTo(Page.Signpost, DongleStatus.Connected);
                }
            }
        }

        private void OnUpdateLayout(ILayoutData layoutData)
        {
            if (layoutData.Type == LayoutType.Common)
            {
                CommonLayout.Visibility = Visibility.Visible;
                EmptyLayout.Visibility = Visibility.Hidden;
                CommonLayout.FillLayout(layoutData as CommonLayoutData);
                return;
            }
            // A layout type that is neither Common nor Empty leaves both layouts as they were.
            if (layoutData.Type == LayoutType.Empty)
            {
                CommonLayout.Visibility = Visibility.Hidden;
                EmptyLayout.Visibility = Visibility.Visible;
                EmptyLayout.FillLayout(layoutData as EmptyLayoutData);
            }
        }
    }
}
