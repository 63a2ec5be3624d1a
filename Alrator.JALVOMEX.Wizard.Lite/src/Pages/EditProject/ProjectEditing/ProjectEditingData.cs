/*
 * Builds the project-overview screen: a page showing the current project, plus four buttons that
 * go to device editing, sensor selection, the report and a write-to-all-devices setup. The page
 * reports device selection back through OnSelectDevice, which enables or disables the first button
 * and asks the host to redraw via onUpdateData.
 */
using System.Collections.Generic;
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.EditProject.ProjectEditing;

public class ProjectEditingData : CommonLayoutData
{
    public ProjectEditingData(System.Action<ProjectEditingData> onUpdateData)
    {
        var pageContent = new ProjectEditingPage();
        pageContent.OnSelectDevice = (IWirelessDevice device) =>
        {
            // Index 0 is "Open device", so reordering the list would toggle the wrong button. It
            // stays disabled until a device is picked. The callback only runs after construction,
            // when ActionButtons is already assigned.
            ActionButtons[0].IsDisabled = device == null;
            onUpdateData(this);
        };
            
        Title = "Project Overview";
        Content = pageContent;
        ActionButtons = new List<Button>
        {
            new()
            {
                Type = ButtonType.Secondary,
                Label = "Open device",
                IsDisabled = true,
                OnClick = () =>
                {
                    Navigator.GoTo(Page.DeviceEditing, pageContent.SelectedDevice);
                }
            },
            new()
            {
                Type = ButtonType.Secondary,
                Label = "Add new sensors",
                OnClick = () =>
                {
                    Navigator.GoTo(Page.SensorSelectionEdit, 
                        RfProjectManager.Project.Devices.ToWirelessDevices());
                }
            },
            new()
            {
                Type = ButtonType.Secondary,
                Label = "Generate report",
                OnClick = () =>
                {
                    Navigator.GoTo(Page.ProjectReport, 
                        RfProjectManager.Project.Devices.ToWirelessDevices());
                }
            },
            new()
            {
                Type = ButtonType.Secondary,
                Label = "Write to all devices",
                OnClick = () =>
                {
                    Navigator.GoTo(Page.DeviceSetupEdit, true);
                }
            }
        };
    }

    /// <summary>
    /// Used when the screen is entered without a parameter: it shows whatever project
    /// RfProjectManager currently holds.
    /// </summary>
    public override void Load()
    {
        (Content as ProjectEditingPage)?.LoadProject(RfProjectManager.Project);
    }

    /// <summary>
    /// Used when navigation supplies a project; anything that is not an RfProject reaches
    /// LoadProject as null.
    /// </summary>
    public override void LoadWithParams(object data)
    {
        (Content as ProjectEditingPage)?.LoadProject(data as RfProject);
    }
}
