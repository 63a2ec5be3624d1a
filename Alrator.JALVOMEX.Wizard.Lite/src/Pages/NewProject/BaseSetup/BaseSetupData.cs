/*
 * Defines the first new-project step: a setup page whose readiness callback enables the single
 * "Device Setup" button. Clicking that button writes the entered values into the current project
 * and moves on to device setup. Entering the step resets the page through Init.
 */
using System;
using System.Collections.Generic;
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.NewProject.BaseSetup;

public class BaseSetupData : CommonLayoutData
{
    public BaseSetupData(Action<BaseSetupData> onUpdateData)
    {
        Title = "Project Setup";
        Content = new BaseSetupPage((isReady) =>
        {
            // Index 0 is the only button; the callback fires after construction, once
            // ActionButtons exists.
            ActionButtons[0].IsDisabled = !isReady;
            onUpdateData(this);
        });
        Progress = 0;

        ActionButtons = new List<Button>
        {
            new()
            {
                Type = ButtonType.Primary,
                Label = "Device Setup",
                IsDisabled = true,
                OnClick = () =>
                {
                    (Content as BaseSetupPage)?.SaveProject();
                    Navigator.GoTo(Page.DeviceSetupNew,
                        true);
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
    /// The navigation parameter is ignored.
    /// </summary>
    public override void LoadWithParams(object data)
    {
        (Content as BaseSetupPage)?.Init();
    }
}
