/*
 * Wraps one DeviceSetupPage for each wizard flow: DeviceSetupData_Edit for changing a project and
 * DeviceSetupData_New for creating one. Each constructor builds the page and two fixed button
 * lists. Each LoadWithParams picks a phase from its parameter, reloads the page for that phase,
 * swaps in that phase's buttons and passes itself to the onUpdateData callback so the layout is
 * drawn again. The flows differ in where a finished write leads: ProjectEditing, or the creation
 * report with the project's devices. The new flow also sets progress and sends its back link to
 * the Signpost.
 */
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;
using System;
using System.Collections.Generic;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.Common.DeviceSetup
{
    public class DeviceSetupData_Edit : CommonLayoutData
    {
        /// <summary>
        /// Receives this object after each load so the caller can redraw with the current buttons
        /// and progress.
        /// </summary>
        private readonly Action<DeviceSetupData_Edit> _onUpdateData;

        private readonly IList<Button> _beforeWritingButtons;

        private readonly IList<Button> _afterWritingButtons;

        public DeviceSetupData_Edit(Action<DeviceSetupData_Edit> onUpdateData)
        {
            _onUpdateData = onUpdateData;

            // After the sensors are written the wizard returns to the project's overview.
            var displayedPage = new DeviceSetupPage(() => Navigator.GoBack(Page.ProjectEditing));

            Title = "Device Setup";

            Content = displayedPage;

            // Before writing, the single button moves on to project creation.
            _beforeWritingButtons = new List<Button>
            {
                new()
                {
                    Type = ButtonType.Primary,
                    Label = "Project Creation",
                    OnClick = () => Navigator.GoTo(Page.ProjectCreationEdit),
                }
            };

            // After writing, the single button ends the wait on the sensors through the page's
            // SkipWriting.
            _afterWritingButtons = new List<Button>
            {
                new()
                {
                    Type = ButtonType.Secondary,
                    Label = "Skip writing",
                    OnClick = displayedPage.SkipWriting,
                }
            };
        }

        /// <summary>
        /// True comes before the project is written, false after it.
        /// </summary>
        public override void LoadWithParams(object data)
        {
            // Only a boxed true selects the phase before writing; false, null and any other value
            // select the phase after it.
            var beforeWriting = data is true;

            (Content as DeviceSetupPage).Load(beforeWriting);

            ActionButtons = beforeWriting ? _beforeWritingButtons : _afterWritingButtons;

            // The layout was drawn before this call, so it is drawn again with the new buttons.
            _onUpdateData(this);
        }
    }

    public class DeviceSetupData_New : CommonLayoutData
    {
        private readonly Action<DeviceSetupData_New> _onUpdateData;

        private readonly IList<Button> _beforeWritingButtons;

        private readonly IList<Button> _afterWritingButtons;

        public DeviceSetupData_New(Action<DeviceSetupData_New> onUpdateData)
        {
            _onUpdateData = onUpdateData;

            // Devices are read when writing finishes, not when the page is built, so later project
            // changes reach the report.
            var displayedPage = new DeviceSetupPage(() => Navigator.GoTo(Page.ProjectCreationReport,
                RfProjectManager.Project.Devices.ToWirelessDevices()));

            Title = "Device Setup";

            Content = displayedPage;

            _beforeWritingButtons = new List<Button>
            {
                new()
                {
                    Type = ButtonType.Primary,
                    Label = "Gateway Selection",
                    OnClick = () => Navigator.GoTo(Page.GatewaySelection),
                }
            };

            _afterWritingButtons = new List<Button>
            {
                new()
                {
                    Type = ButtonType.Secondary,
                    Label = "Skip writing",
                    OnClick = displayedPage.SkipWriting,
                }
            };

            // Returns to the Signpost instead of the previous page.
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
            // Same rule as in the edit flow: only a boxed true means before writing.
            var beforeWriting = data is true;

            // Sits between Project Setup (0) and Gateway Selection (25) before the writing, and
            // between Project Creation (62) and the report (100) after it.
            Progress = beforeWriting ? 13u : 81u;

            (Content as DeviceSetupPage).Load(beforeWriting);

            ActionButtons = beforeWriting ? _beforeWritingButtons : _afterWritingButtons;

            _onUpdateData(this);
        }
    }
}
