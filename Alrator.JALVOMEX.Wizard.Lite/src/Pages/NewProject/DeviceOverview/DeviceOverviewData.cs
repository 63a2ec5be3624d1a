/*
 * Defines the new-project overview step at the halfway mark of the progress bar. It shows the
 * devices gathered so far and lets the user go back one page or return to the signpost. On
 * continuing, it saves the page's changes before moving to project creation.
 */
using System.Collections.Generic;
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.NewProject.DeviceOverview;

public class DeviceOverviewData : CommonLayoutData
{
    public DeviceOverviewData()
    {
        Title = "Overview";
        Content = new DeviceOverviewPage();
        Progress = 50;

        ActionButtons = new List<Button>
        {
            new()
            {
                Type = ButtonType.Secondary,
                Label = "Back",
                OnClick = () =>
                {
                    Navigator.GoBack();
                }
            },
            new()
            {
                Type = ButtonType.Primary,
                Label = "Project Creation",
                OnClick = () =>
                {
                    (Content as DeviceOverviewPage)?.SaveProject();
                    Navigator.GoTo(Page.ProjectCreationNew);
                }
            }
        };

        OnGoBack = new CustomGoBack
        {
            Label = "Signpost",
            Action = () =>
            {
                Navigator.GoBack(Page.Signpost);
            }
        };
    }

    /// <summary>
    /// The navigation parameter is ignored; the device list always comes from the current project.
    /// </summary>
    public override void LoadWithParams(object data)
    {
        (Content as DeviceOverviewPage)
            ?.Load(RfProjectManager.Project.Devices.ToWirelessDevices());
    }
}
