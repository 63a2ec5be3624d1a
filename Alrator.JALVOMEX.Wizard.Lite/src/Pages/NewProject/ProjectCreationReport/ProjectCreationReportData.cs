using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Core.Rf;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;
using System.Collections.Generic;
using System.Linq;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.NewProject.ProjectCreationReport
{
    public class ProjectCreationReportData : CommonLayoutData
    {
        public ProjectCreationReportData()
        {
            Title = "Project Creation";
            Content = new ProjectCreationReportPage();
            Progress = 100;
            // Back from the final page returns to Signpost, trimming history instead of stepping
            // back one page.
            OnGoBack = new CustomGoBack()
            {
                Label = "Signpost",
                Action = () => Navigator.GoBack(Page.Signpost)
            };
        }

        public override void LoadWithParams(object data)
        {
            DongleManager dongleManager = DongleManager.GetInstance();

            // Casts with as, so data that is not an IList of IWirelessDevice gives null and Where
            // throws. Devices of the Unknown type are left out of the report.
            var activeDevices = (data as IList<IWirelessDevice>).Where(d => d.Type != WirelessDeviceType.Unknown).ToList();

            DongleResponse<bool> response = dongleManager.GenerateReport(activeDevices, out RfReport report);

            (Content as ProjectCreationReportPage).RevealReport.Disabled = !response.Success;

            // The report is saved only on success; on failure the reveal action stays disabled and
            // nothing is written.
            if (response.Success == false) return;

            RfProjectManager.SaveReport(report);
        }
    }
}
