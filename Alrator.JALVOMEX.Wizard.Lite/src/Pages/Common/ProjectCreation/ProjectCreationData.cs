/*
 * Sets up the project-creation step of the wizard for two flows: editing an existing project and
 * creating a new one. Each class wraps a ProjectCreationPage and turns the page's progress reports
 * into its own Progress value, then passes itself to the owner's update callback. When the page
 * signals completion, each class moves on to its matching device-setup page. On load, both give
 * the page the current project's devices and then start creation, and both offer a button that
 * skips creation.
 */
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;
using System;
using System.Collections.Generic;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.Common.ProjectCreation
{
    public class ProjectCreationData_Edit : CommonLayoutData
    {
        public ProjectCreationData_Edit(Action<ProjectCreationData_Edit> onUpdateData)
        {
            Title = "Project Creation";

            Content = new ProjectCreationPage(
                 progress =>
                 {
                     // In the edit flow, the page's progress is shown unchanged.
                     Progress = (uint)progress;

                     onUpdateData(this);
                 },
                 () => Navigator.GoTo(Page.DeviceSetupEdit, false));

            ActionButtons = new List<Button>
            {
                new()
                {
                    Type = ButtonType.Secondary,
                    Label = "Skip creation",
                    OnClick = () => (Content as ProjectCreationPage).SkipCreation(),
                }
            };
        }

        public override void LoadWithParams(object data)
        {
            (Content as ProjectCreationPage).LoadDevices(RfProjectManager.Project.Devices.ToWirelessDevices());
            (Content as ProjectCreationPage).StartCreation();
        }
    }

    public class ProjectCreationData_New : CommonLayoutData
    {
        public ProjectCreationData_New(Action<ProjectCreationData_New> onUpdateData)
        {
            Title = "Project Creation";

            Content = new ProjectCreationPage(
                 progress =>
                 {
                     // The new flow starts at 50, and this step adds one eighth of the page's
                     // progress: a progress of 100 gives 50 + 12 = 62.
                     Progress = (uint)(50 + progress / 8);

                     onUpdateData(this);
                 },
                 () => Navigator.GoTo(Page.DeviceSetupNew, false));

            ActionButtons = new List<Button>
            {
                new()
                {
                    Type = ButtonType.Secondary,
                    Label = "Skip creation",
                    OnClick = () => (Content as ProjectCreationPage).SkipCreation(),
                }
            };

            // The bar shows 50 before the page first reports progress, which matches the base
            // added to reported progress above.
            Progress = 50;

            OnGoBack = new CustomGoBack
            {
                Label = "Signpost",
                Action = () => Navigator.GoBack(Page.Signpost),
            };
        }

        public override void LoadWithParams(object data)
        {
            (Content as ProjectCreationPage).LoadDevices(RfProjectManager.Project.Devices.ToWirelessDevices());
            (Content as ProjectCreationPage).StartCreation();
        }
    }
}
