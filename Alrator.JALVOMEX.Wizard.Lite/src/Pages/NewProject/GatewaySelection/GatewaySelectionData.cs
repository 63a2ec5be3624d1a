/*
 * Builds the Gateway Selection step. The page's readiness callback enables or disables the forward
 * button and asks for a relayout through onUpdateData. Back returns one step, forward saves the
 * page's project and goes to SensorSelectionNew, and the custom back action unwinds the history to
 * Signpost.
 */
using Alrator.JALVOMEX.Wizard.Lite.Layouts;
using System;
using System.Collections.Generic;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.NewProject.GatewaySelection
{
    public class GatewaySelectionData : CommonLayoutData
    {
        public GatewaySelectionData(Action<GatewaySelectionData> onUpdateData)
        {
            Title = "Gateway Selection";
            Content = new GatewaySelectionPage((isReady) =>
            {
                // Index 1 is the forward button. The callback relies on ActionButtons, assigned
                // below, existing by the time the page first reports readiness.
                ActionButtons[1].IsDisabled = !isReady;
                onUpdateData(this);
            });
            Progress = 25;
            ActionButtons = new List<Button>
            {
                new Button
                {
                    Type = ButtonType.Secondary,
                    Label = "Back",
                    OnClick = () => Navigator.GoBack(),
                },
                new Button
                {
                    Type = ButtonType.Primary,
                    Label = "Sensor Selection",
                    IsDisabled = true,
                    OnClick = () =>
                    {
                        (Content as GatewaySelectionPage).SaveProject();
                        // SaveProject runs before GoTo, so the next page loads after the save.
                        Navigator.GoTo(Page.SensorSelectionNew);
                    },
                }
            };
            OnGoBack = new CustomGoBack()
            {
                Label = "Signpost",
                Action = () => Navigator.GoBack(Page.Signpost)
            };
        }

        /// <summary>
        /// Ignores its parameter and restarts the page on each GoTo.
        /// </summary>
        public override void LoadWithParams(object data)
        {
            (Content as GatewaySelectionPage).Start();
        }
    }
}
