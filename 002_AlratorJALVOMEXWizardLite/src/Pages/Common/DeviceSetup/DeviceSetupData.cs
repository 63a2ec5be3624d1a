using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;
using System;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.Common.DeviceSetup
{
    public class DeviceSetupData_Edit : CommonLayoutData
    {
        private readonly Action<DeviceSetupData_Edit> _onUpdateData;

        public DeviceSetupData_Edit(Action<DeviceSetupData_Edit> onUpdateData)
        {
            _onUpdateData = onUpdateData;

            Title = "Device Setup";

            // After the sensors are written the wizard returns to the project's overview.
            Content = new DeviceSetupPage(() => Navigator.GoBack(Page.ProjectEditing));
        }

        /// <summary>
        /// True comes before the project is written, false after it.
        /// </summary>
        public override void LoadWithParams(object data)
        {
            var beforeWriting = data is true;

            ActionButtons = (Content as DeviceSetupPage).Load(beforeWriting, "Project Creation", Page.ProjectCreationEdit);

            // The layout was drawn before this call, so it is drawn again with the new buttons.
            _onUpdateData(this);
        }
    }

    public class DeviceSetupData_New : CommonLayoutData
    {
        private readonly Action<DeviceSetupData_New> _onUpdateData;

        public DeviceSetupData_New(Action<DeviceSetupData_New> onUpdateData)
        {
            _onUpdateData = onUpdateData;

            Title = "Device Setup";

            Content = new DeviceSetupPage(() => Navigator.GoTo(Page.ProjectCreationReport,
                RfProjectManager.Project.Devices.ToWirelessDevices()));

            OnGoBack = new CustomGoBack
            {
                Label = "Signpost",
                Action = () => Navigator.GoBack(Page.Signpost),
            };
        }

        /// <summary>
        /// True comes before the project is written, false after it.
        /// </summary>
        public override void LoadWithParams(object data)
        {
            var beforeWriting = data is true;

            // Sits between Project Setup (0) and Gateway Selection (25) before the writing, and
            // between Project Creation (62) and the report (100) after it.
            Progress = beforeWriting ? 13u : 81u;

            ActionButtons = (Content as DeviceSetupPage).Load(beforeWriting, "Gateway Selection", Page.GatewaySelection);

            _onUpdateData(this);
        }
    }
}
