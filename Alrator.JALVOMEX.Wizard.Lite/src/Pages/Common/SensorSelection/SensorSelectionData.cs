/*
 * Sets up the sensor-selection step for the edit and new flows around a shared
 * SensorSelectionPage. The page reports whether any sensor is selected, and each class uses that
 * to enable or disable its confirming button before passing itself to the owner's update callback.
 * Loading restarts the page's polling from a clean state. Confirming makes the page write the
 * selection into the project; the edit flow then also stores the dongle's legacy project and
 * saves, while the new flow goes to the device overview.
 */
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Wizard.Lite.Layouts;
using System;
using System.Collections.Generic;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.Common.SensorSelection
{
    public class SensorSelectionData_Edit : CommonLayoutData
    {
        public SensorSelectionData_Edit(Action<SensorSelectionData_Edit> onUpdateData)
        {
            var displayedPage = new SensorSelectionPage(isReady =>
            {
                // Index 0 is the Add sensors button. The page first calls this callback from
                // InitTimer, after ActionButtons has been assigned below. Reordering that list
                // would toggle the wrong button.
                ActionButtons[0].IsDisabled = !isReady;

                onUpdateData(this);
            });

            Title = "Sensor Selection";

            Content = displayedPage;

            ActionButtons = new List<Button>
            {
                new()
                {
                    Type = ButtonType.Secondary,
                    Label = "Add sensors",
                    IsDisabled = true,
                    OnClick = () =>
                    {
                        displayedPage.SaveProject();

                        var response = DongleManager.GetInstance().GetLegacyProject();

                        // If the dongle does not return the legacy project, nothing is saved and
                        // the page stays open. By this point, however, the page has already
                        // stopped polling and written the selection into the in-memory project.
                        if (!response.Success)
                            return;

                        RfProjectManager.SaveLegacyProject(response.Data);

                        RfProjectManager.SaveProject();

                        Navigator.GoBack();
                    },
                }
            };
        }

        public override void LoadWithParams(object data)
        {
            (Content as SensorSelectionPage).InitTimer();

            (Content as SensorSelectionPage).DisabledDevices = data as IList<IWirelessDevice>;
        }
    }

    public class SensorSelectionData_New : CommonLayoutData
    {
        public SensorSelectionData_New(Action<SensorSelectionData_New> onUpdateData)
        {
            var displayedPage = new SensorSelectionPage(isReady =>
            {
                // Index 1 is the Device Overview button; the Back button at index 0 is always
                // enabled.
                ActionButtons[1].IsDisabled = !isReady;

                onUpdateData(this);
            });

            Title = "Sensor Selection";

            Content = displayedPage;

            Progress = 38;

            ActionButtons = new List<Button>
            {
                new()
                {
                    Type = ButtonType.Secondary,
                    Label = "Back",
                    OnClick = () => Navigator.GoBack(),
                },
                new()
                {
                    Type = ButtonType.Primary,
                    Label = "Device Overview",
                    IsDisabled = true,
                    OnClick = () =>
                    {
                        displayedPage.SaveProject();

                        Navigator.GoTo(Page.DeviceOverview, null);
                    },
                }
            };

            OnGoBack = new CustomGoBack
            {
                Label = "Signpost",
                Action = () => Navigator.GoBack(Page.Signpost),
            };
        }

        public override void LoadWithParams(object data)
        {
            (Content as SensorSelectionPage).InitTimer();
        }
    }
}
