/*
 * Prepares the report screen. On entry it asks the dongle manager to build a report for the
 * devices it was given and stores the report through RfProjectManager. If generation fails, it
 * returns to the previous page instead.
 */
using System.Collections.Generic;
using System.Linq;
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.EditProject.ProjectReport;

public class ProjectReportData : CommonLayoutData
{
    public ProjectReportData()
    {
        Title = "Project Report";
        Content = new ProjectReportPage();

        OnGoBack = new CustomGoBack
        {
            Label = "Project Overview",
            Action = () =>
            {
                Navigator.GoBack(Page.ProjectEditing);
            }
        };
    }

    public override void LoadWithParams(object data)
    {
        var dongleManager = DongleManager.GetInstance();
        // Devices of Unknown type are left out of the report.
        var devices = (data as IList<IWirelessDevice>)
            .Where(d => d.Type != WirelessDeviceType.Unknown)
            .ToList();

        var result = dongleManager.GenerateReport(devices, out var report);
        // On failure nothing is saved, and the user is sent back.
        if (result.Success == false)
        {
            Navigator.GoBack();
            return;
        }
            
        RfProjectManager.SaveReport(report);
    }
}
